/*
 * Fills the lobby's notification list from a server answer. It registers itself as the instance
 * and empties the container on start. Each string response is parsed as a JSON array of
 * Notification, and for each one an element is created under the container and initialised with
 * it, with its scale reset to one.
 */
namespace Bramevex.Management
{
    using Bramevex.Core;
    using Bramevex.Management.Net;
    using Bramevex.Management.Net.Dispatcher;
    using Bramevex.Util;
    using UnityEngine;
    using UnityEngine.UI;

    public class LobbyNotificationManager : NotificationManager
    {
        public LobbyNotificationManager() { }

        void Start()
        {
            SetInstance(this);
            container.ClearChilds();
        }

        public override void OnServerResponse(WSObject data, string key)
        {
            base.OnServerResponse(data, key);
            switch (key)
            {
                case "notification":

                    break;
                default: break;
            }
        }

        public override void OnServerResponse(string data)
        {
            base.OnServerResponse(data);

            Notification[] notifications = JsonHelper.FromJsonArrayString<Notification>(data, false);
            foreach (Notification notif in notifications)
            {
                var obj = Instantiate(element, container);
                obj.Init(notif);
                obj.transform.localScale = Vector3.one;
            }
        }
    }
}
