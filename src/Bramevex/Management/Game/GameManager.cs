/*
 * Base controller for a match scene. It registers game and spectator handlers on the WebSocket
 * manager, announces that the scene is loaded, tracks whose turn it is and watches for a silent
 * connection. Subclasses override OnServerResponse and OnServerResponseSpectator to react to
 * messages, while the base versions do little more than clear DataStore.isGuestJoin. A timeOut
 * counter grows while playing and is reset when a timer message is handled, and when it reaches
 * Conf.socketTimeOut the lost-connection panel is shown. At the end of a match,
 * SwitchTimerToEndGame stops the lag watch and counts endGameTime down before returning to the
 * main menu.
 */
using Bramevex.Core;
using Bramevex.Enums;
using Bramevex.Management.Net;
using Bramevex.Management.Net.Dispatcher;
using Bramevex.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Bramevex.Management.Net.WSManager;

namespace Bramevex.Management.Game
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Whether it is the local player's turn
        /// </summary>
        public bool IsMyTurn { get { return turn_of.Equals(DataStore.mySelf.id); } }
        /// <summary>
        /// Blue character color
        /// </summary>
        public Color colorA = new Color(0, 0.52f, 0.69f);
        /// <summary>
        /// Red character color
        /// </summary>
        public Color colorB = new Color(0.83f, 0, 0);

        /// <summary>
        /// The maxium winner point to win
        /// </summary>
        internal int winnerPoint = 1;

        /// <summary>
        /// Seconds since the last timer message, checked against Conf.socketTimeOut by IsLaging.
        /// </summary>
        internal float timeOut;
        /// <summary>
        /// End the game when the variable is 0
        /// </summary>
        public float endGameTime = 10f;
        internal float counterEndGame = 0;
        /// <summary>
        /// Stays false until a timer message arrives, and until then Update pins timeOut to zero
        /// every frame.
        /// </summary>
        internal bool isPlaying = false;
        /// <summary>
        /// Determine the order character, 0 to first character.
        /// </summary>
        public float z_index = -0.1f;
        /// <summary>
        /// Determine the turn
        /// </summary>
        public string turn_of = string.Empty;
        /// <summary>
        /// Score of each player
        /// </summary>
        public List<int> scores = new List<int>() { 0, 0 };
        /// <summary>
        /// Once true, Update stops growing timeOut, so the lost-connection panel stays hidden after
        /// the match ends.
        /// </summary>
        internal bool isEnding = false;

        public UIGameManager ui;

        public virtual void Start()
        {
            // Creates a GameObject carrying a GameDispatcher and renames it DISPATCHER; setting
            // the component's name sets its GameObject's name.
            GameObject wsGame = new GameObject();
            wsGame.AddComponent<GameDispatcher>().name = "DISPATCHER";
            ui = FindObjectOfType<UIGameManager>();

            // The handlers are virtual methods, so a subclass's overrides receive these messages.
            // OnDestroy removes the same pairs.
            WSManager.Instance.AddListener(ServerResponseType.SERVER_RESPONSE_GAME, OnServerResponse);
            WSManager.Instance.AddListener(ServerResponseType.SERVER_RESPONSE_SPECTATOR, OnServerResponseSpectator);

            WSManager.Instance.HandleData("game.", OnServerResponse);
            // Without mySelf there is no player or spectator to load for, so the UI gets empty
            // names and an empty waiting label.
            if (DataStore.mySelf != null)
            {
                ui.InitializeUI(DataStore.Lobby.pseudo1, DataStore.Lobby.pseudo2, winnerPoint);
                if (DataStore.mySelf.mode == Joueur.Mode.PLAYER)
                {
                    OnGameLoaded();
                }
                else if (DataStore.mySelf.mode == Joueur.Mode.SPECTATOR)
                {
                    OnGameLoadedSpectator();
                }
            }
            else
            {
                ui.InitializeUI(string.Empty, string.Empty, winnerPoint);
                ui.waitFor(string.Empty);
            }
            // Started in every game scene; its loop ends once SwitchTimerToEndGame sets end.
            StartCoroutine(SocketTimeOut());
        }


        public virtual void Update()
        {
            // timeOut only accumulates during an active match that is not ending. Outside play it
            // is reset to zero every frame, so the lost-connection panel can only appear
            // mid-match.
            if (isPlaying)
            {
                if (isEnding == false)
                {
                    timeOut += Time.deltaTime;
                }
            }
            else
            {
                timeOut = 0;
            }
            ui.panelLostConnection.SetActive(IsLaging);
        }
        internal bool IsLaging
        {
            get { return timeOut >= Conf.socketTimeOut; }
        }

        #region WEBSOCKET
        public virtual void OnServerResponse(WSObject data, string key)
        {
            DataStore.isGuestJoin = false;
        }

        public virtual void OnServerResponseSpectator(WSObject data, string key)
        {
        }
        /// <summary>
        /// Asks the server, with a spectator.ASK_BOARD_DATA message carrying DataStore.Lobby.idjeu,
        /// for the board of the watched match.
        /// </summary>
        public virtual void OnGameLoadedSpectator()
        {
            List<WSMessage> messages = new List<WSMessage>()
            {
                new WSMessage
                (
                    "ID_MATCH",
                    DataStore.Lobby.idjeu
                )
            };
            WSObject wsObject = new WSObject()
            {
                type = "spectator.ASK_BOARD_DATA",
                message = JsonHelper.ToJson(messages)
            };
            WSManager.Instance.sendData(wsObject);
        }

        /// <summary>
        /// Tells the server that this spectator, identified by sender, is leaving the match
        /// Room.selectedMatch.idconffinal.
        /// </summary>
        public virtual void getOutSpectator()
        {
            print("GETTING OUT...");
            List<WSMessage> messages = new List<WSMessage>()
            {
                new WSMessage
                (
                    "id",
                    Room.selectedMatch.idconffinal
                ),

                new WSMessage
                (
                    "sender",
                    DataStore.mySelf.id
                )
            };
            WSObject wsObject = new WSObject()
            {
                type = "spectator.getOut",
                message = JsonHelper.ToJson(messages)
            };
            WSManager.Instance.sendData(wsObject);
        }
        public virtual void OnGameLoaded()
        {
            // The host moves first locally. A guest starts with an empty turn until a server
            // message sets it.
            turn_of = DataStore.isHost ? DataStore.mySelf.id : string.Empty;
            WSObject wsObject = new WSObject()
            {
                message = DataStore.Lobby.id,
                type = "game.loaded",
            };
            // Unity's bool conversion on the instance skips the send when the WSManager is missing
            // or destroyed.
            if (WSManager.Instance)
            {
                WSManager.Instance.sendData(wsObject);
            }
        }
        #endregion
        public void BackToMainMenu()
        {
            // Records that the menu is being entered from a game, then loads it.
            DataStore.lastState = DataStore.GameState.GAME;
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        }
        public void LoadScene(string scene)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        }
        IEnumerator SocketTimeOut()
        {
            // Waits one frame-length at a time and adds deltaTime to timeOut, on top of Update's
            // own increment. Once the timeout is reached, each pass waits an extra 2 seconds.
            while (true)
            {
                timeOut += Time.deltaTime;
                yield return new WaitForSeconds(Time.deltaTime);
                if (timeOut >= Conf.socketTimeOut)
                {
                    yield return new WaitForSeconds(2);
                }
                if (end)
                {
                    break;
                }
            }
        }
        IEnumerator EndGameTimer()
        {
            // Counts endGameTime down by one per second, so the default 10 gives about ten seconds
            // of statistics before BackToMainMenu. The field itself is consumed, ending at 0 or
            // below.
            while (endGameTime > 0)
            {
                endGameTime--;
                yield return new WaitForSeconds(1);
            }
            BackToMainMenu();
        }
        bool end = false;
        public void SwitchTimerToEndGame()
        {
            // Switches the UI to the statistics state, ends the lag loop through end, and zeroes
            // timeOut so the lost-connection panel hides.
            ui.state = UIGameManager.GameState.STATISTIC;
            end = true;
            timeOut = 0;
            StopCoroutine(SocketTimeOut());
            StartCoroutine(EndGameTimer());
        }

        public static GameType getGameTypeByID(string game)
        {
            // An unknown id is logged and falls back to JEU_DE_POINT.
            switch (game)
            {
                case Conf.GameName.GAME_JDP:
                    return GameType.JEU_DE_POINT;

                case Conf.GameName.GAME_FTN:
                    return GameType.FARITANY;

                default:
                    Logger.LogError("NO GAME TYPE FOUNDED");
                    return GameType.JEU_DE_POINT;
            }
        }
        void OnDestroy()
        {
            WSManager.Instance.RemoveListener(ServerResponseType.SERVER_RESPONSE_GAME, OnServerResponse);
            WSManager.Instance.RemoveListener(ServerResponseType.SERVER_RESPONSE_SPECTATOR, OnServerResponseSpectator);
        }

        internal int WinnerIndex
        {
            get
            {
                // Returns the first player index whose score has reached winnerPoint, or -1.
                // Example: winnerPoint 1 with scores {0, 1} gives 1, and {0, 0} gives -1.
                for (int i = 0; i < scores.Count; i++)
                {
                    if (scores[i] >= winnerPoint)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }
    }
}
