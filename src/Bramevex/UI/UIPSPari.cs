/*
 * Bet cell built on UIPSMatch. It keeps its own PSPari and overrides the click so the bet details
 * panel opens instead of the match one.
 */
using Bramevex.Core;
using Bramevex.Management.Sport;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.UI
{
    public class UIPSPari : UIPSMatch
    {
        public Text J1_name;
        public Text J2_name;
        public Text J1_mise;
        public Text J2_mise;
        public Image J1_img, J2_img;

        PSPari pari;
        void Init(PSPari pari)
        {
            this.pari = pari;
        }

        /// <summary>
        /// Runs in place of the base click, since Start registers the virtual onClick.
        /// </summary>
        public override void onClick()
        {
            UISportManager.Instance.ShowPariDetails(pari);
        }
    }
}
