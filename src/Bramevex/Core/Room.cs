/*
 * Clickable list row that shows a bet or challenge in four Text fields. LoadViewPari keeps the
 * VuePari and fills the row through LoadInterface. Start connects the Button on the same object to
 * OnView, which subclasses must override.
 */
using Bramevex.Interface;
using Bramevex.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.Core
{
    public class Room : MonoBehaviour, IRoom
    {
        public Text player;
        public Text mise;
        public Text gameType;
        public Text time;

        public DefiInfo defi;

        public VueMatch match;
        public VuePari pari;
        /// <summary>
        /// Static, so every Room shares one selected match and one selected bet.
        /// </summary>
        public static VueMatch selectedMatch;
        public static VuePari selectedPari;
        Button button;
        private bool isChallenge;
        private bool isEncours;

        // Start is called before the first frame update
        void Start()
        {
            // Needs a Button on the same GameObject; without one, GetComponent gives null and
            // AddListener throws.
            button = GetComponent<Button>();
            button.onClick.AddListener(OnView);
        }

        public void LoadViewPari(VuePari pari)
        {
            this.pari = pari;
            // Shows player one, the win amount from both stakes and the bets' commission, the game
            // name, and the bet id in the time field.
            LoadInterface(pari.pseudoj1, CalculUtil.getWinAmount(pari.mise1, pari.mise2, Conf.IAPPpari).ToString() , getGameNameById(pari.idjeu), pari.id);
        }

        internal void LoadInterface(string joueur, string misee, string game , string temps)
        {
            player.text = joueur;
            mise.text = misee;
            gameType.text = game;
            time.text = temps;
        }

        internal string getGameNameById(string id)
        {
            // Any code other than the two in Conf.GameName, null included, falls to the default
            // text.
            switch (id)
            {
                case Conf.GameName.GAME_JDP:
                    return "Jeu de point";

                case Conf.GameName.GAME_FTN:
                    return "Faritany";

                default:
                    return "Jeu introuvable";
            }
        }

        /// <summary>
        /// The base version throws, so a click on a Room that is not subclassed raises
        /// NotImplementedException.
        /// </summary>
        public virtual void OnView()
        {
            throw new System.NotImplementedException("Please override this methode!");
        }
    }
}
