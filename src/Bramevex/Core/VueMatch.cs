using System;

namespace Bramevex.Core
{
    /// <summary>
    /// A match being played, as the list of matches in progress shows it.
    /// </summary>
    [Serializable]
    public class VueMatch
    {
        public string id;
        public string idconffinal;
        public string idjoueur1;
        public string idjoueur2;
        public string pseudoj1;
        public string pseudoj2;
        public double mise1;
        public double mise2;
        public string idjeu;
    }
}
