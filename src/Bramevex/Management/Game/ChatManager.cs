// Chat frames. The client sends a WSObject of type "chat.public" (to every other connected
// player), "chat.friend" (to one friend) or "chat.room" (to the lobby's opponent): message = the
// text, idjoueursender = the sender's id, sendername = the sender's pseudo, idjoueurreceiver = the
// friend's or the opponent's id (empty for chat.public). The server relays the frame unchanged to
// the recipients, never back to the sender, as "server.chat.public", "server.chat.friend" or
// "server.chat.room".
using System.Collections.Generic;
using Bramevex.Core;
using Bramevex.Enums;
using Bramevex.Management.Net;
using Bramevex.UI;
using Bramevex.Util;
using UnityEngine;
using UnityEngine.UI;

using static Bramevex.Management.Net.WSManager;

namespace Bramevex.Management.Game
{
    /// <summary>
    /// The menu's chat: one list of messages per channel, shown as UIEChat lines for the current
    /// channel. Consecutive messages of one sender make one line.
    /// </summary>
    public class ChatManager : MonoBehaviour
    {
        public class SMS
        {
            public string Sender;
            public string Name;
            public string Message;

            public SMS(string sender, string name, string message)
            {
                Sender = sender;
                Name = name;
                Message = message;
            }

            public void Append(string text)
            {
                Message += "\n" + text;
            }
        }

        public InputField input;
        public Button buttonSend;
        public Transform container;
        public UIEChat element;
        [Tooltip("The chat panel holding the UIOngletChat tabs, opened by toRoom.")]
        public GameObject panelChat;
        public Text labelFriend;

        public ChatState State = ChatState.PUBLIC;

        private string friendId, friendName;
        private readonly Dictionary<ChatState, List<SMS>> channels = new Dictionary<ChatState, List<SMS>>
        {
            { ChatState.PUBLIC, new List<SMS>() },
            { ChatState.FRIEND, new List<SMS>() },
            { ChatState.ROOM, new List<SMS>() }
        };

        void Start()
        {
            buttonSend.onClick.AddListener(Send);
            WSManager.Instance.AddListener(ServerResponseType.SERVER_RESPONSE, OnServerResponse);
        }

        void OnDestroy()
        {
            RemoveAllListeners();
        }

        public void RemoveAllListeners()
        {
            WSManager.Instance.RemoveListener(ServerResponseType.SERVER_RESPONSE, OnServerResponse);
        }

        private void OnServerResponse(WSObject data, string key)
        {
            switch (key)
            {
                case "chat.public":
                    Add(ChatState.PUBLIC, data.idjoueursender, data.sendername, data.message);
                    break;
                case "chat.friend":
                    // With no friend chosen yet, the answer goes to the one who wrote.
                    if (string.IsNullOrEmpty(friendId))
                    {
                        SetFriend(data.idjoueursender, data.sendername);
                    }
                    Add(ChatState.FRIEND, data.idjoueursender, data.sendername, data.message);
                    break;
                case "chat.room":
                    Add(ChatState.ROOM, data.idjoueursender, data.sendername, data.message);
                    break;
            }
        }

        /// <summary>
        /// Sends the typed text to the current channel and adds it there.
        /// </summary>
        public void Send()
        {
            string text = input.text.Trim();
            string receiver = State == ChatState.FRIEND ? friendId : State == ChatState.ROOM ? Opponent() : null;
            if (text.Length == 0 || (State != ChatState.PUBLIC && string.IsNullOrEmpty(receiver)))
            {
                return;
            }
            WSManager.Instance.sendData(new WSObject
            {
                type = "chat." + State.ToString().ToLowerInvariant(),
                message = text,
                idjoueurreceiver = receiver,
                idjoueursender = DataStore.mySelf.id,
                sendername = DataStore.mySelf.pseudo
            });
            Add(State, DataStore.mySelf.id, DataStore.mySelf.pseudo, text);
            input.text = string.Empty;
        }

        /// <summary>
        /// Opens the friend channel with that friend.
        /// </summary>
        public void toRoom(AmiVue friend)
        {
            SetFriend(friend.AmiId, friend.AmiName);
            if (panelChat)
            {
                panelChat.SetActive(true);
                UIOngletChat onglet = panelChat.GetComponentInChildren<UIOngletChat>();
                if (onglet)
                {
                    onglet.Execute(1);
                }
            }
            // The tabs do nothing before their Start, so the channel is set here too.
            State = ChatState.FRIEND;
            RefreshChat();
        }

        public void ClearChatRoom()
        {
            channels[ChatState.ROOM].Clear();
            if (State == ChatState.ROOM)
            {
                RefreshChat();
            }
        }

        public void RefreshChat()
        {
            container.ClearChilds();
            foreach (SMS sms in channels[State])
            {
                UIEChat line = Instantiate(element, container);
                line.transform.localScale = Vector3.one;
                line.gameObject.SetActive(true);
                line.Refresh(sms);
            }
        }

        private void SetFriend(string id, string name)
        {
            // Another friend's conversation starts empty.
            if (id != friendId)
            {
                channels[ChatState.FRIEND].Clear();
            }
            friendId = id;
            friendName = name;
            if (labelFriend)
            {
                labelFriend.text = friendName;
            }
        }

        private static string Opponent()
        {
            DefiInfo lobby = DataStore.Lobby;
            if (lobby == null || !DataStore.LobbyJoined)
            {
                return null;
            }
            return lobby.idjoueur1 == DataStore.mySelf.id ? lobby.idjoueur2 : lobby.idjoueur1;
        }

        private void Add(ChatState channel, string sender, string name, string text)
        {
            List<SMS> list = channels[channel];
            if (list.Count > 0 && list[list.Count - 1].Sender == sender)
            {
                list.Inject(text);
            }
            else
            {
                list.Add(new SMS(sender, name, text));
            }
            if (channel == State)
            {
                RefreshChat();
            }
        }
    }
}
