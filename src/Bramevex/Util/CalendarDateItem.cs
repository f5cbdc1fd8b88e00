/*
 * Sends a click on a date cell to the Calendar singleton, passing the text of the first child Text
 * component found.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.Util
{
    public class CalendarDateItem : MonoBehaviour
    {
        public void OnDateItemClick()
        {
            Calendar.Instance.OnDateItemClick(gameObject.GetComponentInChildren<Text>().text);
        }
    }
}
