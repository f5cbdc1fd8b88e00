using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Bramevex.Management.Net
{
    /// <summary>
    /// The websocket to Conf.ws_route, kept across scenes. A background loop queues the incoming
    /// frames; ListenWebSocket hands them on the main thread to the listeners of their channel
    /// (type CHANNEL.KEY, each listener gets KEY). Frames of a channel without listener are kept
    /// for HandleData. Sends run one after the other.
    /// </summary>
    public class WSManager : MonoBehaviour
    {
        public enum ServerResponseType
        {
            SERVER_RESPONSE,
            SERVER_ROOM_ACTIONS,
            SERVER_RESPONSE_GAME,
            SERVER_RESPONSE_SPECTATOR
        }

        public static WSManager Instance { get; private set; }

        private string identifier;
        private ClientWebSocket socket;
        private Task connecting = Task.CompletedTask;
        private Task sending = Task.CompletedTask;
        private bool listening;
        private readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
        private readonly Dictionary<ServerResponseType, Action<WSObject, string>> listeners = new Dictionary<ServerResponseType, Action<WSObject, string>>();
        private readonly List<WSObject> kept = new List<WSObject>();

        void Awake()
        {
            // A scene loaded again brings its own copy; the first one keeps the socket.
            if (Instance && Instance != this)
            {
                Destroy(this);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Disconnect();
            }
        }

        public void Init(string identifier)
        {
            // A socket opened under another identifier is not tied to the player now logged in.
            if (identifier != this.identifier)
            {
                Disconnect();
            }
            this.identifier = identifier;
        }

        /// <summary>
        /// Opens the socket and waits until it is open or has failed.
        /// </summary>
        public IEnumerator Connect()
        {
            Task task = Open();
            while (!task.IsCompleted)
            {
                yield return null;
            }
            if (socket == null || socket.State != WebSocketState.Open)
            {
                Debug.LogError("WebSocket: connection to " + Conf.ws_route + " failed");
            }
        }

        private Task Open()
        {
            if (socket == null)
            {
                socket = new ClientWebSocket();
                connecting = OpenAsync(socket, new Uri(Conf.ws_route + "?id=" + Uri.EscapeDataString(identifier)));
            }
            return connecting;
        }

        private async Task OpenAsync(ClientWebSocket s, Uri uri)
        {
            try
            {
                await s.ConnectAsync(uri, CancellationToken.None);
            }
            catch (Exception e)
            {
                Debug.LogError("WebSocket: " + e.Message);
                // A later Connect or sendData tries again.
                if (socket == s)
                {
                    socket = null;
                }
                return;
            }
            _ = Receive(s);
        }

        private async Task Receive(ClientWebSocket s)
        {
            var buffer = new byte[8192];
            var text = new MemoryStream();
            try
            {
                while (s.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult r = await s.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    text.Write(buffer, 0, r.Count);
                    if (r.EndOfMessage)
                    {
                        received.Enqueue(Encoding.UTF8.GetString(text.ToArray()));
                        text.SetLength(0);
                    }
                }
            }
            catch (Exception e)
            {
                if (socket == s)
                {
                    Debug.LogWarning("WebSocket: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Runs for the life of the manager: each frame, hands the queued frames to the listeners.
        /// </summary>
        public IEnumerator ListenWebSocket()
        {
            if (listening)
            {
                yield break;
            }
            listening = true;
            while (true)
            {
                while (received.TryDequeue(out string text))
                {
                    WSObject data;
                    ServerResponseType type;
                    try
                    {
                        data = JsonUtility.FromJson<WSObject>(text);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("WebSocket: unreadable frame " + e.Message);
                        continue;
                    }
                    if (!TryGetChannel(data.type, out type))
                    {
                        Debug.LogWarning("WebSocket: unknown frame " + data.type);
                    }
                    else if (listeners.TryGetValue(type, out var handler) && handler != null)
                    {
                        Invoke(handler, data);
                    }
                    else
                    {
                        kept.Add(data);
                    }
                }
                yield return null;
            }
        }

        private static bool TryGetChannel(string type, out ServerResponseType channel)
        {
            switch (type?.Split('.')[0])
            {
                case "server": channel = ServerResponseType.SERVER_RESPONSE; return true;
                case "room": channel = ServerResponseType.SERVER_ROOM_ACTIONS; return true;
                case "game": channel = ServerResponseType.SERVER_RESPONSE_GAME; return true;
                case "spectator": channel = ServerResponseType.SERVER_RESPONSE_SPECTATOR; return true;
                default: channel = default; return false;
            }
        }

        /// <summary>
        /// Calls each handler with the frame and its key (the type after the first dot), so one
        /// failing listener stops neither the others nor the listening loop.
        /// </summary>
        private static void Invoke(Action<WSObject, string> handler, WSObject data)
        {
            string key = data.type.Substring(data.type.IndexOf('.') + 1);
            foreach (Action<WSObject, string> h in handler.GetInvocationList())
            {
                try
                {
                    h(data, key);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Hands the kept frames whose type starts with prefix to handler, once each.
        /// </summary>
        public void HandleData(string prefix, Action<WSObject, string> handler)
        {
            List<WSObject> frames = kept.FindAll(x => x.type.StartsWith(prefix, StringComparison.Ordinal));
            kept.RemoveAll(frames.Contains);
            foreach (WSObject data in frames)
            {
                Invoke(handler, data);
            }
        }

        public void AddListener(ServerResponseType type, Action<WSObject, string> handler)
        {
            listeners.TryGetValue(type, out var current);
            listeners[type] = current + handler;
        }

        public void RemoveListener(ServerResponseType type, Action<WSObject, string> handler)
        {
            if (listeners.TryGetValue(type, out var current))
            {
                listeners[type] = current - handler;
            }
        }

        /// <summary>
        /// Sends the frame as JSON after the earlier ones. With no socket yet, opens it (and starts
        /// listening) first.
        /// </summary>
        public void sendData(WSObject data)
        {
            if (socket == null)
            {
                Open();
                StartCoroutine(ListenWebSocket());
            }
            ClientWebSocket s = socket;
            Task open = connecting;
            var bytes = new ArraySegment<byte>(Encoding.UTF8.GetBytes(JsonUtility.ToJson(data)));
            sending = sending.ContinueWith(async _ =>
            {
                await open;
                if (s.State == WebSocketState.Open)
                {
                    await s.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }).Unwrap();
        }

        public void Disconnect()
        {
            ClientWebSocket s = socket;
            socket = null;
            if (s != null)
            {
                sending = sending.ContinueWith(_ => s.State == WebSocketState.Open ? s.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None) : Task.CompletedTask).Unwrap();
            }
        }
    }
}
