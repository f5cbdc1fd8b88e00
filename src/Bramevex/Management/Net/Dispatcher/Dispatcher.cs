using UnityEngine;

namespace Bramevex.Management.Net.Dispatcher
{
    /// <summary>
    /// The scene's sender of socket requests. The one that wakes last is Instance; subclasses
    /// build the messages of the keys that need one.
    /// </summary>
    public class Dispatcher : MonoBehaviour
    {
        public static Dispatcher Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Sends a frame of type key with an empty message.
        /// </summary>
        public virtual void DispatchData(string key, params object[] args)
        {
            Send(new WSObject { type = key, message = string.Empty });
        }

        protected void Send(WSObject data)
        {
            WSManager.Instance.sendData(data);
        }
    }
}
