using System.Collections;
using UnityEngine;

namespace Bramevex.Management
{
    /// <summary>
    /// Asks the unread notifications after login, then every 10 seconds while connected.
    /// </summary>
    public class BackgroundNotificationManager : MonoBehaviour
    {
        public static BackgroundNotificationManager Instance { get; private set; }

        private const float refresh = 10f;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            // Back from a game, the player is still connected.
            if (Conf.isConnected)
            {
                Initialize();
            }
        }

        public void Initialize()
        {
            StopAllCoroutines();
            StartCoroutine(AskNotifications());
        }

        IEnumerator AskNotifications()
        {
            while (Conf.isConnected)
            {
                // Back from a game, the menu's NotificationManager may not have started yet.
                if (NotificationManager.Instance)
                {
                    NotificationManager.Instance.askNotification();
                }
                yield return new WaitForSeconds(refresh);
            }
        }
    }
}
