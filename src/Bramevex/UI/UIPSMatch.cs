/*
 * List cell for one match. Init keeps the match and fills the labels, writing the score as "score1
 * - score2" (2 and 1 give "2 - 1"). A click on the Button on the same object opens the details
 * panel through UISportManager. onClick is virtual so subclasses can send the click elsewhere.
 */
using Bramevex.Core;
using Bramevex.Management.Sport;
using Bramevex.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.UI
{
    public class UIPSMatch : MonoBehaviour
    {
        public Image img_home;
        public Image img_visitor;
        public Text score;
        public Text label_date, label_hour;
        public Text label_home_name;
        public Text label_visitor_name;

        
        public string url_1;
        public string url_2;

        Button button;

        PSMatch match;

        // Start is called before the first frame update
        void Start()
        {
            // Needs a Button on the same GameObject, or AddListener throws.
            button = GetComponent<Button>();


            button.onClick.AddListener(onClick);
        }

        /// <summary>
        /// Private, so only this class can fill the cell.
        /// </summary>
        void Init(PSMatch match)
        {
            this.match = match;
            score.text = match.score1 + " - " + match.score2;
            label_date.text = match.datematchsport;
            label_hour.text = match.heurematchsport;
            label_home_name.text = match.equipe1;
            label_visitor_name.text = match.equipe2;
        }



        /// <summary>
        /// Passes the stored match, which is null if Init has not run.
        /// </summary>
        public virtual void onClick()
        {
            UISportManager.Instance.showMatchDetails(match);
        }
    }
}
