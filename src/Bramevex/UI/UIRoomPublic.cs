/*
 * A list entry for an open public challenge; viewing it joins that challenge as the guest unless
 * the player is already in a lobby. LoadDefiInfo must run first, since OnView puts this.defi into
 * DataStore.
 */
using Bramevex.Core;
using Bramevex.Management.Game;

namespace Bramevex.UI
{
    public class UIRoomPublic : Room
    {
        public UIRoomPublic() { }

        public override void OnView()
        {
            // Only one lobby is allowed at a time: the player is told which one they are in, and
            // nothing changes.
            if (DataStore.LobbyJoined)
            {
                UIMessageBox.OnMessageBox("Information", "Vous êtes déjà dans le match " + DataStore.Lobby.SharpID + ".", UIMessageBox.MessageType.YES, null);
                return;
            }
            DataStore.Lobby = this.defi;
            DataStore.Lobby.pseudo2 = DataStore.mySelf.pseudo;
            BoardManager.boardSize = CreateGameManager.getGridSize(DataStore.Lobby.surface);
            BindingManager.Instance.gameType = GameManager.getGameTypeByID(this.defi.idjeu);
            DataStore.isHost = false;
            MainMenuManager.Instance.toLobby();
        }

        public void LoadDefiInfo(DefiInfo defi)
        {
            this.defi = defi;
            LoadInterface(defi.pseudo1, defi.misemax.ToString(), this.getGameNameById(defi.idjeu), defi.id);
        }
    }
}
