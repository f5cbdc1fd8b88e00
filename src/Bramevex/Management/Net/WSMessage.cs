using System;
using System.Globalization;

namespace Bramevex.Management.Net
{
    /// <summary>
    /// One key/value pair of a socket or HTTP message list. Numbers are stored with the invariant
    /// culture, e.g. 3.5f becomes "3.5".
    /// </summary>
    [Serializable]
    public class WSMessage
    {
        public string key;
        public string value;

        public WSMessage()
        {
        }

        public WSMessage(string key, object value)
        {
            this.key = key;
            this.value = Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
