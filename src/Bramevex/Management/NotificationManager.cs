namespace Bramevex.Management
{
	using Bramevex.Management.Net;
	using Bramevex.Util;
	using System.Collections;
	using UnityEngine;
	
	/// <summary>
	/// Holds the player's notification list and fetches unread notifications from the server while
	/// connected.
	/// </summary>
	public class NotificationManager : MonoBehaviour
	{
		public Transform container;
		public UINotification element;
		public GameObject n_ico;

		private const float refresh = 10f;
		private float elapsed = 0f;

        /// <summary>
        /// Get the NotificationManager's instance
        /// </summary>
		public static NotificationManager Instance { get; private set; }
		/// <summary>
		/// Try set the instance of NotificationManager class
		/// </summary>
		/// <param name="val">Instance of type NotificationManager</param>
        protected void SetInstance(NotificationManager val)
        {
            Instance = val;
        }

        /// <summary>
        /// Process data from server
        /// </summary>
        public virtual void OnServerResponse(WSObject data, string key)
        {
            // Each response replaces the whole list, so subclasses must clear before adding new
            // entries.
            container.ClearChilds(); 
        }

        /// <summary>
        /// Override this method to process raw fromm server
        /// </summary>
        public virtual void OnServerResponse(string data)
        {
            container.ClearChilds();
        }

        void Update()
        {
            elapsed += Time.deltaTime;
            // The timer only wraps back to zero every 10 seconds; nothing else runs when it wraps.
            if (elapsed >= refresh)
            {
                elapsed = 0f;
            }
        }

        /// <summary>
        /// Launch ask notification coroutine and start refreshing
        /// </summary>
        internal void askNotification()
        {
            // Nothing is requested while offline, so the list keeps its current contents.
            if (Conf.isConnected)
                StartCoroutine(_askNotification());
        }

        internal void readNotification(string idNotif)
        {
            StartCoroutine(_readNotification(idNotif));
        }

        IEnumerator _readNotification(string idNotif)
        {
            //Lecturer la notification.
            var web = new WebUtil(this, "Notification?action=lireNotification&id=" + idNotif);
            yield return web.coroutine;
        }

        IEnumerator _askNotification()
        {
            //Assking notification
            var web = new WebUtil(this, "Notification?action=listeNotificationnonlu&id=" + DataStore.mySelf.id);
            yield return web.coroutine;
            // A missing or malformed response is swallowed here, so a failed fetch leaves the list
            // as it was.
            try
            {
                OnServerResponse(web.result.ToString());
            }
            catch { }

        }
    }
}
