// Public rooms with live CREATED/DELETED, the creation form, the lobby (join, ready,
// start, cancel, quit) and private challenges; then the menu's room and lobby frame handlers.
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Bramevex.Core;
using Bramevex.Management.Game;
using Bramevex.Management.Net;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Bramevex.Tests
{
    /// <summary>
    /// Plays the menu's room flows end to end through a Client, which is the menu under test, and a
    /// Peer, which is a second player driven by commands. Tests that need an empty room list or a
    /// second player start a Server of their own. Row, Click and Box are the shared steps for
    /// finding a room row, tapping it and waiting for the message box. Receive skips the network:
    /// it pushes a frame into WSManager's private queue, so the menu's frame handlers can be tested
    /// with exact ids. DataStore, which holds Lobby, match, isHost and mySelf, is static and read
    /// directly to check what each handler changed.
    /// </summary>
    [Collection("server")]
    public class RoomTests
    {
        readonly ServerFixture Server;

        public RoomTests(ServerFixture server)
        {
            Server = server;
        }

        /// <summary>
        /// The command steps that create a room of the Jdp game from the menu with the form's
        /// default values. These are the values the private challenge later shows: 10.00 stakes,
        /// 5x5, 15s and 5 points.
        /// </summary>
        internal static readonly string[] CreateRoom = { "click btnCreate", "click btnJdp", "wait 0.3", "click btnCreateGame" };
        /// <summary>
        /// Path of the first cloned public room row, used by a Peer that cannot call Row.
        /// </summary>
        internal const string FirstRow = "rooms/roomPublic(Clone)";

        /// <summary>The active room row of the menu's list whose player text starts with pseudo.</summary>
        internal static Room Row(string pseudo) => MainMenuManager.Instance.serversContainer.GetComponentsInChildren<Room>().FirstOrDefault(r => r.player.text.StartsWith(pseudo));

        internal static void Click(Client c, GameObject go)
        {
            // Waits both before and after the tap, so the row is ready and the panel it opens has
            // been drawn before the next check.
            c.Frames(0.05); // a row drawn this frame answers taps once it has started
            Player.Program.Click(go);
            c.Frames(0.1);
        }

        /// <summary>
        /// Waits for the message box text to equal text exactly and returns false if it never does.
        /// </summary>
        static bool Box(Client c, string text) => c.Until(() => c.Text("msgText") == text);

        /// <summary>A frame as if the server had sent it, through WSManager's listening loop.</summary>
        static void Receive(Client c, string type, string message, string receiver = "", string name = "")
        {
            // Reads WSManager's private received field by reflection, so renaming or retyping that
            // field breaks every test that uses Receive.
            var queue = (ConcurrentQueue<string>)typeof(WSManager).GetField("received", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WSManager.Instance);
            queue.Enqueue(JsonUtility.ToJson(new WSObject { type = type, message = message, idjoueurreceiver = receiver, sendername = name }));
            // The frames let ListenWebSocket dequeue the JSON and run the handlers before the
            // caller asserts.
            c.Frames(0.1);
        }

        [Fact]
        public void PublicRooms_AnotherPlayersRoomComesAndGoesWithoutRefresh()
        {
            // A server of this test's own, so the first check can require an empty list before the
            // peer creates a room.
            using var s = new Server();
            using var c = new Client(s.Url);
            using var p = new Peer(s.Url);
            string me = Names.Unique("pr"), host = Names.Unique("ph");
            c.Register(me);
            p.Register(host);
            Assert.Equal("Aucune salle disponible", c.Text("noRoom"));

            p.Send(CreateRoom);
            Assert.True(c.Until(() => Row(host) != null), "no live CREATED row");
            Room row = Row(host);
            // The row's time text holds the room id, not a duration; the 10 stake comes from the
            // CreateRoom defaults.
            Assert.Equal(new[] { host, "10", "Jeu de point", "DEF000001" }, new[] { row.player.text, row.mise.text, row.gameType.text, row.time.text });
            Assert.Null(c.Find("noRoom"));
            c.Do("click btnRefresh");
            c.Frames(0.5);
            // A manual refresh after a live CREATED must not add a second row for the same room.
            Assert.Single(MainMenuManager.Instance.serversContainer.GetComponentsInChildren<Room>());

            p.Send("click btnLeave");
            Assert.True(c.Until(() => Row(host) == null && c.Text("noRoom") == "Aucune salle disponible"), "no live DELETED");
        }

        [Fact]
        public void CreateRoom_RefusedAboveTheBalance_ThenTheHostLobby_ThenAlreadyInTheMatch()
        {
            using var c = new Client(Server);
            string me = Names.Unique("cr");
            c.Register(me);
            // A stake of 200 is above the new player's balance. The refusal must open a message
            // box and no lobby.
            c.Do(new[] { "click btnCreate", "click btnJdp", "type mise/input/in1 200", "click btnCreateGame" });
            Assert.True(c.Until(() => c.Text("msgText") != null));
            Assert.Equal("Création impossible", c.Text("msgTitle"));
            Assert.StartsWith("Solde insuffisant", c.Text("msgText"));
            Assert.Null(c.Find("panelLobby"));

            // msgYes closes the refusal. The form then gets stakes 30 and 40, the second surface
            // radio, which gives 20x20, and one plus on time, which takes the default 15 to 30s.
            c.Do(new[] { "click msgYes", "type mise/input/in1 30", "type mise/input/in2 40", "click surface/radio/r1", "click temps/minmax/mm0/plus", "click btnCreateGame" });
            Assert.True(c.Until(() => c.Find("panelLobby") != null), "no lobby");
            // 30 plus 40 is 70, and the pool shows 63.00, which is the stakes less the commission,
            // as Win computes it in RulesTests.
            Assert.Equal("63.00 jeton(s)", c.Text("pricePool"));
            string[] Prop(int i) => c.Find("prop" + i).GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToArray();
            Assert.Equal(new[] { "Joueurs", me, "..." }, Prop(0));
            Assert.Equal(new[] { "Mises en jetons", "30.00", "40.00" }, Prop(1));
            Assert.Equal(new[] { "Temps", "30s" }, Prop(2));
            Assert.Equal(new[] { "Taille de la grille", "20x20" }, Prop(4));
            // The host's lobby has a leave button and no ready button, and its guest slot shows
            // "...".
            Assert.Null(c.Find("btnReady"));
            Assert.NotNull(c.Find("btnLeave"));

            // Going back keeps the player in the match. Opening creation again is refused with the
            // lobby's SharpID, and the games panel does not open.
            c.Do(new[] { "click btnBack", "click btnCreate" });
            Assert.Equal("Vous êtes déjà dans le match " + DataStore.Lobby.SharpID + ".", c.Text("msgText"));
            Assert.Null(c.Find("panelGames"));
        }

        [Fact]
        public void Lobby_GuestAcceptsLeavesAndComesBack_HostStarts_BothLoadTheGame()
        {
            using var s = new Server();
            using var c = new Client(s.Url);
            using var p = new Peer(s.Url);
            string me = Names.Unique("lg"), host = Names.Unique("lh");
            c.Register(me);
            p.Register(host);
            p.Send(CreateRoom);
            Assert.True(c.Until(() => Row(host) != null));

            // The guest accepts twice. The first round ends with the guest leaving and the room
            // being listed again; the second stays in the lobby for the start.
            for (int round = 0; round < 2; round++)
            {
                Click(c, Row(host).gameObject);
                // As guest the lobby offers only the accept button, with no leave button until the
                // guest has accepted.
                Assert.Equal("Accepter le défi", c.Text("btnReady"));
                Assert.Null(c.Find("btnLeave"));
                c.Do("click btnReady");
                // The host sees the guest in its second slot, and its ready button becomes the
                // start button.
                Assert.True(p.ShowUntil("Button btnReady \"Commencer\""), "the host did not see the guest");
                Assert.Contains("v2/value \"" + me + "\"", p.Show());
                Assert.True(c.Until(() => c.Find("btnReady") == null && c.Find("btnLeave") != null));
                if (round == 1)
                    break;
                // When a guest leaves, the room is not destroyed: after the box is closed it is
                // listed again under the same host.
                c.Do("click btnLeave");
                Assert.True(Box(c, "Le match a été annulé."));
                c.Do("click msgYes");
                Assert.True(c.Until(() => c.Find("panelServers") != null && Row(host) != null), "the room is not listed again");
            }

            p.Send("click btnReady");
            // Only the host's click starts the match. The guest's match must carry the lobby's
            // idconf as idconffinal.
            Assert.True(c.Until(() => SceneManager.GetActiveScene().name == "Game", 15), "the guest did not load the game");
            Assert.Equal(DataStore.Lobby.idconf, DataStore.match.idconffinal);
            Assert.True(p.ShowUntil("PanelGame"));
        }

        [Fact]
        public void Lobby_HostAwaySeesTheGuestArrive_HostCancelClosesTheRoomForBoth()
        {
            using var s = new Server();
            using var c = new Client(s.Url);
            using var p = new Peer(s.Url);
            string me = Names.Unique("hh"), guest = Names.Unique("hg");
            c.Register(me);
            p.Register(guest);
            c.Do(CreateRoom);
            Assert.True(c.Until(() => c.Find("panelLobby") != null));
            // The host goes back to the room list before the guest arrives, so its lobby has to
            // reopen when the guest's accept comes in.
            c.Do("click btnBack");
            p.Send("click " + FirstRow, "click btnReady");

            Assert.True(c.Until(() => c.Text("btnReady") == "Commencer"), "the host's lobby did not open on the guest");
            Assert.Equal(guest, c.Text("prop0/v2/value"));
            // The host leaving destroys the room. The host lands on the server list without a way
            // back to a lobby, and the guest gets its own cancel message.
            c.Do("click btnLeave");
            Assert.True(Box(c, "Vous venez de détruire la salle."));
            Assert.NotNull(c.Find("panelServers"));
            Assert.Null(c.Find("btnToLobby"));
            Assert.True(p.ShowUntil("\"Match annulé par l'hôte.\""));
            p.Send("click msgYes");
            Assert.True(p.ShowUntil("panelServers"));
        }

        [Fact]
        public void PrivateChallenge_ListedForTheFriend_DetailsThenAcceptJoins()
        {
            using var s = new Server();
            using var c = new Client(s.Url);
            using var p = new Peer(s.Url);
            string me = Names.Unique("dm"), host = Names.Unique("dh");
            c.Register(me);
            p.Register(host);
            // The peer sends a friend request that the client accepts below, because challenges
            // are offered only to friends.
            p.Send("click btnFriends", "click tabPlayers", "type playerSearch " + me);
            Assert.True(p.ShowUntil("btnAddFriend"));
            p.Send("click btnAddFriend", "click btnCloseFriends");
            c.Do(new[] { "click btnFriends", "click tabRequests" });
            Assert.True(c.Until(() => c.Find("btnAcceptFriend") != null));
            // As in Click, the request row needs a frame before it answers the tap.
            c.Frames(0.05);
            c.Do(new[] { "click btnAcceptFriend", "click btnCloseFriends", "click tabChallenges" });
            Assert.True(c.Until(() => c.Text("rooms/empty(Clone)") == "Aucun défi trouvé"));

            p.Send("click btnFriends", "click tabFriends");
            Assert.True(p.ShowUntil("btnDefier"));
            // The challenge is created from the friend's btnDefier with the same defaults as
            // CreateRoom, so its details below are those defaults.
            p.Send("click btnDefier", "click btnCloseFriends", "click btnJdp", "wait 0.3", "click btnCreateGame");
            Assert.True(c.Until(() => c.Text("nbDefi/count") == "1"), "no challenge badge");
            c.Do("click btnRefresh");
            Assert.True(c.Until(() => Row(host) != null));
            Click(c, Row(host).gameObject);
            // The challenge row opens a details panel that shows both stakes, the grid, the time
            // and both winning-point values.
            Assert.Equal(new[] { host, "10.00 / 10.00", "5x5", "15s", "5 / 5" }, new[] { "defiPseudo", "defiMise", "defiGrid", "defiTime", "defiPoints" }.Select(c.Text));
            c.Do("click tabPublic");
            // A private challenge must not appear in the public list.
            Assert.True(c.Until(() => c.Text("noRoom") == "Aucune salle disponible"), "the challenge is listed as public");

            // While hosting a room of one's own, accepting is refused and that lobby stays.
            c.Do(CreateRoom);
            Assert.True(c.Until(() => c.Find("panelLobby") != null));
            string own = DataStore.Lobby.SharpID;
            c.Do(new[] { "click btnBack", "click tabChallenges" });
            Assert.True(c.Until(() => Row(host) != null));
            Click(c, Row(host).gameObject);
            c.Do("click btnAcceptDefi");
            Assert.True(Box(c, "Vous êtes déjà dans le match " + own + "."), c.Show());
            // btnToLobby still leads back to the client's own room, with the client in the first
            // slot.
            c.Do(new[] { "click msgYes", "click btnToLobby" });
            Assert.Equal(me, c.Text("prop0/v1/value"));
            c.Do("click btnLeave");
            Assert.True(Box(c, "Vous venez de détruire la salle."));
            c.Do(new[] { "click msgYes", "click tabChallenges" });
            Assert.True(c.Until(() => Row(host) != null));
            Click(c, Row(host).gameObject);

            // Once the client's own room is destroyed, accepting the same challenge puts the
            // client in the host's lobby as guest.
            c.Do("click btnAcceptDefi");
            Assert.True(c.Until(() => c.Find("panelLobby") != null && c.Find("btnLeave") != null && c.Find("btnReady") == null), "not in the lobby as guest");
            Assert.True(p.ShowUntil("Button btnReady \"Commencer\""));
        }

        [Fact]
        public void Challenges_WithTheServerGone_NoneIsListedAndTheOverlayGoes()
        {
            // Without using, because the server is disposed partway through.
            var s = new Server();
            using var c = new Client(s.Url);
            c.Register(Names.Unique("dg"));
            // With the server gone, the challenges request fails. The tab must still show the
            // empty text, and the inProgress overlay must close.
            s.Dispose();
            c.Do("click tabChallenges");
            Assert.True(c.Until(() => c.Text("rooms/empty(Clone)") == "Aucun défi trouvé"), c.Show());
            Assert.Null(c.Find("inProgress"));
        }

        [Fact]
        public void RoomFrames_ListEachRoomOnce_AndShowTheEmptyTextOnlyWhenNoneIsLeft()
        {
            using var s = new Server();
            using var c = new Client(s.Url);
            c.Register(Names.Unique("rf"));
            c.Frames(0.5);
            // Minimal room JSON. Rows reads the time texts, which hold the ids, so lists can be
            // compared in arrival order.
            string Json(string id) => JsonUtility.ToJson(new DefiInfo { id = id, pseudo1 = "x", idjeu = "JEU000001" });
            string[] Rows() => MainMenuManager.Instance.serversContainer.GetComponentsInChildren<Room>().Select(r => r.time.text).ToArray();

            Receive(c, "room.CREATED", Json("DEF7"));
            // A second CREATED for a listed id adds no row.
            Receive(c, "room.CREATED", Json("DEF7"));
            Receive(c, "room.CREATED", Json("DEF8"));
            Assert.Equal(new[] { "DEF7", "DEF8" }, Rows());
            Receive(c, "room.DELETED", "DEF7");
            // A DELETED for an id that is not listed changes nothing and shows no empty text.
            Receive(c, "room.DELETED", "DEF9");
            Assert.Equal(new[] { "DEF8" }, Rows());
            Assert.Null(c.Find("noRoom"));
            // Removing the last row is the only case that brings back the noRoom text.
            Receive(c, "room.DELETED", "DEF8");
            Assert.Empty(Rows());
            Assert.Equal("Aucune salle disponible", c.Text("noRoom"));
        }

        [Fact]
        public void LobbyFrames_OnlyThisRoomsGuestAndConfCount_AndTheHostAwayIsTold()
        {
            using var c = new Client(Server);
            c.Register(Names.Unique("lf"));
            var room = new DefiInfo { id = "DEF900001", idconf = "CNF900001", idjoueur1 = DataStore.mySelf.id, pseudo1 = DataStore.mySelf.pseudo, surface = "30x30", idjeu = "JEU000001" };
            // A create-success frame alone opens the lobby as host and sets the board size from
            // surface: 30x30 gives 30.
            Receive(c, "server.create.success", JsonUtility.ToJson(room));
            Assert.NotNull(c.Find("panelLobby"));
            Assert.True(DataStore.isHost && DataStore.LobbyJoined);
            Assert.Equal(30, BoardManager.boardSize);

            // The third field of the message names room DEF800001, not this lobby, so the guest
            // slot stays "..." and idjoueur2 stays empty.
            Receive(c, "server.attemptReady", "attemptReady|JOU8|DEF800001", "JOU8", "other");
            Assert.Equal("...", c.Text("prop0/v2/value"));
            Assert.Equal("", DataStore.Lobby.idjoueur2);
            // This frame names this lobby's DEF900001, so its sender becomes the guest, and the
            // host's ready button becomes the start button.
            Receive(c, "server.attemptReady", "attemptReady|JOU9|DEF900001", "JOU9", "guest");
            Assert.Equal("guest", c.Text("prop0/v2/value"));
            Assert.Equal("JOU9", DataStore.Lobby.idjoueur2);
            Assert.Equal("Commencer", c.Text("btnReady"));

            // A go frame whose idconffinal differs from the lobby's CNF900001 must leave
            // DataStore.match null and keep the menu scene loaded.
            Receive(c, "server.go", JsonUtility.ToJson(new Match { idconffinal = "CNF800001" }));
            c.Frames(0.3);
            Assert.Null(DataStore.match);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

            c.Do("click btnBack");
            // The host is away from the lobby when the guest quits. The handler still tells the
            // host, clears pseudo2 and resets isGuestJoin, but keeps the lobby.
            Receive(c, "server.quitmatch", "DEF900001");
            Assert.True(Box(c, "L'adversaire vient de quitter votre salle."));
            Assert.Equal("", DataStore.Lobby.pseudo2);
            Assert.False(DataStore.isGuestJoin);
            c.Do("click msgYes");
            // A cancel for this room clears DataStore.Lobby and LobbyJoined and shows the
            // destroyed-room message.
            Receive(c, "server.cancelmatch", "DEF900001");
            Assert.True(Box(c, "Vous venez de détruire la salle."));
            Assert.Null(DataStore.Lobby);
            Assert.False(DataStore.LobbyJoined);
        }
    }
}
