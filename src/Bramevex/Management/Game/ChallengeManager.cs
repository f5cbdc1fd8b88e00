/*
 * Shows a private challenge's details in a panel and accepts it on request. showChallengeInfo must
 * come first: it stores the challenge that Accept later uses and opens the panel. Accept is wired
 * to the button in Start. It closes the panel and refuses with a message while a lobby is joined.
 * Otherwise it makes the challenge the lobby with this player as second player, sets the board
 * size from its surface, marks the player as not host and asks the main menu to join the room.
 */
using Bramevex.Core;
using Bramevex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.Management.Game
{
    /// <summary>
    /// The details of a private challenge, with the button that accepts it.
    /// </summary>
    public class ChallengeManager : MonoBehaviour
    {
        public GameObject panel;
        public Text labelPseudo,
                    labelMise,
                    labelGrid,
                    labelTime,
                    labelPoint;
        public Button buttonAccept;

        private DefiInfo defi;

        void Start()
        {
            buttonAccept.onClick.AddListener(Accept);
        }

        public void showChallengeInfo(DefiInfo defi)
        {
            this.defi = defi;
            labelPseudo.text = defi.pseudo1;
            // Two decimals in the current culture's format, so stakes 5 and 20 read as 5.00 /
            // 20.00.
            labelMise.text = defi.misemin.ToString("F2") + " / " + defi.misemax.ToString("F2");
            labelGrid.text = defi.surface;
            labelTime.text = defi.inactivite + "s";
            labelPoint.text = defi.pointgagnant1 + " / " + defi.pointgagnant2;
            panel.SetActive(true);
        }

        private void Accept()
        {
            panel.SetActive(false);
            // As UIRoomPublic.OnView: no joining while in a lobby; the player joins as the guest.
            if (DataStore.LobbyJoined)
            {
                UIMessageBox.OnMessageBox("Information", "Vous êtes déjà dans le match " + DataStore.Lobby.SharpID + ".", UIMessageBox.MessageType.YES, null);
                return;
            }
            DataStore.Lobby = defi;
            DataStore.Lobby.pseudo2 = DataStore.mySelf.pseudo;
            BoardManager.boardSize = defi.GetSurfaceNumber();
            DataStore.isHost = false;
            MainMenuManager.Instance.joinRoom(defi.id, defi.idjoueur1, defi.idjeu);
        }
    }
}
