/*
 * Scene controller for the sports screen. It holds inspector references to the element templates,
 * the match filter controls, the three detail panels and the list containers. Start publishes
 * Instance and hides the panels. Filter listeners pass to SportManager.Instance, and the show
 * methods open a detail panel.
 */
using Bramevex.Core;
using Bramevex.UI;
using Bramevex.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.Management.Sport
{
    public partial class UISportManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; null until then.
        /// </summary>
        public static UISportManager Instance { get; private set; }

        [Header("elements")]
        public UIPSPari elm_pari;
        public UIPSMatch elm_match;

        [Header("filtre match")]
        public Dropdown dd_pays;
        public Dropdown dd_division;
        public Dropdown dd_etat;
        public Text txt_date;

        [Header("Panels")]
        public GameObject panelMatchDetails;
        public GameObject panelPariDetails;
        public GameObject panelEditPariDetails;

        [Header("Containers")]
        public Transform containerPari;
        public Transform containerMatch;
        public Transform containerActualite;

        void Start()
        {
            Instance = this;
            UpdateComponents();
        }

        void UpdateComponents()
        {
            // Each panel goes through Unity's bool check, so one left unassigned or destroyed is
            // skipped instead of throwing.
            if (panelEditPariDetails)
            {
                panelEditPariDetails.SetActive(false);
            }
            if (panelMatchDetails)
            {
                panelMatchDetails.SetActive(false);

            }
            if (panelPariDetails)
            {
                panelPariDetails.SetActive(false);
            }
        }

        public void FilterResult()
        {
            
        }

        /// <summary>
        /// Only opens the panel. Unlike UpdateComponents, it needs panelMatchDetails assigned.
        /// </summary>
        public void showMatchDetails(PSMatch match)
        {
            panelMatchDetails.SetActive(true);
        }

        /// <summary>
        /// Same for the bet panel; panelPariDetails must be assigned.
        /// </summary>
        public void ShowPariDetails(PSPari pari)
        {
            panelPariDetails.SetActive(true);
        }

        #region listeners

        /// <summary>
        /// Needs SportManager's Start to have run so that Instance is set.
        /// </summary>
        public void OnFilterMatch()
        {
            SportManager.Instance.OnFilterMatch();
        }

        internal void OnSetting()
        {

        }

        /// <summary>
        /// Same rule: SportManager.Instance must be set.
        /// </summary>
        public void OnFilterPari()
        {
            SportManager.Instance.OnFilterPari();
        }

        #endregion
    }
}
