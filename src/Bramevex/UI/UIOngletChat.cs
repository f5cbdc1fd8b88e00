/*
 * Tab panel that switches a ChatManager between public, friend and room chat and then refreshes
 * it.
 */
using Bramevex.Management.Game;
using UnityEngine;
/// <summary>
/// This class handles the chat tab panel
/// </summary>
namespace Bramevex.UI
{
    public class UIOngletChat : UIOnglet
    {
        private ChatManager manager;
        void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Runs on each activation, fetching the manager again and selecting the first tab.
        /// </summary>
        private void OnEnable()
        {
            manager = FindObjectOfType<ChatManager>();
            Execute(0);
        }

        public override void OnTabChange(Onglet sender)
        {

            // The cast gives the tab's index in the array, or -1 if not found. Any index other
            // than 0 to 2 leaves State unchanged but still refreshes.
            switch ((int)sender)
            {
                case 0:
                    manager.State = Enums.ChatState.PUBLIC;
                    break;
                case 1:
                    manager.State = Enums.ChatState.FRIEND;
                    break;
                case 2:
                    manager.State = Enums.ChatState.ROOM;
                    break;
            }

            manager.RefreshChat();

        }
    }

}
