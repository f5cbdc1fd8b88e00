// The dot game: two players, the in-process Client and a Peer process, on the form's
// default room (5x5 grid, 5 points, 15 s a move, stakes 10 and 10); and the rules it rests on.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Bramevex.Core;
using Bramevex.Enums;
using Bramevex.Management.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Bramevex.Tests
{
    /// <summary>
    /// Plays whole matches of the dot game between the in-process Client and a Peer process; SignUp
    /// creates both accounts and Match pairs them, with either side hosting. The match tests cover
    /// turns, the move clock, a winning line, giving up, timing out, a draw, the camera buttons and
    /// the saved sound settings. The last two tests call GameManager, BindingManager and
    /// JDPGameManager directly, with no scene. SignUp must run before Match, because Match reads
    /// the me and other pseudos that SignUp stores.
    /// </summary>
    [Collection("server")]
    public class GameTests
    {
        /// <summary>
        /// xUnit passes the one ServerFixture of the "server" collection; each Peer is pointed at
        /// the same URL.
        /// </summary>
        public GameTests(ServerFixture server)
        {
            Server = server;
        }

        readonly ServerFixture Server;
        /// <summary>
        /// Pseudos of the current test's two players: SignUp sets them, and Match and the
        /// assertions read them.
        /// </summary>
        string me, other;

        /// <summary>Signs both up at once: the peer's form is sent before the client fills its own.</summary>
        void SignUp(Client c, Peer p)
        {
            me = Names.Unique("gm");
            other = Names.Unique("go");
            // The peer's form goes out first so its sign-up runs while the client registers; the
            // peer's result is checked only once the client is done.
            p.Send(Names.RegisterForm(other, Names.Mail(other), Names.Pwd));
            c.Register(me);
            // p.Errors becomes the failure message, showing what the peer process wrote to stderr.
            Assert.True(p.ShowUntil("\"Inscription validée\""), p.Errors);
            p.Send("click msgYes");
            p.Send(Names.LoginForm(Names.Mail(other), Names.Pwd));
            // "Button tabPublic" in the peer's show means its room list is up.
            Assert.True(p.ShowUntil("Button tabPublic"), p.Errors);
        }

        /// <summary>The room list's row of the host's room (other tests' rooms may be listed too).</summary>
        static string Row(string show, string host)
        {
            // Rows are matched by object name among the show lines, in the order listed.
            var rows = show.Split('\n').Where(l => l.Contains("roomPublic(Clone)")).ToList();
            // The index is one-based, so a host's row in third place gives "roomPublic(Clone)#3";
            // a missing row makes FindIndex return -1 and so gives "#0".
            return "roomPublic(Clone)#" + (rows.FindIndex(l => l.Contains("\"" + host + "\"")) + 1);
        }

        /// <summary>The host creates the form's default room, the guest joins and accepts, the host starts.</summary>
        void Match(Client c, Peer p, bool clientHosts)
        {
            // The three clicks create a room with the form's defaults.
            string[] create = { "click btnCreate", "click btnJdp", "click btnCreateGame" };
            if (clientHosts)
            {
                c.Do(create);
                // The peer waits until the host's pseudo shows in its room list before picking
                // that row.
                Assert.True(p.ShowUntil("\"" + me + "\""));
                p.Send("click " + Row(p.Show(), me));
                // The guest accepts first; only then does the host's ready button read
                // "Commencer", and the host starts.
                Assert.True(p.ShowUntil("\"Accepter le défi\""));
                p.Send("click btnReady");
                Assert.True(c.Until(() => c.Text("btnReady") == "Commencer"), c.Show());
                c.Do("click btnReady");
            }
            else
            {
                p.Send(create);
                Assert.True(c.Until(() => c.Show().Contains("\"" + other + "\"")));
                c.Frames(0.1); // the new row's Start binds its button
                c.Do("click " + Row(c.Show(), other));
                // As guest, the client must see the accept label before clicking; the peer then
                // sees "Commencer" and starts.
                Assert.True(c.Until(() => c.Text("btnReady") == "Accepter le défi"), c.Show());
                c.Do("click btnReady");
                Assert.True(p.ShowUntil("\"Commencer\""));
                p.Send("click btnReady");
            }
            // Both sides must show a turn banner beginning ">>" before any move; ?. with == true
            // treats a WaitFor not yet present as not ready.
            Assert.True(c.Until(() => c.Text("WaitFor")?.StartsWith(">>") == true), c.Show() + p.Show() + p.Errors);
            Assert.True(p.ShowUntil("WaitFor \">>"), p.Errors);
        }

        /// <summary>
        /// Waits for the object dot_x_y and returns its renderer; on timeout the whole show goes
        /// into the failure message.
        /// </summary>
        static SpriteRenderer Dot(Client c, int x, int y)
        {
            GameObject dot = null;
            // The lambda assigns dot, so the object found is returned without a second lookup.
            Assert.True(c.Until(() => (dot = c.Find("dot_" + x + "_" + y)) != null), "no dot " + x + "," + y + ":\n" + c.Show());
            return dot.GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// The coins in the client's header, as text with two decimals.
        /// </summary>
        static string Coins(Client c) => c.Text("headerCoins");

        [Fact]
        public void Play_TurnsDotsWaitTakenSquareAndTimer()
        {
            using var c = new Client(Server);
            using var p = new Peer(Server);
            SignUp(c, p);
            // The client hosts, so it has the first move.
            Match(c, p, clientHosts: true);
            GameManager game = BindingManager.Instance.game;
            // The client's banner is its own-turn message and J1 holds its pseudo, while the
            // peer's banner names the client.
            Assert.Equal(">> à vous de jouer <<", c.Text("WaitFor"));
            Assert.Equal(me, c.Text("J1"));
            Assert.Contains("WaitFor \">> " + me + " <<\"", p.Show());

            // Out of turn: the guest is told to wait.
            p.Send("click sq_1_1");
            // A click out of turn brings a message box, which is closed before the test goes on.
            Assert.True(p.ShowUntil("Vous devez attendre que ce soit votre tours"));
            p.Send("click msgYes");

            // The host's dot: its own colour here, the opponent's colour there; the turn passes.
            c.Do("click sq_0_0");
            // On the host the dot takes colorA; on the peer the same dot shows in the colour its
            // show prints.
            Assert.True(Dot(c, 0, 0).color == game.colorA);
            Assert.True(p.ShowUntil("dot_0_0 (0,0) #D40000"));
            Assert.Equal(">> " + other + " <<", c.Text("WaitFor"));
            Assert.Contains("WaitFor \">> à vous de jouer <<\"", p.Show());

            // A taken square changes nothing: still the guest's turn, one dot, the clock runs on.
            p.Send("click sq_0_0");
            // One second of frames lets any reply to the rejected click arrive before the state is
            // checked.
            c.Frames(1);
            Assert.Equal(">> " + other + " <<", c.Text("WaitFor"));
            // Single requires exactly one dot_ object on the board.
            Assert.Single(c.Find("Board").GetComponentsInChildren<Transform>(), t => t.name.StartsWith("dot_"));

            UIGameManager ui = game.ui;
            // Ticks may come two in one frame on a busy machine: read the seconds, not one label.
            int Seconds() => int.Parse(c.Text("Time").TrimEnd('s'));
            // The move clock is 15 s, so reaching 6 or 7 seconds left takes about nine seconds,
            // inside the 15 s timeout.
            Assert.True(c.Until(() => Seconds() == 6 || Seconds() == 7, 15), c.Show());
            // With 6 or 7 seconds left the timer background is still green; at 5 or fewer it turns
            // orange.
            Assert.True(ui.bgTimer.color == ui.green);
            Assert.True(c.Until(() => Seconds() <= 5, 6));
            Assert.True(ui.bgTimer.color == ui.orange);
        }

        [Fact]
        public void Win_LineResultCounterReturnAndBalances()
        {
            using var c = new Client(Server);
            using var p = new Peer(Server);
            SignUp(c, p);
            // The peer hosts, so the peer moves first.
            Match(c, p, clientHosts: false);
            // Four rounds: the peer fills (0,0) to (0,3) and the client fills (1,0) to (1,3); Dot
            // waits for each dot on the client before the next move, keeping the turns in order.
            for (int i = 0; i < 4; i++)
            {
                p.Send("click sq_0_" + i);
                Dot(c, 0, i);
                c.Do("click sq_1_" + i);
                Dot(c, 1, i);
            }
            // The peer's fifth dot completes the column x = 0, from (0,0) to (0,4).
            p.Send("click sq_0_4");
            Assert.True(c.Until(() => c.Text("WinLose") != null), c.Show());
            Assert.Equal("Vous avez perdu!", c.Text("WinLose"));
            // On the client, the deciding dot is in the opponent's colour, colorB.
            Assert.True(Dot(c, 0, 4).color == BindingManager.Instance.game.colorB);
            var line = c.Find("line").GetComponent<LineRenderer>();
            // The drawn line runs from the column's first point to its last.
            Assert.Equal(new Vector2(0, 0), (Vector2)line.GetPosition(0));
            Assert.Equal(new Vector2(0, 4), (Vector2)line.GetPosition(1));
            Assert.True(p.ShowUntil("WinLose \"Vous avez gagné!\""));
            Assert.Contains("Line line (0,0) (0,4)", p.Show());

            // After the result an end-of-game counter appears; it starts between 6 and 9 seconds
            // and counts down.
            Assert.True(c.Until(() => c.Text("EndGameCounter")?.Length > 0));
            Assert.Matches("^Retour automatique au menu dans [6-9] secondes$", c.Text("EndGameCounter"));
            // Up to 8 s to reach 3 seconds, then up to 6 s more for the return to the room list.
            Assert.True(c.Until(() => c.Text("EndGameCounter") == "Retour automatique au menu dans 3 secondes", 8));
            Assert.True(c.Until(() => c.Find("tabPublic") != null, 6), c.Show());
            // Balances after the return: the losing client's header here, and the winning peer's
            // read from its show.
            Assert.True(c.Until(() => Coins(c) == "90.00"), c.Show());
            Assert.True(p.ShowUntil("headerCoins \"108.00\""), p.Show());
        }

        [Fact]
        public void GiveUpThenTimeOut_TheOtherPlayerWins()
        {
            using var c = new Client(Server);
            using var p = new Peer(Server);
            SignUp(c, p);
            Match(c, p, clientHosts: true);
            // btnHome opens the menu that holds btnGiveup; giving up asks for confirmation in the
            // message box first.
            c.Do(new[] { "click btnHome", "click btnGiveup" });
            Assert.Equal("ABANDONNER?", c.Text("msgTitle"));
            c.Do("click msgYes");
            Assert.True(c.Until(() => c.Text("WinLose") == "Vous avez perdu!"), c.Show());
            Assert.True(p.ShowUntil("WinLose \"Vous avez gagné!\""));
            // Both players leave the result screen by hand instead of waiting for the counter.
            c.Do("click btnBackToMenu");
            p.Send("click btnBackToMenu");
            // The client is back on the room list with its stake gone.
            Assert.True(c.Until(() => c.Find("tabPublic") != null && Coins(c) == "90.00"), c.Show());
            Assert.True(p.ShowUntil("Button tabPublic"));

            // The host lets the 15 s of its first move run out.
            Match(c, p, clientHosts: true);
            // The 20 s timeout covers the 15 s move time with a margin.
            Assert.True(c.Until(() => c.Text("WinLose") != null, 20), c.Show());
            Assert.Equal("Vous avez perdu!", c.Text("WinLose"));
            Assert.True(p.ShowUntil("WinLose \"Vous avez gagné!\""));
        }

        [Fact]
        public void Draw_OnAFullSmallBoard()
        {
            using var c = new Client(Server);
            using var p = new Peer(Server);
            SignUp(c, p);
            Match(c, p, clientHosts: true);
            // A checkerboard where (2,2) and (0,1) swap: no full row, column or diagonal for either.
            var cells = Enumerable.Range(0, 25).Select(i => (x: i / 5, y: i % 5)).ToList();
            // The 13 even cells lose (2,2), which lies on both diagonals, and gain (0,1), so the
            // host keeps 13 cells and the guest gets the other 12.
            var host = cells.Where(q => (q.x + q.y) % 2 == 0 && q != (2, 2) || q == (0, 1)).ToList();
            var guest = cells.Except(host).ToList();
            // The host moves first: 13 host moves and 12 guest moves alternate, and the loop stops
            // after the host's 13th move, when all 25 cells are full.
            for (int i = 0; i < 13; i++)
            {
                c.Do("click sq_" + host[i].x + "_" + host[i].y);
                // Each move is waited for on the client before the other player moves.
                Dot(c, host[i].x, host[i].y);
                if (i == 12)
                    break;
                p.Send("click sq_" + guest[i].x + "_" + guest[i].y);
                Dot(c, guest[i].x, guest[i].y);
            }
            Assert.True(c.Until(() => c.Text("WinLose") == "Egalité!"), c.Show());
            Assert.True(p.ShowUntil("WinLose \"Egalité!\""));
            // After a draw the client's coins come back to 100.
            Assert.True(c.Until(() => DataStore.COIN == 100), c.Show());
        }

        [Fact]
        public void CameraButtonsMoveTheView_SoundAndEffectSwitchAndAreSaved()
        {
            using var c = new Client(Server);
            using var p = new Peer(Server);
            SignUp(c, p);
            // The peer hosts; only the client's view is checked.
            Match(c, p, clientHosts: false);
            Camera cam = Object.FindObjectOfType<BoardCamera>().Camera;
            float size = cam.orthographicSize;
            Vector2 at = cam.transform.position;
            // The camera starts at (2,2), the middle of the grid's 0 to 4 coordinates, at z -10.
            Assert.Equal(new Vector3(2, 2, -10), cam.transform.position);

            // btnPLUS shrinks the orthographic size, which zooms in, and "wait 0.4" gives the move
            // time to run.
            c.Do(new[] { "click btnPLUS", "wait 0.4" });
            Assert.True(cam.orthographicSize < size);
            size = cam.orthographicSize;
            c.Do(new[] { "click btnMINUS", "wait 0.4" });
            Assert.True(cam.orthographicSize > size);
            // Each button must move the camera more than 0.5 along its direction (a dot product),
            // measured from where the previous button left it.
            foreach ((string button, Vector2 way) in new[] { ("btnUp", Vector2.up), ("btnRight", Vector2.right), ("btnDown", Vector2.down), ("btnLeft", Vector2.left) })
            {
                c.Do(new[] { "click " + button, "wait 0.4" });
                Vector2 moved = (Vector2)cam.transform.position - at;
                Assert.True(moved.x * way.x + moved.y * way.y > 0.5f, button + " " + cam.transform.position);
                at = cam.transform.position;
            }

            UIGameManager ui = BindingManager.Instance.game.ui;
            Assert.True(ui.txtSound.color == ui.white && ui.txtEffect.color == ui.white);
            // From the home menu, sound and effect are both switched off.
            c.Do(new[] { "click btnHome", "click btnSound", "click btnEffect" });
            Assert.True(ui.txtSound.color == ui.gray && ui.txtEffect.color == ui.gray);
            // Switching them off also disables the stroke animator and mutes the shared audio
            // source.
            Assert.False(SettingManager.sound || SettingManager.effect || ui.strokeAnimator.enabled);
            Assert.True(SoundManager.AudioSource.mute);
            // The settings are saved in PlayerPrefs.json in the client's data folder, with 0
            // meaning off.
            string prefs = File.ReadAllText(Path.Combine(c.Data, "PlayerPrefs.json"));
            Assert.Matches("\"setting.sound\":\\s*0", prefs);
            Assert.Matches("\"setting.effect\":\\s*0", prefs);
            c.Do("click btnSound");
            Assert.True(SettingManager.sound && ui.txtSound.color == ui.white);
            // Switching sound back on stores 1.
            Assert.Equal(1, PlayerPrefs.GetInt("setting.sound"));
        }

        [Fact]
        public void GameType_PicksTheMatchManagerAndSurvivesANewBinding()
        {
            using var c = new Client(Server, null);
            // JEU000001 gives JEU_DE_POINT and JEU000002 gives FARITANY; an unknown ID such as
            // JEU000099 also gives JEU_DE_POINT.
            Assert.Equal(GameType.JEU_DE_POINT, GameManager.getGameTypeByID("JEU000001"));
            Assert.Equal(GameType.FARITANY, GameManager.getGameTypeByID("JEU000002"));
            Assert.Equal(GameType.JEU_DE_POINT, GameManager.getGameTypeByID("JEU000099"));

            BindingManager.Instance.gameType = GameType.JEU_DE_POINT;
            BindingManager.Instance.InstanciateGame();
            // With JEU_DE_POINT, InstanciateGame creates a JDPGameManager.
            Assert.IsType<JDPGameManager>(BindingManager.Instance.game);

            // ClearScene removes the component; the next one still knows the type.
            BindingManager.Instance.gameType = GameType.FARITANY;
            try
            {
                Object.DestroyImmediate(BindingManager.Instance);
                BindingManager.Instance.InstanciateGame();
                // The exact type is compared: FARITANY gets the base GameManager, not a subclass.
                Assert.Equal(typeof(GameManager), BindingManager.Instance.game.GetType());
            }
            finally
            {
                BindingManager.Instance.gameType = GameType.JEU_DE_POINT; // a host never sets it
            }
        }

        [Fact]
        public void WinnerIndexAndSpectatorLineParsing()
        {
            using var c = new Client(Server, null);
            var game = new GameObject("game").AddComponent<JDPGameManager>();
            // With no scores, WinnerIndex is -1.
            Assert.Equal(-1, game.WinnerIndex);
            game.scores = new System.Collections.Generic.List<int> { 0, 1 };
            // WinnerIndex is the index of the higher score: {0,1} gives 1 and {3,2} gives 0.
            Assert.Equal(1, game.WinnerIndex);
            game.scores = new System.Collections.Generic.List<int> { 3, 2 };
            Assert.Equal(0, game.WinnerIndex);

            // ParseLine reads a nested array of [x,y] pairs into Vector2 points; any other format
            // throws.
            Assert.Equal(new[] { new Vector2(10, 2), new Vector2(13, 25) }, game.ParseLine("[[10,2],[13,25]]"));
            Assert.ThrowsAny<System.Exception>(() => game.ParseLine("10,2;13,25"));
        }
    }
}
