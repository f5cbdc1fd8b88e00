// The plain game-server stand-in of Bramevex (not a rebuild of the real server): the in-memory
// records and what the HTTP routes do with them. Every member runs under Gate.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bramevex.Server
{
    /// <summary>An account, written as the client's Joueur.</summary>
    class Player
    {
        public string id, idville, pseudo, nom, prenom, dateNaissance, photo = "", sexe, mail, telephone1, telephone2, adresse;
        public int jeton { get { return (int)Math.Floor(Coin); } }
        [JsonIgnore] public string Pwd;
        [JsonIgnore] public double Coin;
        [JsonIgnore] public List<object> Mvts = new List<object>();
    }

    /// <summary>A room (a challenge when Target is set), written as the client's DefiInfo.</summary>
    class Room
    {
        public string id, idconf, idjeu, idjoueur1, idjoueur2 = "", pseudo1, pseudo2 = "", surface;
        public int inactivite, pointgagnant1, pointgagnant2;
        public double misemin, misemax;
        [JsonIgnore] public string Target;
        [JsonIgnore] public bool Started;
        [JsonIgnore] public int Size { get { return int.Parse(surface.Split('x')[0]); } }
    }

    /// <summary>A match, written as the client's Match.</summary>
    class Match
    {
        public string id, idjoueur1, idjoueur2, idconffinal, datematch, remarque = "", ispaused = "0", currentplay;
        public double mise1, mise2;
        [JsonIgnore] public Room Room;
        [JsonIgnore] public Dictionary<(int, int), string> Dots = new Dictionary<(int, int), string>();
        [JsonIgnore] public HashSet<string> Loaded = new HashSet<string>(), Watchers = new HashSet<string>();
        [JsonIgnore] public bool Running, Ended;
        [JsonIgnore] public DateTime Deadline;
    }

    /// <summary>A friendship or a friend request (status "0" asked, "1" accepted): AmiVue.</summary>
    class Ami
    {
        public string id, idjoueur1, pseudoj1, idjoueur2, pseudoj2, date_ajout, status;
    }

    class Notif
    {
        public string id, message;
        [JsonIgnore] public string To;
        [JsonIgnore] public bool Read;
    }

    partial class Game : IDisposable
    {
        public readonly object Gate = new object();
        public readonly string Version, Maintenance;
        public readonly double Balance, Price, Commission;
        readonly List<Player> players = new List<Player>();
        readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        readonly List<Room> rooms = new List<Room>();
        readonly List<Match> matches = new List<Match>();
        readonly List<Ami> amis = new List<Ami>();
        readonly List<Notif> notifs = new List<Notif>();
        readonly List<JObject> paris = new List<JObject>(), tokenRequests = new List<JObject>();
        readonly Dictionary<string, int> counters = new Dictionary<string, int>();
        readonly JObject sport;
        readonly CancellationToken stopping;
        readonly Timer timer;

        public Game(IDictionary<string, string> settings, CancellationToken stopping)
        {
            var s = new Dictionary<string, string>(settings, StringComparer.OrdinalIgnoreCase);
            string Get(string key, string def) { return s.TryGetValue(key, out string v) && v != null ? v : def; }
            Version = Get("version", "1.0");
            Maintenance = Get("maintenance", string.Empty);
            Balance = Num(Get("balance", "100"));
            Price = Num(Get("price", "20"));
            Commission = Num(Get("commission", "10"));
            this.stopping = stopping;
            using (var r = new StreamReader(typeof(Game).Assembly.GetManifestResourceStream("sport.json")))
                sport = JObject.Parse(r.ReadToEnd());
            timer = new Timer(_ => { lock (Gate) foreach (Match m in matches.Where(x => x.Running).ToList()) Tick(m); }, null, 1000, 1000);
        }

        public void Dispose()
        {
            timer.Dispose();
        }

        // ---- helpers
        public static string Inv(double d) { return d.ToString(CultureInfo.InvariantCulture); }
        public static string Json(object o) { return JsonConvert.SerializeObject(o); }
        static double Num(string s)
        {
            return double.TryParse((s ?? string.Empty).Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : double.NaN;
        }
        /// <summary>A bare JSON array of {key, value} from key, value, key, value...</summary>
        public static string Msgs(params string[] kv)
        {
            var a = new JArray();
            for (int i = 0; i + 1 < kv.Length; i += 2)
                a.Add(new JObject { ["key"] = kv[i], ["value"] = kv[i + 1] ?? string.Empty });
            return a.ToString(Formatting.None);
        }
        /// <summary>CalculUtil.getWinAmount: both stakes less the commission, 2 decimals.</summary>
        double WinAmount(double a, double b)
        {
            return double.Parse((a + b - Commission * (a + b) / 100.0).ToString("F2", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }
        string NewId(string prefix)
        {
            counters.TryGetValue(prefix, out int n);
            counters[prefix] = ++n;
            return prefix + n.ToString("D6", CultureInfo.InvariantCulture);
        }
        static string Today { get { return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); } }
        static string Hour { get { return DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture); } }
        Player P(string id) { return id == null ? null : players.Find(p => p.id == id); }
        static string FullName(Player p) { return p == null ? string.Empty : (p.prenom + " " + p.nom).Trim(); }
        void Notify(string to, string message)
        {
            notifs.Add(new Notif { id = NewId("NOT"), To = to, message = message });
        }

        // ---- accounts
        public Player Find(string login, string pwd)
        {
            return players.Find(p => (string.Equals(p.mail, login, StringComparison.OrdinalIgnoreCase) || p.pseudo == login) && p.Pwd == pwd);
        }

        public string NewSession(Player p)
        {
            string token = Guid.NewGuid().ToString("N").ToUpperInvariant();
            sessions[token] = p.id;
            return token;
        }

        public Player BySession(string cookie)
        {
            return cookie != null && sessions.TryGetValue(cookie, out string id) ? P(id) : null;
        }

        public void Logout(string cookie)
        {
            if (cookie != null)
                sessions.Remove(cookie);
        }

        public string Register(string body)
        {
            Player p;
            string pwd2;
            try
            {
                JObject o = JObject.Parse(body);
                p = o.ToObject<Player>();
                p.Pwd = (string)o["pwd"];
                pwd2 = (string)o["pwd2"];
            }
            catch (Exception)
            {
                return "Données d'inscription invalides.";
            }
            if (string.IsNullOrWhiteSpace(p.pseudo) || string.IsNullOrWhiteSpace(p.mail) || string.IsNullOrEmpty(p.Pwd))
                return "Veuillez remplir les champs requis (pseudo, mail, mot de passe).";
            if (p.Pwd != pwd2)
                return "Les mots de passe sont différents.";
            p.pseudo = p.pseudo.Trim();
            p.mail = p.mail.Trim();
            if (players.Exists(x => string.Equals(x.pseudo, p.pseudo, StringComparison.OrdinalIgnoreCase)))
                return "Ce pseudo est déjà pris.";
            if (players.Exists(x => string.Equals(x.mail, p.mail, StringComparison.OrdinalIgnoreCase)))
                return "Cette adresse mail est déjà utilisée.";
            p.id = NewId("JOU");
            p.Coin = Balance;
            players.Add(p);
            return "true";
        }

        public string SearchPlayers(Player me, string text)
        {
            text = text ?? string.Empty;
            return Json(players.Where(p => p != me && p.pseudo.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        // ---- friends and notifications
        public string Friends(Player me, string status, bool eitherSide)
        {
            return Json(amis.Where(a => a.status == status && (a.idjoueur2 == me.id || eitherSide && a.idjoueur1 == me.id)));
        }

        public string AddFriend(Player me, string id)
        {
            Player p = P(id);
            if (p == null || p == me)
                return "Joueur introuvable";
            if (amis.Exists(a => a.idjoueur1 == me.id && a.idjoueur2 == p.id || a.idjoueur1 == p.id && a.idjoueur2 == me.id))
                return "Déjà ami ou demande en attente";
            amis.Add(new Ami { id = NewId("AMI"), idjoueur1 = me.id, pseudoj1 = me.pseudo, idjoueur2 = p.id, pseudoj2 = p.pseudo, date_ajout = Today, status = "0" });
            Notify(p.id, me.pseudo + " vous a envoyé une demande d'ami.");
            return "OK";
        }

        public string AnswerFriend(Player me, string id, bool accept)
        {
            Ami a = amis.Find(x => x.id == id && x.idjoueur2 == me.id && x.status == "0");
            if (a == null)
                return "Demande introuvable";
            if (accept)
                a.status = "1";
            else
                amis.Remove(a);
            return "OK";
        }

        public string Notifications(string id)
        {
            return Json(notifs.Where(n => n.To == id && !n.Read));
        }

        public string ReadNotification(string id)
        {
            Notif n = notifs.Find(x => x.id == id);
            if (n != null)
                n.Read = true;
            return "OK";
        }

        // ---- tokens, bets, sport
        public string TokenRequest(Player me, string action, string montant, string qte, string pwd, string devise)
        {
            double ar = Num(montant), q = Num(qte);
            string error = me == null ? "Session expirée, veuillez vous reconnecter."
                : pwd != me.Pwd ? "Mot de passe incorrect"
                : !(ar > 0) || !(q > 0) ? "Montant invalide"
                : action == "vendre" && q > me.Coin ? "Solde insuffisant pour cette vente."
                : null;
            if (error != null)
                return Msgs("status", "error", "message", error);
            // Recorded only: the request is unpaid, so the balance does not change.
            tokenRequests.Add(JObject.FromObject(new { action, idjoueur = me.id, devise, montant = ar, qtejeton = q, date = Today }));
            return Msgs("status", "success", "message", "Demande enregistrée");
        }

        public string OfferBet(Player me, string mise1, string mise2, string idMatch, string jeu, string to, string chosen1, string chosen2)
        {
            Player p = P(to), c1 = P(chosen1), c2 = P(chosen2);
            if (p == null)
                return "Joueur introuvable";
            double m1 = Num(mise1), m2 = Num(mise2);
            paris.Add(JObject.FromObject(new
            {
                id = NewId("PAR"), idmatch = idMatch, idjoueur1 = me.id, nomj1 = FullName(me), pseudoj1 = me.pseudo,
                idjoueur2 = p.id, nomj2 = FullName(p), pseudoj2 = p.pseudo,
                nomj1choisi = FullName(c1), pseudoj1choisi = c1?.pseudo ?? string.Empty,
                nomj2choisi = FullName(c2), pseudoj2choisi = c2?.pseudo ?? string.Empty,
                datepari = Today, mise1 = double.IsNaN(m1) ? 0 : m1, mise2 = double.IsNaN(m2) ? 0 : m2,
                statut1 = "accepte", statut2 = "en attente", idjeu = jeu ?? "JEU000001"
            }));
            Notify(p.id, me.pseudo + " vous propose un pari sur le match " + idMatch + ".");
            return "OK";
        }

        public string BetsReceived(Player me)
        {
            return Msgs("result", Json(paris.Where(b => (string)b["idjoueur2"] == me.id && (string)b["statut2"] == "en attente")));
        }

        public string AnswerBet(Player me, string id, string status)
        {
            JObject b = paris.Find(x => (string)x["id"] == id && (string)x["idjoueur2"] == me.id);
            if (b == null)
                return Msgs("Status", "error", "message", "Pari introuvable");
            b["statut2"] = status;
            return Msgs("Status", "success");
        }

        public string Sport(string action)
        {
            JToken data = action == null ? null : sport[action];
            return data == null ? Msgs("status", "error", "message", "Action inconnue") : Msgs("status", "Success", "data", data.ToString(Formatting.None));
        }
    }
}
