/*
 * A group of named buttons set in the inspector. activate shows only the buttons named, plus the
 * one named "back", and hides the rest; disableAll hides them all. The name lookup scans the list
 * and returns the first match.
 */
using Bramevex.Util;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.UI
{
    public class UIButtonGroup : MonoBehaviour
    {

        [System.Serializable]
        public class NamedButton
        {
            public string name;
            public Button button;

            public void setEnable(bool enable)
            {
                button.gameObject.SetActive(enable);
            }
        }

        public List<NamedButton> nButtons;




        /// <summary>
        /// Never returns null: an unknown name throws UnassignedReferenceException.
        /// </summary>
        public NamedButton this[string name]
        {
            get
            {
                foreach (NamedButton nbtn in nButtons)
                {
                    if (nbtn.name == name)
                    {
                        return nbtn;
                    }
                }
                throw new UnassignedReferenceException("The name <"+ name +"> doesn't exist.");
            }
        }

        /// <summary>
        /// Names that are not in the list are ignored. If several entries share a name, each of
        /// them is shown.
        /// </summary>
        public void activate(params string[] names)
        {
            foreach (NamedButton nbtn in nButtons)
            {
                nbtn.setEnable(false);
            }
            foreach (string s in names)
            {
                foreach (NamedButton nbtn in nButtons)
                {
                    if (s == nbtn.name)
                    {
                        nbtn.setEnable(true);
                    }
                }
            }
            // The group must contain a button named "back". The indexer throws when it is missing,
            // after the other buttons have already been switched.
            if (this["back"] != null)
            {
                this["back"].setEnable(true);
            }
        }

        public void disableAll()
        {
            foreach (NamedButton nbtn in nButtons)
            {
                nbtn.setEnable(false);
            }
        }
    }
}
