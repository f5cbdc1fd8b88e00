/*
 * Main sports tab bar. Each tab change selects the sub-tab named "SUB_" plus the tab name and asks
 * SportManager to load that tab's data, or to open settings.
 */
using Bramevex.Management.Sport;
using UnityEngine;

namespace Bramevex.UI
{
    public class UIOngletSportMain : UIOnglet
    {
        public UIOnglet subTab;


        void Start()
        {
            // Calls the base Start explicitly so the base tab setup still runs.
            base.Start();
        }

        public override void OnTabChange(UIOnglet.Onglet sender)
        {
            // Tab "MATCH" targets "SUB_MATCH". An unknown name still changes the sub-tab but loads
            // nothing.
            subTab.targetSubTab("SUB_" + sender._name);
            switch (sender._name)
            {
                case "PARI":
                    SportManager.Instance.OnLoadPari();
                    break;

                case "MATCH":
                    // MATCH goes through the filter path, which reloads the full match list.
                    SportManager.Instance.OnFilterMatch();
                    break;

                case "ACTUALITE":
                    SportManager.Instance.OnLoadActualite();
                    break;

                case "ACTIVITE":
                    SportManager.Instance.OnLoadActivite();
                    break;

                case "PARAMETRE":
                    SportManager.Instance.onSetting();
                    break;

            }
        }

    }
}
