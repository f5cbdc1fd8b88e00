/*
 * Handles a click on one board square and, when allowed, sends a "game.dot" WebSocket message with
 * the square's position. OnPointerDown, called through the EventSystem, clears BlockedByUI.
 * OnMouseUpAsButton only acts while the flag is clear, sets it again and calls mouse_up, so each
 * press handled through the EventSystem sends at most one dot. canPlaceDot combines the turn, the
 * camera's drag state and the player mode. It reads the BoardCamera found in Start and
 * DataStore.mySelf. Sending also reads DataStore.match and DataStore.Lobby, the three values
 * DataStore.isNotEmpty checks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Bramevex.Management.Game;
using Bramevex.Management.Net;
using Bramevex.Util;
using Bramevex.UI;
using Bramevex.Core;

namespace Bramevex
{
    public class Square : MonoBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// Set in Start by FindObjectOfType. It is null if the scene has no BoardCamera, or before
        /// Start has run.
        /// </summary>
        BoardCamera bc;
        public Vector2 pos;
        /// <summary>
        /// Starts true, so a mouse-up with no earlier OnPointerDown on this square is ignored.
        /// </summary>
        bool BlockedByUI = true;

        // Use this for initialization
        void Start()
        {
            bc = FindObjectOfType<BoardCamera>();
        }

        public void OnMouseUpAsButton()
        {
            // Setting the flag back to true before calling mouse_up means a second mouse-up needs
            // a new OnPointerDown first.
            if (!BlockedByUI)
            {
                BlockedByUI = true;
                mouse_up();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            print("nahita");
            BlockedByUI = false;
        }


        void mouse_up()
        {
            // When refused, a SPECTATOR gets nothing, a PLAYER gets a message box saying to wait
            // for their turn, and a BACKER only logs an error.
            if (!canPlaceDot())
                switch (DataStore.mySelf.mode)
                {
                    case Joueur.Mode.SPECTATOR:
                        break;
                    case Joueur.Mode.PLAYER:
                        UIMessageBox.OnMessageBox("ATTENTION", "Vous devez attendre que ce soit votre tours pour placer un point", UIMessageBox.MessageType.YES, null);                   
                        break;
                    case Joueur.Mode.BACKER:
                        Logger.LogError("what happened?");
                        break;
                }
                
            else
            {
                // The message body is a JSON list of name/value pairs. X and Y come from the float
                // components of pos, and ID_DEFI and ID_MATCH come from the lobby and match ids.
                WSObject dot = new WSObject();
                System.Collections.Generic.List<WSMessage> data = new System.Collections.Generic.List<WSMessage>();
                dot.type = "game.dot";
                // Reads DataStore.match and DataStore.Lobby, so both must be set, or this throws
                // NullReferenceException.
                dot.idjoueurreceiver = DataStore.match.idjoueur2;
                data.Add(new WSMessage("X", pos.x));
                data.Add(new WSMessage("Y", pos.y));
                data.Add(new WSMessage("ID_DEFI", DataStore.Lobby.id));
                data.Add(new WSMessage("ID_MATCH", DataStore.match.id));
                dot.message = Bramevex.Util.JsonHelper.ToJson<WSMessage>(data, false);
                WSManager.Instance.sendData(dot);
                print("send game.dot");
            }
        }

        /// <summary>
        /// my turn, the square is empty and the game isnt ended and the game is not on pause
        /// </summary>
        /// <returns></returns>
        public bool canPlaceDot()
        {
            // All three values are read before the test, so all three reads and the log happen on
            // every call, even when an earlier value is already false.
            bool isMyTurn = BindingManager.Instance.game.IsMyTurn; //order of this events are important dont change it
            bool notDragging = bc.CanPlaceDot; // mouse service checker
            bool isPlayer = DataStore.mySelf.mode == Joueur.Mode.PLAYER; // check if player or not
            Logger.Log(isMyTurn + " , " + notDragging + " , " + DataStore.mySelf.mode);
            // Returns true only when all three are true. Example: it is my turn and no drag is in
            // progress, but mode is SPECTATOR, so the result is false.
            if (isMyTurn && notDragging && isPlayer)
                return true;
            else
                return false;
        }
    }
}
