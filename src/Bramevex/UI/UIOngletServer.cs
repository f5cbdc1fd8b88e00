/*
 * Keeps the main menu's shared refresh button in step with the server-list tab. Each tab change
 * strips the button's old handler, binds the fetch that fits the new tab, and fires it once so the
 * list loads straight away. Public and private room lists are requested through the Dispatcher by
 * key, while the challenge and bet lists are rebuilt by MainMenuManager.
 */
using Bramevex.Core;
using Bramevex.Management.Game;
using Bramevex.Management.Net.Dispatcher;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Bramevex.UI
{
    public class UIOngletServer : UIOnglet
    {
        public UIOngletServer() { }

        void Start()
        {
            base.Start();
        }

        public override void OnTabChange(Onglet sender)
        {
            Button refresh = MainMenuManager.Instance.groupedButtons["refresh"].button;
            // The button is shared by every tab, so it is cleared first; without this, each tab
            // switch would stack another fetch on top of the earlier ones.
            refresh.onClick.RemoveAllListeners();
            Bramevex.Management.Game.MainMenuManager.Instance.groupedButtons.activate("refresh");
            switch (sender)
            {
                case UIOnglet.Onglet.ENCOURS:
                    MainMenuManager.Instance.groupedButtons.activate("refresh", "create");
                    refresh.onClick.AddListener(delegate () {
                        Dispatcher.Instance.DispatchData("server.roompublic");
                        Dispatcher.Instance.DispatchData("setting.coin");
                    });
                    break;
                case UIOnglet.Onglet.COURS:
                    refresh.onClick.AddListener(delegate () {
                        Dispatcher.Instance.DispatchData("server.roomprivate");
                    });
                    break;
                case UIOnglet.Onglet.ATTENTE:
                    refresh.onClick.AddListener(delegate () {
                        MainMenuManager.Instance.refreshServerListDefi();
                    });
                    break;
                case UIOnglet.Onglet.ENPARI:
                    refresh.onClick.AddListener(delegate () {
                        MainMenuManager.Instance.refreshServerListPari();
                    });
                    break;
            }
            // Clicks the button in code so the new tab's list is fetched at once; a tab absent
            // from the switch gets no listener and fetches nothing.
            refresh.onClick.Invoke();
        }
    }
}
