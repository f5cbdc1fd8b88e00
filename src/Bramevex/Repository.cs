using Bramevex.UI;
using UnityEngine;


namespace Bramevex
{
    /// <summary>
    /// Asset holding shared UI references such as the message box, created from the
    /// Bramevex/Repository menu.
    /// </summary>
    [CreateAssetMenu(fileName ="Repository", menuName ="Bramevex/Repository", order =1)]
    public class Repository : ScriptableObject
    {
        public UIMessageBox messageBox;
        public void Awake()
        {
            Logger.Log("Awake");
        }
    }
}
