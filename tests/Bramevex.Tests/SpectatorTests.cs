// Two Player processes play; the in-process player lists the match, watches it (board
// replay, live dots), leaves while it goes on, watches again and sees the winner.
using UnityEngine;
using Xunit;

namespace Bramevex.Tests
{
    [Collection("server")]
    public class SpectatorTests
    {
        /// <summary>
        /// The shared fixture is not kept; the test below starts its own Server.
        /// </summary>
        public SpectatorTests(ServerFixture server)
        {
        }

        /// <summary>The peer waits for its turn, taps the square and sees its dot.</summary>
        static void Dot(Peer p, int x, int y)
        {
            // The peer must see its turn message before tapping, and the dot check confirms that
            // the move went through.
            Assert.True(p.ShowUntil("à vous de jouer"), "not the peer's turn");
            p.Send("click sq_" + x + "_" + y);
            Assert.True(p.ShowUntil("dot_" + x + "_" + y), "dot not placed");
        }

        /// <summary>
        /// A dot's sprite colour tells the two players' dots apart.
        /// </summary>
        static Color Colour(Client c, string dot) => c.Find(dot).GetComponent<SpriteRenderer>().color;

        static void Watch(Client c, string host)
        {
            c.Do("click btnRefresh");
            // The list is refreshed and then polled, because in-progress matches come from the
            // server; the row is found by the host's pseudo.
            Assert.True(c.Until(() => RoomTests.Row(host) != null), "the match is not listed");
            RoomTests.Click(c, RoomTests.Row(host).gameObject);
            c.Do("click btnWatch");
        }

        [Fact]
        public void Spectator_WatchesReplayAndLiveDots_LeavesWhileTheMatchGoesOn_SeesTheWinner()
        {
            using var s = new Server();
            using var c = new Client(s.Url);
            using var p1 = new Peer(s.Url);
            using var p2 = new Peer(s.Url);
            string a = Names.Unique("sa"), b = Names.Unique("sb");
            c.Register(Names.Unique("sw"));
            p1.Register(a);
            p2.Register(b);
            c.Do("click tabInProgress");
            Assert.True(c.Until(() => c.Text("rooms/empty(Clone)") == "Aucun match en cours trouvé"));

            p1.Send(RoomTests.CreateRoom);
            Assert.True(p2.ShowUntil("roomPublic(Clone)"));
            // p2 joins through the first public row and readies, then p1 sees Commencer and
            // starts.
            p2.Send("click " + RoomTests.FirstRow, "click btnReady");
            Assert.True(p1.ShowUntil("\"Commencer\""));
            p1.Send("click btnReady");
            Dot(p1, 0, 0);
            Dot(p2, 4, 0);

            Watch(c, a);
            // The header names host and guest around a blue vs, followed by the stake and the game
            // type.
            Assert.Equal(new[] { a + "<color=#00f> vs </color>" + b, "18", "Jeu de point" }, new[] { c.Text("player"), c.Text("mise"), c.Text("gameType") });
            Assert.True(c.Until(() => c.Find("dot_4_0") != null, 15), "no board replay");
            Assert.NotNull(c.Find("dot_0_0"));
            Assert.NotNull(c.Find("sq_4_4"));
            // sq_4_4 exists and sq_5_5 does not, so the board is 5 by 5 with squares 0 to 4.
            Assert.Null(c.Find("sq_5_5"));
            Assert.NotEqual(Colour(c, "dot_0_0"), Colour(c, "dot_4_0"));
            Dot(p1, 0, 1);
            Assert.True(c.Until(() => c.Find("dot_0_1") != null), "no live dot");
            // Both dots are p1's, so the live dot has the colour of the replayed one.
            Assert.Equal(Colour(c, "dot_0_0"), Colour(c, "dot_0_1"));

            c.Do("click btnHome");
            // A spectator's home menu has no give-up button; it leaves through btnGetOut and a
            // confirmation.
            Assert.Null(c.Find("btnGiveup"));
            c.Do("click btnGetOut");
            c.Do("click msgYes");
            Assert.True(c.Until(() => c.Find("panelServers") != null, 15), "the spectator is not back on the room list");
            Assert.Equal(Bramevex.Core.Joueur.Mode.PLAYER, DataStore.mySelf.mode); // so a match of its own starts
            // p2 moves while the client is away, so the next watch must replay that dot.
            Dot(p2, 4, 1);

            c.Do("click tabInProgress");
            Watch(c, a);
            Assert.True(c.Until(() => c.Find("dot_4_1") != null, 15), "the replay misses the dot placed while away");
            // p1 fills column 0 and p2 column 4 in turn, and p1's fifth dot at (0,4) wins.
            foreach (var (p, x, y) in new[] { (p1, 0, 2), (p2, 4, 2), (p1, 0, 3), (p2, 4, 3), (p1, 0, 4) })
                Dot(p, x, y);
            Assert.True(c.Until(() => c.Text("WaitFor") == a + " gagne la partie!"), "no winner");
            LineRenderer line = c.Find("line").GetComponent<LineRenderer>();
            // The winning line runs from (0,0) to (0,4), the two ends of p1's column.
            Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0, 4) }, new[] { (Vector2)line.GetPosition(0), (Vector2)line.GetPosition(1) });
        }
    }
}
