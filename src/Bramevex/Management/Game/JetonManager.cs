/*
 * Shows the token movement history in a pooled vertical scroll. getHistoriqueJeton resets the
 * scroll content and pool, shows a loader and dispatches "setting.mouvement". TreatData takes a
 * movement array, fills the scroll and hides the loader, so the loader stays visible until
 * TreatData is called. The static Instance is only assigned in Start and is null before this
 * component has started.
 */
using Bramevex.Management.Net;
using Bramevex.Management.Net.Dispatcher;
using Bramevex.UI;
using Bramevex.Util;
using OptimizedScrollRect;
using System.Collections;
using UnityEngine;

namespace Bramevex.Management.Game
{
    public class JetonManager : MonoBehaviour
    {
        public GameObject historiquePanel;
        public GameObject uieMvtJeton;
        public GameObject loaderUI;
        public DynamicScrollRect scrollView;
        public Color green, white;

        private MouvementJetonVue[] mvt;

        private DynamicScroll<MouvementJetonVue, UIEMvtJeton> mVerticalDynamicScroll = new DynamicScroll<MouvementJetonVue, UIEMvtJeton>();
        private static JetonManager instance = null;

        public static JetonManager Instance { get { return instance; } }
        private void Start()
        {
            instance = this;
        }
        public void toHistorique()
        {
            historiquePanel.SetActive(true);
            getHistoriqueJeton();
        }
        public void getHistoriqueJeton()
        {
            loaderUI.SetActive(true);
            //reset 
            scrollView.content.offsetMin = new Vector2(scrollView.content.offsetMin.x, 0);
            scrollView.content.offsetMax = new Vector2(scrollView.content.offsetMax.x, 0);
            mVerticalDynamicScroll.ResetPoolObject();
            scrollView.content.ClearChilds();

            Dispatcher.Instance.DispatchData("setting.mouvement");
        }
        public void TreatData(MouvementJetonVue[] mvt)
        {
            this.mvt = mvt;
            mVerticalDynamicScroll.spacing = 0;
            mVerticalDynamicScroll.InitiateV2(scrollView, mvt, 0, uieMvtJeton);
            loaderUI.SetActive(false);
        }
        [System.Obsolete]
        IEnumerator _getHistoriqueJeton()
        {
            WebUtil w = new WebUtil(this, "Jeton?action=mouvement", true);
            yield return w.coroutine;
            mvt = JsonHelper.ToArray<MouvementJetonVue>(w.result.ToString());
            mVerticalDynamicScroll.spacing = 0;
            mVerticalDynamicScroll.InitiateV2(scrollView, mvt, 0, uieMvtJeton);
        }

    }
}
