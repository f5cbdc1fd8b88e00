// The scene components do their effect where the Player's screens place them; the public
// calls of FontController and UIWindowLobby, which no screen makes.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bramevex.Core;
using Bramevex.Enums;
using Bramevex.Management.Game;
using Bramevex.Management.Net;
using Bramevex.Management.Sport;
using Bramevex.UI;
using Bramevex.UI.Window;
using Bramevex.Util;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Bramevex.Tests
{
    /// <summary>
    /// Drives the Player's screens through Client and checks what each scene component visibly
    /// does: the menu's message box, progress overlay and loading icon, the lobby's property rows,
    /// the Game scene's background and frame counter, and the Sport scene's gradient title and
    /// detail panels. Each test builds its own Client, which resets the shared statics and the data
    /// folder. All tests share the one server of the "server" collection. The last two tests load
    /// no scene; they build their objects by hand and call FontController and UIWindowLobby
    /// directly.
    /// </summary>
    [Collection("server")]
    public class ComponentTests
    {
        readonly ServerFixture Server;

        /// <summary>
        /// xUnit passes in the collection's single ServerFixture, so every test here talks to the
        /// same server, started once for the run.
        /// </summary>
        public ComponentTests(ServerFixture server)
        {
            Server = server;
        }

        [Fact]
        public void Menu_MessageBoxOverlaysLoadingIconAndKeptObjects()
        {
            // The using declaration makes Dispose run at the end of the test, which resets the
            // host and deletes the client's data folder even when an assertion fails.
            using var c = new Client(Server);
            // Unique keeps this pseudo apart from those registered by other tests on the same
            // server.
            string pseudo = Names.Unique("co");
            // Only the form is sent, not Client.Register, because the box that confirms the
            // sign-up is what this part inspects.
            c.Do(Names.RegisterForm(pseudo, Names.Mail(pseudo), Names.Pwd));
            Assert.True(c.Until(() => c.Find("msgTitle") != null));
            Transform frame = c.Find("msgTitle").transform.parent;
            Material blur = frame.parent.GetComponent<UIBlur>().material;
            // Just after it appears, the frame is still scaling up: somewhere between 0.9 and
            // 0.99, not yet 1.
            Assert.InRange(frame.localScale.x, 0.9f, 0.99f);
            Assert.Matches(@"\n    frame scale \(0\.9\d*,0\.9\d*,1\)\n", c.Show());
            // Until runs frames until the grow-in ends at scale one and the blur material reaches
            // grey 0.75, which Show prints as #BFBFBF (0.75 × 255 rounds to 191, hex BF).
            Assert.True(c.Until(() => frame.localScale == Vector3.one && blur.color == new Color(0.75f, 0.75f, 0.75f)));
            Assert.Contains("MessageBox(Clone) material #BFBFBF\n    frame\n", c.Show());
            // Frames of 20 ms, so a slow machine's long frame cannot hide the box before it shrinks.
            Program.Execute("click msgYes", out _);
            // Three frames of 0.02 s give 0.06 s of animation: enough to pass below 0.6 scale, but
            // not enough to remove the box.
            for (int i = 0; i < 3; i++)
                Host.Frame(0.02f);
            Assert.True(frame.localScale.x < 0.6f && c.Find("msgTitle") != null); // shrunk, then hidden
            Assert.True(c.Until(() => c.Find("msgTitle") == null));

            // Login uses the account just registered and waits for the room list with no progress
            // overlay left.
            c.Login(Names.Mail(pseudo));
            Host.Frame(0.02f); // the fade's first step is one short frame, however slow the last one was
            // The overlay is switched on from outside any frame; its fade-in is then followed
            // across frames.
            MainMenuManager.setInProgress(true);
            Image overlay = c.Find("inProgress").GetComponent<Image>();
            Assert.True(overlay.color.a < 0.5f);
            // The target opacity is 180 of 255, about 0.706, compared within 0.001 since alpha is
            // a float; starting below 0.5 shows it fades in rather than appearing at once.
            Assert.True(c.Until(() => System.Math.Abs(overlay.color.a - 180 / 255f) < 0.001f));
            // Switched off again so the next step starts with no overlay.
            MainMenuManager.setInProgress(false);

            // Kept so the test can check later that the scene changes leave this same WSManager
            // instance alive.
            GameObject ws = WSManager.Instance.gameObject;
            // The overlay switched on during a frame (as a socket message does): the icon has
            // started before its end-of-frame animation step.
            IEnumerator InAFrame()
            {
                yield return null;
                MainMenuManager.Instance.ToPariSportif();
            }
            // The coroutine waits one frame, so ToPariSportif runs inside the next c.Frame and not
            // from the test's own code.
            MainMenuManager.Instance.StartCoroutine(InAFrame());
            c.Frame();
            GameObject icon = c.Find("loading/icon");
            // Right after that frame the icon shows its first sprite, loading0.
            Assert.Contains("\n    icon sprite loading0\n", c.Show());
            var seen = new HashSet<Sprite>();
            // The loop body records the current sprite before each frame, ten samples in all.
            for (int i = 0; i < 10; i++, c.Frame())
                seen.Add(icon.GetComponent<Image>().sprite);
            // Null sprites are dropped through Unity's bool conversion; every sprite seen must be
            // one of UIAnimateSprite's, and exactly four distinct ones must appear.
            Assert.Subset(icon.GetComponent<UIAnimateSprite>().sprites.ToHashSet(), seen.Where(s => s).ToHashSet());
            Assert.Equal(4, seen.Count(s => s));
            // A z angle above zero shows the icon also rotates while its sprites change.
            Assert.True(icon.transform.localEulerAngles.z > 0);
            Assert.Matches(@"\n    icon rotation \(0,0,[\d.]+\) sprite loading\d\n", c.Show());

            Assert.True(c.Until(() => c.Find("containerPari") != null));
            // After the scene change the same object still carries DoNotDestroy, and
            // WSManager.Instance still points to it.
            Assert.True(ws && ws.GetComponent<DoNotDestroy>() && WSManager.Instance.gameObject == ws);
            // A scene loaded again brings a second copy: it goes with its object, the first stays.
            var copy = new GameObject("WSManager", typeof(DoNotDestroy));
            // The copy is destroyed within the frames that Until runs; a destroyed Unity object
            // converts to false, which is what !copy tests.
            Assert.True(c.Until(() => !copy));
            Assert.True(ws.GetComponent<DoNotDestroy>());
            // Captured before leaving, so its destruction can be checked after the switch back to
            // the login panel.
            var binding = BindingManager.Instance; // as the Game scene makes it
            c.Do("click btnBack");
            Assert.True(c.Until(() => c.Find("panelLogin") != null));
            // A few more frames let the unload finish before the check.
            c.Frames(0.05);
            // The BindingManager does not outlive the scene change, while ws keeps its component.
            Assert.False(binding);
            Assert.True(ws.GetComponent<DoNotDestroy>());
        }

        [Fact]
        public void Lobby_PropertyRowsShowTheRoom()
        {
            using var c = new Client(Server);
            string pseudo = Names.Unique("lo");
            c.Register(pseudo);
            // The three clicks create a room with the form's defaults, which the property rows
            // then describe.
            c.Do(new[] { "click btnCreate", "click btnJdp", "click btnCreateGame" });
            Assert.True(c.Until(() => c.Find("panelLobby") != null));
            Assert.Equal("Joueurs", c.Text("prop0/label"));
            // In the players row, the host's pseudo fills v1 and v2 shows "..." while no guest has
            // joined; this row has no v0.
            Assert.Equal(pseudo, c.Text("prop0/v1/value"));
            Assert.Equal("...", c.Text("prop0/v2/value"));
            Assert.Null(c.Find("prop0/v0"));
            Assert.Equal("Temps", c.Text("prop2/label"));
            // The time row has only v0, holding the default move time of 15 s.
            Assert.Equal("15s", c.Text("prop2/v0/value"));
            Assert.Null(c.Find("prop2/v1"));
            // There is no sixth row.
            Assert.Null(c.Find("prop5"));
        }

        [Fact]
        public void Game_BackgroundCyclesItsColoursAndTheFpsCounterUpdates()
        {
            using var c = new Client(Server);
            // The Game scene is loaded directly, with no login, so only its own scene components
            // run.
            SceneManager.LoadScene("Game");
            Assert.True(c.Until(() => c.Find("Fps") != null));
            // The counter label stays empty until its first update.
            Assert.Equal("", c.Find("Fps").GetComponent<Text>().text);
            var sprite = c.Find("Background").GetComponent<SpriteRenderer>();
            // The expected colours come from the same ClickOnObject component that applies them.
            Color[] colours = sprite.GetComponent<ClickOnObject>().randomColors;
            // Indices 0, 1, 2, 0: the fourth click returns to the first colour, so the cycle wraps
            // after three.
            foreach (int i in new[] { 0, 1, 2, 0 })
            {
                c.Do("click Background");
                Assert.Equal(colours[i], sprite.color);
            }
            // Up to ten seconds for the counter to write "N fps"; N is then parsed and must be
            // above 5.
            Assert.True(c.Until(() => c.Text("Fps").EndsWith(" fps"), 10));
            Assert.True(int.Parse(c.Text("Fps").Split(' ')[0]) > 5);
        }

        [Fact]
        public void Sport_GradientTitleAndDetailPanels()
        {
            // The Client loads the Sport scene instead of the menu.
            using var c = new Client(Server, "Sport");
            Text title = c.Find("title").GetComponent<Text>();
            UIVertex[] v = title.renderedVertices;
            // Thirteen glyphs with four vertices each give 52 vertices.
            Assert.Equal(4 * 13, v.Length);
            // Vertices 4 to 7 form the second glyph's quad, so vertices 4 and 6 lie on the same
            // glyph.
            Assert.Equal(new Color32(0x33, 0x99, 0xFF, 255), v[4].color);   // top of a glyph: m_color1
            Assert.Equal(new Color32(255, 255, 255, 255), v[6].color);      // bottom: m_color2
            // Only the bottom colour changes, so after the rebuild vertex 6 must follow it while
            // nothing else is checked.
            title.GetComponent<UITextGradient>().m_color2 = new Color(1, 0, 0);
            c.Frame(); // SetDirty rebuilds the mesh
            Assert.Equal(new Color32(255, 0, 0, 255), title.renderedVertices[6].color);

            // The extra panel closes each time the bet details open.
            Assert.True(c.Until(() => c.Find("elm_pari(Clone)") != null));
            // The list row gets a few frames after it appears before it is clicked.
            c.Frames(0.05);
            c.Do(new[] { "click elm_pari(Clone)", "click btnMore" });
            // btnMore opens panelMore inside the bet details.
            Assert.NotNull(c.Find("panelMore"));
            // Closing the details and opening them again must close the extra panel and bring back
            // btnMore.
            c.Do(new[] { "click btnClosePari", "click elm_pari(Clone)" });
            Assert.NotNull(c.Find("btnMore"));
            Assert.Null(c.Find("panelMore"));

            // The match details' goal rows: none shows them yet; Init empties them.
            var details = UISportManager.Instance.panelMatchDetails.GetComponent<UIMatchDetails>();
            // The icon file is written under the client's data folder, in repo, before init reads
            // it by name.
            Directory.CreateDirectory(Path.Combine(c.Data, "repo"));
            File.WriteAllBytes(Path.Combine(c.Data, "repo", "zebus"), new byte[] { 1, 2 });
            UIButElement row = Object.Instantiate(details.element, details.butContainer);
            // init takes the minute, the player and the icon name; the minute comes back with an
            // apostrophe, so "45" becomes "45'".
            row.init("45", "Rabe", "zebus");
            Assert.Equal("45'", row.time.text);
            Assert.Equal("Rabe", row.player.text);
            // The icon's texture encodes back to the two bytes written to the file.
            Assert.Equal(new byte[] { 1, 2 }, row.icon.sprite.texture.EncodeToPNG());
            details.Init();
            // The child count is read one frame after Init, not straight after it.
            c.Frame();
            Assert.Equal(0, details.butContainer.childCount);
        }

        [Fact]
        public void FontController_SetsTheFontOfEveryTextUnderTheTargetButItsOwn()
        {
            // No scene is loaded; the Ui helpers build the objects by hand.
            using var c = new Client(Server, null);
            var fonts = Ui.Panel(null, "Fonts").AddComponent<FontController>();
            // A new Font is recognised by reference, which Assert.Same checks.
            fonts.fontText = new Font();
            Text own = Ui.Label(null, "target", "titre");
            Text child = Ui.Label(own.transform, "child", "a");
            // deep sits under an inactive panel, so the change must also reach texts that are not
            // shown.
            Text deep = Ui.Label(Ui.Panel(child.transform, "hidden", false).transform, "deep", "b");
            fonts.changeFonts(own.transform);
            // The target's own Text gets no font: only the texts below it change.
            Assert.Null(own.font);
            Assert.Same(fonts.fontText, child.font);
            Assert.Same(fonts.fontText, deep.font);
            // Without changeSize, the size stays at 14.
            Assert.Equal(14, deep.fontSize);
            fonts.changeSize = true;
            fonts.changeFonts(own.transform);
            // With changeSize set, the second call sets child and deep to 28, while the target
            // still keeps 14.
            Assert.Equal(new[] { 14, 28, 28 }, new[] { own, child, deep }.Select(t => t.fontSize));
        }

        /// <summary>One window refreshed in turn for each state: nothing carries over.</summary>
        [Fact]
        public void WindowLobby_RefreshPanelFillsTheLabelsOfEachState()
        {
            using var c = new Client(Server, null);
            // The panel starts inactive and is switched on only after every field is wired,
            // because a component added to an inactive object gets no Awake until the object is
            // activated.
            Transform t = Ui.Panel(null, "lobby", false).transform;
            var w = t.gameObject.AddComponent<UIWindowLobby>();
            // L and B create labels and buttons under the panel for the window's fields to point
            // at.
            Text L(string n) => Ui.Label(t, n);
            Button B(string n) => Ui.Button(t, n, "x");
            (w.buttonTchatLobby, w.buttonToLobby, w.buttonReady, w.buttonLeave) = (B("chat"), B("toLobby"), B("ready"), B("leave"));
            w.labelLobby = new[] { L("id1"), L("id2") };
            (w.labelLobbyButton, w.labelPricePool, w.labelPseudo1, w.labelPseudo2, w.labelGrid) = (L("b"), L("pool"), L("p1"), L("p2"), L("grid"));
            (w.labelTime, w.labelPoint1, w.labelPoint2, w.labelMise1, w.labelMise2) = (L("time"), L("pt1"), L("pt2"), L("m1"), L("m2"));
            w.imgPoints = new[] { Ui.Image(t, "i1", Color.white), Ui.Image(t, "i2", Color.white) };
            // Two point colours; in the guest states the two images swap which colour they get.
            w.colorPoints = new[] { new Color(1, 0, 0), new Color(0, 0, 1) };
            t.gameObject.SetActive(true);
            // RefreshPanel reads the joined lobby from DataStore, and these values feed the
            // expected labels.
            DataStore.LobbyJoined = true;
            DataStore.Lobby = new DefiInfo
            {
                id = "DEF000042", pseudo1 = "Rabe", pseudo2 = "Koto", surface = "20x20", inactivite = 30,
                pointgagnant1 = 5, pointgagnant2 = 6, misemin = 100, misemax = 50,
            };

            // Each tuple gives the state, the ready button's expected text (null when hidden),
            // whether leave is shown, whether the point colours are swapped, and the expected
            // second pseudo.
            foreach (var (state, ready, leave, swapped, pseudo2) in new[]
            {
                (LobbyState.HOST_WAITING_SOMEONE, (string)null, true, false, "..."),
                (LobbyState.GUEST_VISITING, "Accepter le défi", false, true, "Koto"),
                (LobbyState.HOST_CAN_START_GAME, "Commencer", true, false, "Koto"),
                (LobbyState.GUEST_WAITING_START_GAME, null, true, true, "Koto"),
            })
            {
                // The same window is refreshed in each state in turn, so a label or button left
                // over from an earlier state would fail here.
                w.RefreshPanel(state);
                // Both lobby labels keep only the numeric part of the id behind a #: DEF000042
                // becomes #000042.
                Assert.Equal(new[] { "#000042", "#000042" }, w.labelLobby.Select(l => l.text));
                Assert.Equal("Retourner au lobby\r\n#000042", w.buttonToLobby.GetComponentInChildren<Text>().text);
                Assert.True(w.buttonToLobby.gameObject.activeSelf && w.buttonTchatLobby.gameObject.activeSelf);
                // The pool of 150.00 matches the stakes 100 and 50 added together; a waiting host
                // sees "..." in place of the second pseudo even though DataStore holds one.
                Assert.Equal(new[] { "150.00 jeton(s)", "Rabe", pseudo2, "20x20", "30s", "5", "6", "100.00", "50.00" },
                    new[] { w.labelPricePool, w.labelPseudo1, w.labelPseudo2, w.labelGrid, w.labelTime, w.labelPoint1, w.labelPoint2, w.labelMise1, w.labelMise2 }.Select(l => l.text));
                Assert.Equal(ready != null, w.buttonReady.gameObject.activeSelf);
                if (ready != null)
                    Assert.Equal(ready, w.buttonReady.GetComponentInChildren<Text>().text);
                // Among the four states, only GUEST_VISITING hides the leave button.
                Assert.Equal(leave, w.buttonLeave.gameObject.activeSelf);
                // In guest states image 0 takes colorPoints[1] and image 1 takes colorPoints[0].
                Assert.Equal(w.colorPoints[swapped ? 1 : 0], w.imgPoints[0].color);
                Assert.Equal(w.colorPoints[swapped ? 0 : 1], w.imgPoints[1].color);
            }
        }
    }
}
