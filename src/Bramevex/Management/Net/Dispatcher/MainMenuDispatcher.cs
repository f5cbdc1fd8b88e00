using System.Collections.Generic;
using Bramevex.Management.Game;
using Bramevex.UI;
using Bramevex.Util;

namespace Bramevex.Management.Net.Dispatcher
{
    /// <summary>
    /// The main menu's dispatcher: builds the room creation and cancel requests, and loads the
    /// matches in progress over HTTP since the socket has no request for them.
    /// </summary>
    public class MainMenuDispatcher : Dispatcher
    {
        public override void DispatchData(string key, params object[] args)
        {
            switch (key)
            {
                case "lobby.create":
                    // Every row of the creation form, hidden ones (such as jeu) included.
                    var messages = new List<WSMessage>();
                    foreach (UIProperty row in MainMenuManager.Instance.panelCreateJDP.GetComponentsInChildren<UIProperty>(true))
                    {
                        if (row.Selected)
                        {
                            messages.AddRange(row.GetRequestMessages());
                        }
                    }
                    var data = new WSObject { type = key };
                    // A challenge goes to the chosen friend once; the next room is public again.
                    if (DataStore.defie != null)
                    {
                        data.idjoueurreceiver = DataStore.defie.AmiId;
                        messages.Add(new WSMessage("defie", data.idjoueurreceiver));
                        DataStore.defie = null;
                    }
                    data.message = JsonHelper.ToJson(messages);
                    Send(data);
                    break;
                case "lobby.cancelmatch":
                    Send(new WSObject { type = key, message = DataStore.Lobby?.id });
                    break;
                case "server.roomprivate":
                    MainMenuManager.Instance.refreshServerListEncours();
                    break;
                default:
                    base.DispatchData(key, args);
                    break;
            }
        }
    }
}
