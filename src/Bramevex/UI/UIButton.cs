/*
 * Switches a button's look. setOn colours each Text directly under this transform with ON or OFF
 * and shows or hides the optional arrow. The child Text list is gathered once and kept.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.UI
{
    public class UIButton : MonoBehaviour
    {
        [Header("Text color")]
        public Color ON, OFF;
        public GameObject arrow;
        List<Text> text = new List<Text>();

        /// <summary>
        /// The cache is reused only when it is not empty, so a button with no Text children rescans
        /// on every call. Only direct children are searched.
        /// </summary>
        public List<Text> GetText()
        {
            if (text.Count > 0)
            {
                return text;
            }
            List<Text> txts = new List<Text>();
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<Text>())
                {
                    txts.Add(transform.GetChild(i).GetComponent<Text>());
                }
            }
            text = txts;
            return txts;
        }

        internal void setOn(bool v)
        {
            text = GetText();
            foreach (Text item in text)
            {
                if (v)
                {
                    item.color = ON;
                }
                else
                {
                    item.color = OFF;
                }
            }
            // The arrow is optional; when it is unassigned, only the colours change.
            if (arrow)
            {
                arrow.SetActive(v);
            }

        }
    }
}
