using System;
using Bramevex.Util;

namespace Bramevex.Management.Net
{
    /// <summary>
    /// One websocket frame. type is CHANNEL.KEY; message is plain text or a list of WSMessage.
    /// </summary>
    [Serializable]
    public class WSObject
    {
        public string type;
        public string message;
        public string idjoueursender;
        public string idjoueurreceiver;
        public string sendername;

        /// <summary>
        /// Value of the first message with that key, or "[]" when there is none.
        /// </summary>
        public string this[string key]
        {
            get { return KUtils.getValueMessage(GetMessages(), key); }
        }

        /// <summary>
        /// Reads message as a bare JSON array of WSMessage; an empty message gives no entries.
        /// </summary>
        public WSMessage[] GetMessages()
        {
            return string.IsNullOrEmpty(message) ? new WSMessage[0] : JsonHelper.ToArray<WSMessage>(message);
        }
    }
}
