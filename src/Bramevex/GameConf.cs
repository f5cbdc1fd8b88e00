/*
 * Describes game settings as properties tagged with Property attributes that carry a label, a
 * PropertyType, a flag, a PropertyMap, an input ContentType and sometimes extra values. GameConf
 * holds the settings every game shares. GameFaritany and GameJDP each add their own, and each
 * constructor stamps jeu with a Conf.GameName constant. GameConf does not implement IGameConf
 * itself. Each subclass does, and its GetNamedParams hands itself to XDictionary.GetNamedParams
 * with its own class as the type argument.
 */
using Bramevex;
using Bramevex.Util;
using UnityEngine.UI;
using Bramevex.Core;
using Bramevex.Interface;
using PropertyType = Bramevex.Util.PropertyAttribute.PropertyType;
using PropertyMap = Bramevex.Util.PropertyAttribute.PropertyMap;
using ContentType = UnityEngine.UI.InputField.ContentType;


namespace Bramevex
{
	namespace Core
	{
		public class GameConf
		{
			/// <summary>
			/// jeu is tagged PropertyType.NONE with the flag false, and it is never set through its
			/// own input. The subclass constructors assign it.
			/// </summary>
			[Property("Jeu", PropertyType.NONE, false, PropertyMap.SINGLE, ContentType.Custom)]
            public string jeu { get; set; }

			[Property("Mises en jetons", PropertyType.INPUT, true, PropertyMap.MULTIPLE, ContentType.DecimalNumber)]
			public double mise { get; set; }

			[Property("Temps", PropertyType.MIN_MAX, true, PropertyMap.SINGLE, ContentType.IntegerNumber, 15, 15, 300)]
			public int temps { get; set; }
		}

        /// <summary>
        /// Setup for the game whose id is set below. GetNamedParams exports the public properties as named
        /// parameters.
        /// </summary>
        public class GameFaritany : GameConf, IGameConf
        {
            public GameFaritany()
            {
                // Runs when the object is built, so a fresh instance already names its game before
                // any caller fills the other settings.
                this.jeu = Conf.GameName.GAME_FTN;
            }

            [Property("Points gagnants", PropertyType.MIN_MAX, true, PropertyMap.MULTIPLE, ContentType.IntegerNumber, 1, 10, 50)]
            public int pointgagnant { get; set; }

            [Property("Taille de la grille", PropertyType.RADIO, true, PropertyMap.SINGLE, ContentType.Custom, data: new object[] { "15x15", "25x25", "30x30" })]
            public string surface { get; set; }

            public XDictionary<string, object> GetNamedParams()
            {
                // Passes GameFaritany rather than GameConf as the type argument. A new subclass
                // needs its own copy of this method that names its own class.
                return XDictionary<string, object>.GetNamedParams<GameFaritany>(this);
            }
        }

        public class GameJDP : GameConf, IGameConf
        {
            public GameJDP()
            {
                // Same pattern as GameFaritany: the constructor fixes jeu, and only the tagged
                // settings below differ.
                this.jeu = Conf.GameName.GAME_JDP;
            }

            /// <summary>
            /// Tagged NONE with the flag false, like jeu, and it carries a single data value of 0.
            /// </summary>
            [Property("Point d'avance", PropertyType.NONE, false, PropertyMap.MULTIPLE, ContentType.Custom, data: new object[] { 0 })]
            public int pointavance { get; set; }

            [Property("Points gagnants", PropertyType.MIN_MAX, true, PropertyMap.MULTIPLE, ContentType.IntegerNumber, data: new object[] { 1, 5, 6 })]
            public int pointgagnant { get; set; }


            /// <summary>
            /// The RADIO choices are given as strings in data, so the chosen size is stored as one
            /// of these strings in surface.
            /// </summary>
            [Property("Taille de la grille", PropertyType.RADIO, true, PropertyMap.SINGLE, ContentType.Custom, data: new object[] { "5x5", "20x20", "30x30", "35x35"})]
            public string surface { get; set; }

            public XDictionary<string, object> GetNamedParams()
            {
                // Passes GameJDP as the type argument, for the same reason as in GameFaritany.
                return XDictionary<string, object>.GetNamedParams<GameJDP>(this);
            }
        }
    }
	

}
