/*
 * Drives the main menu scene. It switches panels according to a MenuStat value, reacts to
 * websocket messages by their string key, and fetches lists through HTTP coroutines that fill one
 * shared container with row prefabs. Start registers three WSManager handlers, and OnDestroy
 * removes them. The handlers write the static DataStore (lobby, host and guest flags, coins, room
 * list) and then move the menu to the lobby or back to the rooms tab. The static Instance is set
 * in Start, and setInProgress and several message box callbacks go through it. UpdateUIElements
 * runs every LateUpdate to refresh the header name and coin texts.
 */
using UnityEngine;
using UnityEngine.UI;
using Bramevex.Management.Net;
using Bramevex.Core;
using System.Collections;
using Bramevex.UI;
using Bramevex.UI.Window;

using Bramevex.Enums;
using System.Collections.Generic;
using System.Linq;
using Bramevex.Util;

using static Bramevex.Management.Net.WSManager;

namespace Bramevex.Management.Game
{

    public class MainMenuManager : MonoBehaviour
    {
        /// <summary>
        /// Taken from the same GameObject in InitPrivate.
        /// </summary>
        private CreateGameManager cgm;
        
        /// <summary>
        /// Number of challenges
        /// </summary>
        public static int nbDefi;
        public enum GameMode
        {
            CHALLENGE, // Defi
            PUBLIC, // Public game
        }

        /// <summary>
        /// The current screen. UpdateUIComponents shows the panel that matches it, and
        /// UpdateUIElements does extra per-frame work only for USER_PROFIL.
        /// </summary>
        public enum MenuStat
        {
            START,
            MAIN_MENU,
            GAME_ROOMS,
            FRIENDS,
            SETTING,
            LOBBY,
            USER_PROFIL,
            HELP,
            JETON,
            PARI
        }

        /// <summary>
        /// Set in Start to the running menu and null before that, so anything that goes through it,
        /// such as setInProgress, needs a started menu.
        /// </summary>
        public static MainMenuManager Instance
        {
            get
            {
                return _instance;
            }
        }



        private static MainMenuManager _instance = null;

        /// <summary>
        /// Every method that assigns stat calls UpdateUIComponents right after, so the visible
        /// panels follow it.
        /// </summary>
        public MenuStat stat;


        [Header("Panels")]
        public SettingManager settingManager;

        /// <summary>
        /// The first group follows stat in UpdateUIComponents. The overlays (friends, bets, tokens,
        /// notifications, game list, creation, configuration) are toggled on their own and closed
        /// again on every screen change.
        /// </summary>
        public GameObject panelAccount,
            panelInProgress,
            panelSettings,
            panelProfil,
            panelServers,
            panelFriends,
            panelParis,
            panelLobby,
            panelHelp,
            panelNotification,
            panelCreateJDP,
            panelGames,
            panelJeton,
            header,
            panelServerAction,
            panelConfiguration,
            btnBack;

        [Header("Onglets")]
        public UIOnglet ongletServer;


        [Header("UI elements")]
        public Room roomPublic;
        public Room roomDefi;
        public Room roomPari;
        public Room roomInProgress;
        public UIEmptyElement uiEmpty;

        [Header("Containers")]
        public Transform serversContainer;

        public GameObject emptyServerMessage;

        [Header("Profil")]
        public Text profilHeader;
        /// <summary>
        /// Each text gets the same DataStore.COIN value, formatted with two decimals, in
        /// UpdateUIElements.
        /// </summary>
        public Text[] coinHeaders;



        public GameObject coin_scene;

        [Space(10)]
        public LoadingAsync loading;
        public LoginManager loginManager;
        [Header("Windows")]
        public UIWindowLobbyV2 windowLobby;
        public UIWindowProfil windowProfil;
        [Header("Numbers")]
        public UIENumber myChallenge;

        [Header("Conf Button")]
        public Button btn_create_game;
        public Button modif;
        public UIButtonGroup groupedButtons;
        public GameObject footerLeft;

        public Text log_text;
        



        private static UnityEngine.Events.UnityAction dl;

        private static Dictionary<string, int> dm;
        private static UnityEngine.Events.UnityAction dn;

        /// <summary>
        /// Called from Start. The create button reads the game type at the moment of the click,
        /// from the toggles of the CreateGameManager that started last, and createGame acts only on
        /// JEU_DE_POINT.
        /// </summary>
        private void InitPrivate()
        {
            cgm = GetComponent<CreateGameManager>();
            btn_create_game.onClick.AddListener(delegate
            {
                Debug.LogWarning("Must generalize this line.");
                createGame(Bramevex.Management.Game.CreateGameManager.GAME_TYPE);
            });
        }


