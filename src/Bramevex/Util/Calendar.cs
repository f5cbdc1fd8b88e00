using Bramevex.Management.Sport;
using UnityEngine;

namespace Bramevex.Util
{
    /// <summary>
    /// The date picker of the sport filter; its CalendarDateItem rows call OnDateItemClick.
    /// </summary>
    public class Calendar : MonoBehaviour
    {
        public static Calendar Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        public void OnDateItemClick(string day)
        {
            UISportManager.Instance.txt_date.text = day;
        }
    }
}
