/*
 * Serializable player profile with contact fields, a token count and a Mode. ToString joins id and
 * pseudo with one space, so id "12" and pseudo "bob" give "12 bob".
 */
using UnityEngine;
using Bramevex;

namespace Bramevex
{
    namespace Core
    {
        [System.Serializable]
        public class Joueur
        {
            public string id;
            public string idville;
			public string pseudo;
            public string nom;
            public string prenom;
            public string dateNaissance;
            public string photo;
			public string sexe;
            public string mail;
            public string mail2;
            public string telephone1;
            public string telephone2;
            public string cinImage;
            public string cinValeur;
            public string adresse;
            public string pwd;
            public string skype;
            public string facebook;
            public string gmail;
            public int jeton;
            /// <summary>
            /// Defaults to PLAYER. Square.canPlaceDot only allows dots for PLAYER, and
            /// Square.mouse_up branches on all three values.
            /// </summary>
            public Mode mode = Mode.PLAYER;

            public override string ToString()
            {
                return id + " " + pseudo;
            }

            public enum Mode
            {
                SPECTATOR,
                PLAYER,
                BACKER
            }
        }
    }
}
