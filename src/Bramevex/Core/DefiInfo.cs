using System;
using Bramevex.Management.Game;
using Bramevex.Util;

namespace Bramevex.Core
{
    /// <summary>
    /// A room as the server lists it: player 1 is the host, player 2 the guest, each with a stake
    /// and the points to align.
    /// </summary>
    [Serializable]
    public class DefiInfo
    {
        public string id;
        public string idconf;
        public string idjeu;
        public string idjoueur1;
        public string idjoueur2;
        public string pseudo1;
        public string pseudo2;
        public string surface;
        public int inactivite;
        public int pointgagnant1;
        public int pointgagnant2;
        public double misemin;
        public double misemax;

        /// <summary>
        /// The id as shown to players: "DEF000012" gives "#000012".
        /// </summary>
        public string SharpID { get { return "#" + id?.Replace("DEF", string.Empty); } }

        /// <summary>
        /// What the winner takes: both stakes less the commission.
        /// </summary>
        public double Win { get { return CalculUtil.getWinAmount(misemin, misemax, Conf.commission); } }

        public int GetSurfaceNumber()
        {
            return CreateGameManager.getGridSize(surface);
        }

        /// <summary>
        /// The room's settings, label to value: a string, or two strings (host, guest).
        /// </summary>
        public XDictionary<string, object> DictionnaryDetails()
        {
            var details = new XDictionary<string, object>();
            details["Joueurs"] = new string[] { pseudo1, string.IsNullOrEmpty(pseudo2) ? "..." : pseudo2 };
            details["Mises en jetons"] = new string[] { misemin.ToString("F2"), misemax.ToString("F2") };
            details["Temps"] = inactivite + "s";
            details["Points gagnants"] = new string[] { pointgagnant1.ToString(), pointgagnant2.ToString() };
            details["Taille de la grille"] = surface;
            return details;
        }

        public override bool Equals(object obj)
        {
            DefiInfo other = obj as DefiInfo;
            return other != null && other.id == id;
        }

        public override int GetHashCode()
        {
            return id == null ? 0 : id.GetHashCode();
        }
    }
}
