/*
 * Displays one token movement as a row of a scrolling list, showing date, time, operation, a
 * signed amount coloured by direction, and the balance. Awake caches the row's size and finds the
 * child Text fields by fixed names, so it must run before Init or updateScrollObject fill them
 * from a MouvementJetonVue. The two fill paths differ: only Init renames the object, and only
 * updateScrollObject rewrites the operation text.
 */
using UnityEngine.UI;
/// <summary>
/// This class handles the movement token of a user account.
/// </summary>
namespace Bramevex.UI
{
    public class UIEMvtJeton : OptimizedScrollRect.DynamicScrollObject<MouvementJetonVue>
    {

        // All texts in the token movement object
        Text date;
        Text heure;
        Text operation;
        Text credit;
        Text situation;
        UnityEngine.UI.Image fond;
        public override string objectName { get { return "MvtJeton"; } }

        /// <summary>
        /// Initializes the token movement object UI
        /// </summary>
        /// <param name="mvt"></param>
        public void Init(MouvementJetonVue mvt)
        {
            date.text = mvt.datemj;
            heure.text = mvt.heuremj;
            operation.text = mvt.val;
            // Only a credit strictly above the debit counts as a gain: credit 5 and debit 0 gives
            // "+5.00", but equal values, including both zero, fall to the else branch and show
            // "-0.00".
            if (mvt.credit > mvt.debit)
            {
                // Renames the GameObject to "green" or "red"; updateScrollObject never does this.
                name = "green";
                credit.text = "+" + mvt.credit.ToString("F2");
                fond.color = Management.Game.JetonManager.Instance.green;
            }
            else
            {
                name = "red";
                credit.text = "-" + mvt.debit.ToString("F2");
                fond.color = Management.Game.JetonManager.Instance.white;
            }

            situation.text = mvt.situation.ToString();
        }
        public void Awake()
        {

            // The inherited size fields take the height from this row and the width from its
            // parent.
            currentHeight = this.GetComponent<UnityEngine.RectTransform>().rect.height;
            currentWidth = this.transform.parent.GetComponent<UnityEngine.RectTransform>().rect.width;

            // If a named child is missing, Find returns null and GetComponent throws.
            date = this.transform.Find("__date__").GetComponent<Text>();
            heure = this.transform.Find("__heure__").GetComponent<Text>();
            operation = this.transform.Find("__operation__").GetComponent<Text>();
            credit = this.transform.Find("__credit__").GetComponent<Text>();
            situation = this.transform.Find("__situation__").GetComponent<Text>();

            fond = GetComponent<UnityEngine.UI.Image>();
        }

        /// <summary>
        /// Update the token movement object UI
        /// </summary>
        /// <param name="mvt"></param>
        /// <param name="index"></param>
        public override void updateScrollObject(MouvementJetonVue mvt, int index)
        {
            base.updateScrollObject(mvt, index);
            date.text = mvt.datemj;
            heure.text = mvt.heuremj;
            // Every "MAT" in the operation text becomes "#".
            operation.text = mvt.val.Replace("MAT", "#");
            if (mvt.credit > mvt.debit)
            {
                credit.text = "+" + mvt.credit.ToString("F2");
                fond.color = Management.Game.JetonManager.Instance.green;
            }
            else
            {
                credit.text = "-" + mvt.debit.ToString("F2");
                fond.color = Management.Game.JetonManager.Instance.white;
            }
            situation.text = mvt.situation.ToString();
        }
    }

}