        /// <summary>
        /// Resets the lobby and spectator flags left by a previous scene, initialises the lobby
        /// window and loader, and registers the handlers before toStart picks the first screen.
        /// </summary>
        void Start()
        {
            _instance = this;
            Application.targetFrameRate = Conf.FPS;
            Application.runInBackground = true;
            // A reload of the menu always starts outside any lobby and as a player, even when it
            // comes back from a game.
            DataStore.LobbyJoined = false;
            DataStore.isSpectator = false;
            if (DataStore.mySelf != null)
                DataStore.mySelf.mode = Joueur.Mode.PLAYER;

            windowLobby.Initialize();
            loading.Init();
            InitPrivate();
            // Coming back from a game, the dispatcher is told first. toStart below then opens the
            // rooms screen instead of the account screen and resets lastState.
            if (DataStore.lastState == DataStore.GameState.GAME)
            {
                Debug.Log("--- FROM GAME");
                Net.Dispatcher.Dispatcher.Instance.DispatchData("server.backtomain");
            }

            // The listeners are removed again in OnDestroy; keeping those pairs in step prevents
            // a destroyed menu from receiving callbacks.
            WSManager.Instance.AddListener(ServerResponseType.SERVER_RESPONSE, OnServerResponse);
            WSManager.Instance.AddListener(ServerResponseType.SERVER_ROOM_ACTIONS, OnServerRoomActions);
            WSManager.Instance.AddListener(ServerResponseType.SERVER_RESPONSE_SPECTATOR, OnServerResponseSpectator);

            toStart();
            settingManager.OnEnable();

            coin_scene.SetActive(true);
            panelInProgress.SetActive(false);
            panelServerAction.SetActive(false);
        }


        /// <summary>
        /// OnMessageBox is called on every frame while the device reports no network, and
        /// confirming the box quits the application.
        /// </summary>
        void LateUpdate()
        {
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                Bramevex.UI.UIMessageBox.OnMessageBox("Erreur de réseau", "Il se peut que vous êtes déconnecté d'internet. Veuillez vérifier votre connexion.", Bramevex.UI.UIMessageBox.MessageType.YES, () =>
                {
                    Application.Quit();
                });
            }
            // Keeps the header name and coin texts in step with DataStore on every frame.
            UpdateUIElements();
        }

        private void OnDestroy()
        {
            WSManager.Instance.RemoveListener(ServerResponseType.SERVER_RESPONSE, OnServerResponse);
            WSManager.Instance.RemoveListener(ServerResponseType.SERVER_ROOM_ACTIONS, OnServerRoomActions);
            WSManager.Instance.RemoveListener(ServerResponseType.SERVER_RESPONSE_SPECTATOR, OnServerResponseSpectator);
        }



