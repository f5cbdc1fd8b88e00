/*
 * Makes a Repository asset reachable through a static Instance set in Start; Instance is null
 * until then, and the last one started wins.
 */
using Bramevex.UI;
using UnityEngine;


namespace Bramevex
{
    public class Scriptable : MonoBehaviour
    {
        public Repository UI_Data;

        private static Scriptable instance = null;

        public static Scriptable Instance
        {
            get { return instance; }
        }

        private void Start()
        {
            instance = this;
        }
    }
}