        /// <summary>
        /// Handles SERVER_RESPONSE messages by key, and unknown keys are ignored. Most branches
        /// change DataStore before changing the screen, because toLobby and RefreshPanel read those
        /// flags.
        /// </summary>
        private void OnServerResponse(WSObject data, string key)
        {
            switch (key)
            {
                case "defi":

                    // Each challenge received counts one more on the badge.
                    nbDefi++;

                    // The hide branch runs only if the incremented count is zero, for example when
                    // nbDefi held -1.
                    if (nbDefi != 0)
                    {
                        myChallenge.numberText.text = nbDefi.ToString();
                        myChallenge.gameObject.SetActive(true);
                    }
                    else
                    {
                        myChallenge.gameObject.SetActive(false);
                    }
                    break;

                case "create.success":

                    // A reply containing "CNF" carries the created lobby as JSON. Any other reply
                    // is shown to the user as the reason.
                    if (data.message.Contains("CNF"))
                    {
                        DataStore.Lobby = JsonUtility.FromJson<DefiInfo>(data.message); // set lobby
                        BoardManager.boardSize = DataStore.Lobby.GetSurfaceNumber(); // set boardsize
                        // The creator is the host, so toLobby picks HOST_WAITING_SOMEONE, or
                        // HOST_CAN_START_GAME if isGuestJoin is already true.
                        DataStore.isHost = true;
                        DataStore.LobbyJoined = true;

                        toLobby();
                        SoundManager.playSound("ready");

                    }
                    else
                        Bramevex.UI.UIMessageBox.OnMessageBox("Création impossible", data.message, UIMessageBox.MessageType.YES);
                    break;

                case "IAPP":
                    // Only the first entry's value is used as the commission, of matches and of
                    // bets. The server writes it with a dot, whatever the device's culture.
                    var messages = JsonHelper.ToArray<WSMessage>(data.message);
                    // An empty array leaves both rates unchanged. A first value of "0.1" sets both
                    // to 0.1 on any device culture.
                    if (messages.Length > 0)
                    {
                        Conf.commission = Conf.IAPPpari = double.Parse(messages[0].value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    break;
                case "attemptReady":
                    // The message is split on '|'. parts[1] is used as the opponent id and
                    // parts[2] is compared with the lobby id, so fewer than three parts throws.
                    string[] parts = data.message.Split('|');
                    // Without a lobby, the message is dropped before any flag changes.
                    if (DataStore.Lobby == null)
                    {
                        Debug.LogWarning("DataStore.Lobby is NULL");
                        return;
                    }
                    // isGuestJoin is set even when the lobby id does not match, and toLobby runs
                    // either way, so the state chosen there counts a joined guest.
                    DataStore.isGuestJoin = true;
                    if (parts[2].Equals(DataStore.Lobby.id))
                    {
                        DataStore.Lobby.pseudo2 = data.sendername;
                        // Which field names the second player depends on the role: the sender for
                        // a guest, the receiver for a host.
                        DataStore.Lobby.idjoueur2 = DataStore.isHost == false ? data.idjoueursender : data.idjoueurreceiver;
                        Debug.Log("IDJ2: " + DataStore.Lobby.idjoueur2);
                        DataStore.opponent.id = parts[1];
                        DataStore.LobbyJoined = true;

                        //refresh
                        windowLobby.RefreshPanel(LobbyState.HOST_CAN_START_GAME);
                        windowLobby.ActivateToLobbyButton(true);
                    }

                    toLobby();
                    SoundManager.playSound("ready");
                    break;
                case "joinerror":
                    // Clears the joined flag, and confirming the box returns to the rooms tab
                    // through Back.
                    DataStore.LobbyJoined = false;
                    Debug.LogWarning(key);
                    Bramevex.UI.UIMessageBox.OnMessageBox("Information", "Impossible de rejoindre une salle qui n'éxiste plus. Veuillez actualiser la liste.", UIMessageBox.MessageType.YES, Instance.Back);
                    break;
                case "isready":

                    Debug.LogError("Usefull?");
                    // An id other than the local player's marks a guest as joined, and a matching
                    // id changes nothing.
                    if(data.message == DataStore.mySelf.id)
                    {
                    }
                    else
                    {
                        DataStore.isGuestJoin = true;
                    }
                    break;
                case "go":

                    // The match starts only if its final configuration id equals the current
                    // lobby's idconf. Otherwise the message has no effect.
                    if(DataStore.Lobby != null)
                    {
                        Match m = JsonUtility.FromJson<Match>(data.message);
                        if (DataStore.Lobby.idconf == m.idconffinal)
                        {
                            DataStore.match = m;
                            LoadingAsync.LoadScene("Game");

                            // Remove all usused data
                            RemoveAllUnusedListeners();
                        }

                    }
                    else
                        Debug.LogError("LOBBY IS MISSING");
                    break;

                case "coin":
                    // The server writes the balance with a dot. A missing or malformed "coin" field
                    // throws inside the handler.
                    DataStore.COIN = double.Parse(data["coin"], System.Globalization.CultureInfo.InvariantCulture);

                    break;
                case "mouvement":
                    // The message is a JSON array of token movements handed to JetonManager, which
                    // needs its Instance to exist.
                    JetonManager.Instance.TreatData(JsonHelper.ToArray<MouvementJetonVue>(data.message));

                    break;
                case "notification":

                    // Only logs, and only when a NotificationManager exists. The menu itself does
                    // nothing with the notification.
                    if(NotificationManager.Instance)
                    {
                        Debug.LogWarning("Please handle this response externaly >> " + key + " : " + data.message);
                    }
                    break;
                case "cancelmatch":
                    // A guest on the lobby screen returns to rooms through BackCancelMatch when it
                    // confirms, and elsewhere the box only informs. A host leaves for rooms at
                    // once.
                    if (!DataStore.isHost)
                    {
                        if (stat == MenuStat.LOBBY)
                        {
                            Bramevex.UI.UIMessageBox.OnMessageBox("Information", "Match annulé par l'hôte.", UIMessageBox.MessageType.YES, Instance.BackCancelMatch);
                        }
                        else
                        {
                            Bramevex.UI.UIMessageBox.OnMessageBox("Information", "Match annulé par l'hôte.", UIMessageBox.MessageType.YES, null);
                        }
                    }
                    else
                    {
                        Bramevex.UI.UIMessageBox.OnMessageBox("Information", "Vous venez de détruire la salle.", UIMessageBox.MessageType.YES, null);
                        Back();
                    }

                    Debug.Log("host " + DataStore.isHost + " + stat " + stat);
                    // The host's Back call above runs before these fields are cleared, while a
                    // guest's BackCancelMatch runs later, when the box is confirmed.
                    DataStore.LobbyJoined = false;
                    DataStore.isGuestJoin = false;
                    DataStore.Lobby = null;

                    windowLobby.ActivateToLobbyButton(false);

                    break;

                case "quitmatch":
                    // The host keeps its lobby and only forgets the guest, and it is told only
                    // when it is not on the lobby screen. A guest loses the lobby id and leaves
                    // when it confirms.
                    if (DataStore.isHost)
                    {
                        DataStore.Lobby.idjoueur2 = string.Empty;
                        DataStore.Lobby.pseudo2 = string.Empty;
                        DataStore.isGuestJoin = false;
                        if (stat != MenuStat.LOBBY)
                            Bramevex.UI.UIMessageBox.OnMessageBox("Information", "L'adversaire vient de quitter votre salle.", UIMessageBox.MessageType.YES, null);
                    }
                    else
                    {
                        DataStore.Lobby.id = string.Empty;
                        DataStore.LobbyJoined = false;
                        Bramevex.UI.UIMessageBox.OnMessageBox("Information", "Le match a été annulé.", UIMessageBox.MessageType.YES, Instance.BackCancelMatch);
                    }

                    // The lobby window is set to GUEST_VISITING for both roles, and BackSpecific
                    // then moves the menu to the rooms tab.
                    windowLobby.RefreshPanel(LobbyState.GUEST_VISITING);
                    // The guest has left: its lobby buttons go and the room chat is cleared.
                    if (!DataStore.isHost)
                        windowLobby.ActivateToLobbyButton(false);
                    BackSpecific();
                    break;


                case "logged":
                    Debug.LogWarning("LOGGED_IN:" + data.message);
                    // The JSON reply replaces the local player, which is then forced to PLAYER
                    // mode. Once its id is set, the next LateUpdate starts showing the name and
                    // coins.
                    DataStore.mySelf = JsonUtility.FromJson<Joueur>(data.message);
                    DataStore.mySelf.mode = Joueur.Mode.PLAYER;
                    print(DataStore.mySelf.id);
                    Debug.LogWarning("LOGGED_IN END");
                    break;
                case "roompublic":
                    // The reply is a full list, so the rows already shown are cleared and the empty
                    // message is hidden first and shown again only for a zero count.
                    serversContainer.ClearChilds();
                    emptyServerMessage.SetActive(false);
                    // A reply that fails to parse, or a row that fails to build, only logs an
                    // error, and the finally block still hides the progress panel.
                    try
                    {

                        DataStore.servers = (data.message).FromJsonArrayList<DefiInfo>();
                        if (DataStore.servers.Count == 0)
                        {
                            emptyServerMessage.SetActive(true);
                        }
                        foreach (DefiInfo element in DataStore.servers)
                        {
                            //Instantiate a element prefap
                            UIRoomPublic g = Instantiate(roomPublic, serversContainer) as UIRoomPublic;
                            g.transform.localScale = Vector3.one;
                            g.LoadDefiInfo(element);
                        }

                    }
                    catch (System.Exception)
                    {
                        Debug.LogError("Erreur dans chargement des données...");
                    }
                    finally
                    {
                        setInProgress(false);
                    }
                    break;

                case "loggederoor":
                    
                    break;
                default:
                    break;
            }
   
        }

        /// <summary>
        /// Needs a ChatManager in the loaded scenes. It is called from the go branch right after
        /// the game scene load has been requested.
        /// </summary>
        private void RemoveAllUnusedListeners()
        {
            FindObjectOfType<ChatManager>().RemoveAllListeners();
        }

        /// <summary>
        /// We are just spectating
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        private void OnServerResponseSpectator(WSObject data, string key)
        {
            switch (key)
            {
                case "watchnow":
                    DataStore.isSpectator = true;
                    DataStore.mySelf.mode = Joueur.Mode.SPECTATOR;
                    DataStore.Lobby = new DefiInfo()
                    {
                        idjoueur1 = data["j1"],
                        idjoueur2 = data["j2"],
                        pseudo1 = data["nomJ1"],
                        pseudo2 = data["nomJ2"],
                        idjeu = data["idMatch"]
                    };
                    // The size is the text of boardSize before the first 'x', so "20x20" gives 20,
                    // the same rule as CreateGameManager.getGridSize.
                    BoardManager.boardSize = int.Parse(data["boardSize"].Split('x')[0]);
                    BindingManager.Instance.gameType = GameType.JEU_DE_POINT;
                    LoadingAsync.LoadScene("game");
                    break;
            }
        }
        /// <summary>
        /// Applies live room additions and removals to DataStore.servers and to the rows under
        /// serversContainer, without fetching the whole list again.
        /// </summary>
        private void OnServerRoomActions(WSObject data, string key)
        {
            switch (key)
            {
                case "CREATED":
                    // The empty message is hidden before the duplicate check, so it stays hidden
                    // even when the new room turns out to be a duplicate.
                    emptyServerMessage.SetActive(false);

                    DefiInfo m = JsonUtility.FromJson<DefiInfo>(data.message);
                    // A room equal to one already listed, by DefiInfo.Equals, is ignored, so a
                    // repeated CREATED adds no second row.
                    foreach (DefiInfo element in DataStore.servers)
                    {
                        if (element.Equals(m))
                        {
                            Debug.LogWarning("Dupplication of defi_info element founded");
                            return;
                        }
                    }
                    DataStore.servers.Add(m);
                    UIRoomPublic g = Instantiate(roomPublic, serversContainer) as UIRoomPublic;
                    g.transform.localScale = Vector3.one;
                    g.LoadDefiInfo(m);
                    break;

                case "DELETED":
                    string idDefi = data.message;
                    // Finds the row by defi id among the Room components under the container. A
                    // missing row is skipped, and the list entry is still removed.
                    var row = serversContainer.GetComponentsInChildren<Room>().FirstOrDefault(x => x.defi.id == idDefi);
                    if (row)
                        Destroy(row.gameObject);
                    // RemoveAll drops every entry with that id, duplicates included, and the empty
                    // message comes back when no rooms remain.
                    DataStore.servers.RemoveAll(x => x.id == idDefi);
                    if (DataStore.servers.Count == 0)
                    {
                        emptyServerMessage.SetActive(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// An endless loop that sends a setting.coin request every Conf.deviseTimeOut seconds until
        /// the coroutine is stopped or its MonoBehaviour is destroyed or deactivated.
        /// </summary>
        internal IEnumerator IEGetDevise()
        {
            while (true)
            {
                WSObject data = new WSObject
                {
                    type = "setting.coin"
                };
                WSManager.Instance.sendData(data);
                yield return new WaitForSeconds(Conf.deviseTimeOut);
            }
        }

        /// <summary>
        /// Opens the lobby only when the reply text contains "CNF".
        /// </summary>
        System.Collections.IEnumerator _accepterchallangeJDP()
        {
            Logger.Log("Create game JDP");
            WebUtil web = new WebUtil(this, "Match?action=accepter&defi=DEF000029");
            print(web.URL);
            yield return web.coroutine;
            print(web.result.ToString());
            if (web.result.ToString().Contains("CNF"))
            {
                toLobby();
            }
        }

        /// <summary>
        /// Fetches challenges and only logs how many were parsed.
        /// </summary>
        System.Collections.IEnumerator _getDefi()
        {
            WebUtil webUtil = new WebUtil(this, "Match?action=getDefi");
            yield return webUtil.coroutine;

            Logger.Log(webUtil.result.ToString().ToArray<Defi>().Length);
        }
        /// <summary>
        /// Stores the parsed surfaces in DataStore.Surfaces and logs the first id.
        /// </summary>
        System.Collections.IEnumerator _getSurfaces()
        {
            WebUtil webUtil = new WebUtil(this, "Configuration?action=surface");
            yield return webUtil.coroutine;
            DataStore.Surfaces = webUtil.result.ToString().ToArray<Surface>();
            Logger.Log(DataStore.Surfaces[0].id);
        }
        /// <summary>
        /// Stores the parsed currencies in DataStore.Devises and logs the first id.
        /// </summary>
        System.Collections.IEnumerator _getDevises()
        {
            WebUtil webUtil = new WebUtil(this, "Configuration?action=devise");
            yield return webUtil.coroutine;
            DataStore.Devises = webUtil.result.ToString().ToArray<Monnaie>();
            Logger.Log(DataStore.Devises[0].id);
        }

        /// <summary>
        /// The container and DataStore.encours are emptied before the request, so a reply that
        /// fails to parse leaves no rows. The catch swallows every error, so the progress panel is
        /// hidden afterwards either way.
        /// </summary>
        System.Collections.IEnumerator _getEncours()
        {
            setInProgress(true);
            serversContainer.ClearChilds();
            DataStore.encours = new List<VueMatch>();
            WebUtil webUtil = new WebUtil(this, "Match?action=enCours");
            yield return webUtil.coroutine;
            try
            {
                DataStore.encours = webUtil.result.ToString().ToArray<VueMatch>().ToList();
                if (DataStore.encours.Count == 0)
                {
                    // An empty list gets one placeholder row, and the loop below then adds
                    // nothing.
                    UIEmptyElement g = Instantiate(uiEmpty, serversContainer);
                    g.transform.localScale = Vector3.one;
                    g.SetText("Aucun match en cours trouvé");
                }
                foreach (VueMatch element in DataStore.encours)
                {
                    //Instantiate a element prefap
                    UIRoomEnCours g = Instantiate(roomInProgress, serversContainer) as UIRoomEnCours;
                    g.transform.localScale = Vector3.one;
                    g.LoadViewMatch(element);
                }
            }
            catch
            {

            }
            setInProgress(false);
        }
        System.Collections.IEnumerator _getParis()
        {
            setInProgress(true);
            serversContainer.ClearChilds();
            DataStore.paris = new List<VuePari>();
            WebUtil webUtil = new WebUtil(this, "PariMatch?action=listePariRecu");
            yield return webUtil.coroutine;

            // The reply is an array of key/value messages, and the bets are the JSON held under
            // the "result" key. On an error it is logged, and rows built before the failure stay.
            try
            {
                Logger.Log(webUtil.result);

                var messages = webUtil.result.ToString().ToArray<WSMessage>(); // we get messages!!
                DataStore.paris = messages.getValueMessage("result").ToArray<VuePari>().ToList();
                Logger.Log("Count Paris = " + DataStore.paris.Count);
                foreach (VuePari element in DataStore.paris)
                {
                    //Instantiate a element prefap
                    Room g = Instantiate(roomPari, serversContainer);
                    g.transform.localScale = Vector3.one;
                    g.LoadViewPari(element);
                }
            }
            catch(System.Exception e)
            {
                Logger.LogException(e);
            }
            setInProgress(false);
        }
        /// <summary>
        /// A reply that cannot be read leaves the list empty.
        /// </summary>
        System.Collections.IEnumerator _getDefiServers()
        {
            setInProgress(true);
            serversContainer.ClearChilds();

            WebUtil webUtil = new WebUtil(this, "Match?action=rechecherDefPrive");
            // The list is reset before waiting, so a reply that fails to parse leaves it empty and
            // the placeholder row is shown.
            DataStore.challenges = new List<DefiInfo>();
            yield return webUtil.coroutine;
            try
            {
                print(webUtil.result.ToString());
                DataStore.challenges = webUtil.result.ToString().ToArray<DefiInfo>().ToList();
            }
            catch (System.Exception e)
            {
                Logger.LogException(e);
            }




            if (DataStore.challenges.Count == 0)
            {
                UIEmptyElement g = Instantiate(uiEmpty, serversContainer);
                g.transform.localScale = Vector3.one;
                g.SetText("Aucun défi trouvé");
            }
            foreach (DefiInfo element in DataStore.challenges)
            {
                //Instantiate a element prefap
                UIRoomDefi g = Instantiate(roomDefi, serversContainer) as UIRoomDefi;
                g.transform.localScale = Vector3.one;
                g.Init(element);
            }
            setInProgress(false);
        }

        /// <summary>
        /// Only an exact "OK" reply opens the lobby and then sends lobby.join to the host over the
        /// websocket. Any other reply shows a box whose confirmation returns to the rooms tab.
        /// </summary>
        IEnumerator _joinRoom(string idRoom, string idHost)
        {
            WebUtil web = new WebUtil(this, "Match?action=rejoindre&defi=" + idRoom + "&idJ=" + DataStore.mySelf.id);
            yield return web.coroutine;
            if (web.result.ToString() == "OK")
            {
                toLobby();
                // DataStore.Lobby must already hold the room being joined, because this coroutine
                // does not set it.
                WSObject data = new WSObject
                {
                    idjoueurreceiver = idHost,
                    type = "lobby.join",
                    message = DataStore.Lobby.id
                };
                WSManager.Instance.sendData(data);
            }
            else
            {
                Bramevex.UI.UIMessageBox.OnMessageBox("Information", "Vous ne pouvez rejoindre cette partie. Veuillez voir les raisons ultérieurement.", UIMessageBox.MessageType.YES, Back);
            }
        }
        IEnumerator _launchGame()
        {
            WebUtil web = new WebUtil(this, "Match?action=lancerJeu");
            yield return web.coroutine;
            if (web.result.ToString() == "OK")
            {
            }
        }

        /// <summary>
        /// Sets the game type from the game id before the HTTP join starts. The returned Coroutine
        /// lets a caller wait for it.
        /// </summary>
        internal Coroutine joinRoom(string idRoom, string idHost, string game)
        {
            BindingManager.Instance.gameType = GameManager.getGameTypeByID(game);
            return StartCoroutine(_joinRoom(idRoom, idHost));
        }

        /// <summary>
        /// Does the same as Back, but first clears the joined and guest flags.
        /// </summary>
        internal void BackCancelMatch()
        {
            DataStore.LobbyJoined = false;
            DataStore.isGuestJoin = false;
            stat = MenuStat.GAME_ROOMS;
            UpdateUIComponents();
            ongletServer.Execute(0);
        }

        public void Back()
        {
            stat = MenuStat.GAME_ROOMS;
            UpdateUIComponents();
            // Running tab 0 of the server tabs reloads the room list.
            ongletServer.Execute(0);
        }

        public void BackSpecific()
        {
            stat = MenuStat.GAME_ROOMS;
            UpdateUIComponents();

            //Refresh
            ongletServer.Execute(0);
        }


        /// <summary>
        /// Only JEU_DE_POINT dispatches lobby.create, and any other type, FARITANY included, does
        /// nothing.
        /// </summary>
        public void createGame(GameType type)
        {
            switch (type)
            {
                case GameType.JEU_DE_POINT:
                    Net.Dispatcher.Dispatcher.Instance.DispatchData("lobby.create", type);
                    break;
                default:
                    break;
            }


        }

        public void annulerMatch()
        {
            Net.Dispatcher.Dispatcher.Instance.DispatchData("lobby.cancelmatch");            
        }

        public void refreshServerListDefi()
        {
            StartCoroutine(_getDefiServers());
        }

        [System.Obsolete("Use MainMenuDispatcher instead of this methode")]
        public void refreshServerListEncours()
        {
            StartCoroutine(_getEncours());
        }
        public void refreshServerListPari()
        {
            StartCoroutine(_getParis());
        }

        /// <summary>
        /// The host sends lobby.ready to the second player with the message "lobbyId;confId". A
        /// guest sends lobby.join to the first player with the lobby id, the same message _joinRoom
        /// sends. Both need DataStore.Lobby to be set.
        /// </summary>
        public void ready()
        {
            if (DataStore.isHost)
            {
                print("Sending 'lobby.ready'");
                // we recieve devise for this
                WSObject data = new WSObject
                {
                    type = "lobby.ready",
                    idjoueurreceiver = DataStore.Lobby.idjoueur2,
                    message = DataStore.Lobby.id + ";" + DataStore.Lobby.idconf
                };
                WSManager.Instance.sendData(data);
            }
            else
            {
                WSObject data = new WSObject
                {
                    idjoueurreceiver = DataStore.Lobby.idjoueur1,
                    type = "lobby.join",
                    message = DataStore.Lobby.id
                };
                WSManager.Instance.sendData(data);
            }
        }

        /// <summary>
        /// The header texts change only once a player with a non-empty id is known. Only
        /// USER_PROFIL does more, refreshing the profile window on every frame while it is shown.
        /// </summary>
        void UpdateUIElements()
        {
            if (DataStore.mySelf != null && !string.IsNullOrEmpty(DataStore.mySelf.id))
            {
                profilHeader.text = DataStore.mySelf.pseudo;
                foreach (var item in coinHeaders)
                {
                    // F2 uses the current culture, so 12.5 shows as 12.50 or 12,50.
                    item.text = DataStore.COIN.ToString("F2");// Set devise
                }
            }

            switch (stat)
            {
                case MenuStat.GAME_ROOMS:

                    break;
                case MenuStat.LOBBY:
                    break;
                case MenuStat.SETTING:
                    break;
                case MenuStat.FRIENDS:
                    break;
                case MenuStat.PARI:
                    break;

                case MenuStat.USER_PROFIL:
                    windowProfil.RefreshProfil(DataStore.mySelf);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each main panel is active exactly when stat matches it, so at most one of them shows.
        /// The overlays are always closed on a screen change, and START hides the header, footer
        /// and back button.
        /// </summary>
        void UpdateUIComponents()
        {
            footerLeft.SetActive(stat != MenuStat.START);

            // toggle some elements
            panelAccount.SetActive(stat == MenuStat.START);
            panelProfil.SetActive(stat == MenuStat.USER_PROFIL);
            panelSettings.SetActive(stat == MenuStat.SETTING);
            panelServers.SetActive(stat == MenuStat.GAME_ROOMS);
            panelLobby.SetActive(stat == MenuStat.LOBBY);
            panelHelp.SetActive(stat == MenuStat.HELP);

            // toggle other 
            panelFriends.SetActive(false);
            panelParis.SetActive(false);
            panelJeton.SetActive(false);
            panelNotification.SetActive(false);
            panelGames.SetActive(false);
            panelCreateJDP.SetActive(false);
            panelConfiguration.SetActive(false);

            header.SetActive(stat != MenuStat.START);
            btnBack.SetActive(stat != MenuStat.START);

            if (stat == MenuStat.LOBBY)
            {
                Instance.groupedButtons.activate();
            }
        }

        /// <summary>
        /// After a game, the account screen is skipped: the rooms screen opens and lastState goes
        /// back to MENU, so a later toStart shows the account screen again. Otherwise the grouped
        /// buttons are disabled.
        /// </summary>
        public void toStart()
        {
            if (DataStore.lastState == DataStore.GameState.GAME)
            {
                toMainMenu();
                DataStore.lastState = DataStore.GameState.MENU;
            }
            else
            {
                stat = MenuStat.START;
                UpdateUIComponents();
                groupedButtons.disableAll();
            }

        }

        public void toMainMenu()
        {
            stat = MenuStat.GAME_ROOMS;
            ongletServer.Execute(0); // Refresh public challenge
            UpdateUIComponents();
        }

        /// <summary>
        /// The grouped buttons are activated before the panels change.
        /// </summary>
        public void toSettings()
        {
            stat = MenuStat.SETTING;
            groupedButtons.activate();
            UpdateUIComponents();
        }

        /// <summary>
        /// The grouped buttons are activated with "disconnect" before the panels change.
        /// </summary>
        public void toProfil()
        {
            stat = MenuStat.USER_PROFIL;
            groupedButtons.activate("disconnect");
            UpdateUIComponents();
        }

        public void toHelp()
        {
            stat = MenuStat.HELP;
            UpdateUIComponents();
        }

        /// <summary>
        /// Toggles the overlay without changing stat, and the next screen change closes it again.
        /// </summary>
        public void toFriends()
        {
            panelFriends.SetActive(!panelFriends.activeInHierarchy);
        }

        public void toParis()
        {
            panelParis.SetActive(!panelParis.activeInHierarchy);
        }

        /// <summary>
        /// Confirming the box opens the site named in its text in the browser.
        /// </summary>
        public void toJeton()
        {
            Bramevex.UI.UIMessageBox.OnMessageBox("Achat de jeton", "Pour <color=#85AF33FF>acheter</color> ou <color=#85AF33FF>vendre</color> les <color=#85AF33FF>jetons</color>, veuillez-vous connecter sur le site <color=#85AF33FF>www.tokenshop.example</color> pour le moment. Cliquez sur <color=#85AF33FF>OK</color> pour visiter le site. Cette fonctionnalité sera disponible sur l’application mobile très prochainement.", UIMessageBox.MessageType.YES_NO, ()=>
            {
                Application.OpenURL("https://www.tokenshop.example/");
            });
        }
        /// <summary>
        /// The lobby state comes from two flags: a host with a joined guest gets
        /// HOST_CAN_START_GAME, a host alone gets HOST_WAITING_SOMEONE, a guest who joined gets
        /// GUEST_WAITING_START_GAME, and any other guest gets GUEST_VISITING.
        /// </summary>
        public void toLobby()
        {


            // Hides the progress panel in case a list load was still showing it.
            setInProgress(false); 
            stat = MenuStat.LOBBY;
            UpdateUIComponents();

            // Refresh based on state
            LobbyState state = LobbyState.HOST_WAITING_SOMEONE;
            if (DataStore.isHost)
            {
                state = DataStore.isGuestJoin == true ? LobbyState.HOST_CAN_START_GAME : LobbyState.HOST_WAITING_SOMEONE;
            }else
            {
                state = DataStore.isGuestJoin == true ? LobbyState.GUEST_WAITING_START_GAME : LobbyState.GUEST_VISITING;
            }

            windowLobby.RefreshPanel(state);
        }

        public void ToPariSportif()
        {
            LoadingAsync.LoadScene("Sport");
        }
        public void showNotifications()
        {
            panelNotification.SetActive(!panelNotification.activeInHierarchy);
        }

        public void showGameList()
        {
            // A challenged friend is chosen again each time the list opens (UIEFriend sets it after).
            DataStore.defie = null;
            // A player already in a lobby is told its SharpID instead of the game list opening.
            if (!DataStore.LobbyJoined)
            {
                panelGames.SetActive(true);
            }
            else
            {
                Bramevex.UI.UIMessageBox.OnMessageBox("Information", "Vous êtes déjà dans le match " + DataStore.Lobby.SharpID + ".", UIMessageBox.MessageType.YES);
            }
        }

        public void showCreationPanel()
        {
            // The panel opens in create mode, with the modify button hidden and the create button
            // shown.
            panelCreateJDP.SetActive(true);
            modif.gameObject.SetActive(false);
            btn_create_game.gameObject.SetActive(true);

            // One reusable row per property of the selected game's setup that has a Property
            // attribute; the rows left over are hidden.
            Interface.IGameConf conf = CreateGameManager.GAME_TYPE == GameType.JEU_DE_POINT ? new GameJDP() : (Interface.IGameConf)new GameFaritany();
            // The setup is the JEU_DE_POINT or the FARITANY one, following the toggles of the last
            // started CreateGameManager.
            XDictionary<string, object> namedParams = conf.GetNamedParams();
            // Inactive rows are included, so hidden rows from an earlier opening are reused.
            UIProperty[] rows = panelCreateJDP.GetComponentsInChildren<UIProperty>(true);
            int n = 0;
            foreach (string key in namedParams._Keys)
            {
                // GetProperty(key) must find a public property with that name on the setup type,
                // or the attribute lookup throws. A property without the attribute gets no row.
                var attribute = (Util.PropertyAttribute)System.Attribute.GetCustomAttribute(conf.GetType().GetProperty(key), typeof(Util.PropertyAttribute));
                // rows needs at least as many entries as there are attributed properties, because
                // n is used as an index without a bound check.
                if (attribute != null)
                    rows[n++].Initialize(key, attribute, namedParams[key]);
            }
            // With 5 rows and 3 attributed properties, rows 0 to 2 are initialised and rows 3 and
            // 4 are unselected.
            while (n < rows.Length)
                rows[n++].UnSelect();
        }


        /// <summary>
        /// Without an argument, the panel is shown.
        /// </summary>
        public void showServerActions(bool active = true)
        {
            panelServerAction.SetActive(active);
        }

        public void joinRoomAsSpectator()
        {
            // Sends spectator.watch with a JSON list of key/value messages holding the selected
            // match id and the local player id. Room.selectedMatch and DataStore.mySelf must be
            // set.
            WSObject data = new WSObject();
            List<WSMessage> message = new List<WSMessage>();
            message.Add(new WSMessage("id", Room.selectedMatch.id));
            message.Add(new WSMessage("sender", DataStore.mySelf.id));
            data.type = "spectator.watch";
            data.message = JsonHelper.ToJson<WSMessage>(message);
            print(">>>>> " + data.message);
            WSManager.Instance.sendData(data);
        }

        private void OnApplicationPause(bool pause)
        {

        }

        private void OnApplicationFocus(bool focus)
        {

        }

        public void ExitApp()
        {
            Application.Quit();
        }

        /// <summary>
        /// Goes through Instance, so it needs a menu whose Start has run.
        /// </summary>
        internal static void setInProgress(bool active)
        {
            Instance.panelInProgress.SetActive(active);
        }
    }
}
