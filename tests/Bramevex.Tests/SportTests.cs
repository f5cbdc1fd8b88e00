// The Sport scene, opened from the menu through the loading overlay.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Bramevex.Management.Game;
using Bramevex.Management.Sport;
using BrunoMikoski.TextJuicer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Bramevex.Tests
{
    [Collection("server")]
    public class SportTests
    {
        readonly ServerFixture Server;

        public SportTests(ServerFixture server)
        {
            Server = server;
        }

        /// <summary>
        /// All children of containerPari are counted, active or not.
        /// </summary>
        static int Rows(Client c) => c.Find("containerPari").transform.childCount;

        [Fact]
        public void SportButton_LoadsThroughTheOverlay_BetsDetailsTabsCalendarAndBack()
        {
            using var c = new Client(Server);
            c.Register(Names.Unique("sp"));
            c.Do("click btnSport");
            Image progress = c.Find("loading/progress").GetComponent<Image>();
            JuicedText text = c.Find("loading/loadingText").GetComponent<JuicedText>();
            // Right after the click both the fill and the text progress are 0, and both must reach
            // 1 while the overlay is still shown.
            Assert.Equal(0, progress.fillAmount);
            Assert.Equal(0, text.Progress);
            Assert.True(c.Until(() => progress.fillAmount == 1 && text.Progress == 1));
            Assert.NotNull(c.Find("loading"));
            // The Sport scene replaces the menu: three bet rows load and panelServers is gone.
            Assert.True(c.Until(() => c.Find("containerPari") != null && Rows(c) == 3), c.Show());
            Assert.Null(c.Find("panelServers"));
            c.Frames(0.05); // the rows start

            c.Do("click containerPari/elm_pari(Clone)#2");
            Assert.NotNull(c.Find("panelPariDetails"));
            Assert.Null(c.Find("panelMore"));
            // btnMore toggles the extra details panel open, and the second click closes it.
            c.Do("click btnMore");
            Assert.Equal("Détails du pari", c.Text("panelMore"));
            c.Do("click btnMore");
            Assert.Null(c.Find("panelMore"));
            c.Do("click btnClosePari");

            // The match rows come without an error; the news and activity tabs print their data.
            TextWriter err0 = Console.Error;
            // Console.Error is swapped for a StringWriter so logged errors and printed data can be
            // read. The finally block puts it back even when an assertion fails.
            var err = new StringWriter();
            Console.SetError(err);
            try
            {
                c.Do("click MATCH");
                Assert.Null(c.Find("SUB_PARI"));
                Assert.True(c.Until(() => c.Find("containerMatch")?.transform.childCount == 2), c.Show());
                c.Frames(0.05); // the rows start
                Assert.Contains("Button elm_match(Clone) \"Zébus FC\" | \"2 - 1\" | \"Baobab United\" | \"2024-05-25\" | \"15:00\"", c.Show());
                c.Do("click elm_match(Clone)#2");
                Assert.NotNull(c.Find("panelMatchDetails"));
                // The first match row is kept to show that the filter destroys rows and builds new
                // ones.
                Transform listed = UISportManager.Instance.containerMatch.GetChild(0);
                c.Do(new[] { "click btnCloseMatch", "click btnFilterMatch" });
                // A destroyed Unity object compares as false, so !listed holds only once the old
                // row is destroyed. The count still being 2 shows the rows were replaced, not
                // added.
                Assert.True(c.Until(() => !listed && UISportManager.Instance.containerMatch.childCount == 2), c.Show());
                Assert.DoesNotContain("Exception", err.ToString());
                c.Do("click day_3");
                Assert.Equal("3", c.Text("SUB_MATCH/txt_date"));

                c.Do("click ACTUALITE");
                // The news and activity tabs print their items to the error stream, which is read
                // here to check that their data arrived.
                Assert.True(c.Until(() => err.ToString().Contains("Reprise du championnat")));
                Assert.NotNull(c.Find("SUB_ACTUALITE"));
                c.Do("click ACTIVITE");
                Assert.True(c.Until(() => err.ToString().Contains("Pari placé sur Zébus FC")));
                Assert.Null(c.Find("SUB_ACTUALITE"));
            }
            finally
            {
                Console.SetError(err0);
            }
            c.Do("click PARAMETRE");
            Assert.Equal("Paramètres des paris sportifs", c.Text("SUB_PARAMETRE/parametre"));

            // The bet tab again lists the bets anew, not twice.
            Transform bet = UISportManager.Instance.containerPari.GetChild(0);
            c.Do("click PARI");
            Assert.True(c.Until(() => !bet && Rows(c) == 3), c.Show());
            // The selected tab's colour differs from that of an unselected one.
            Assert.True(c.Find("PARI").GetComponent<Image>().color != c.Find("MATCH").GetComponent<Image>().color);

            c.Do("click btnBack");
            // Back leads to the menu scene, at its login panel.
            Assert.True(c.Until(() => c.Find("panelLogin") != null));
            Assert.NotNull(MainMenuManager.Instance);
        }

        /// <summary>A reply without data lists nothing and says why.</summary>
        [Theory]
        [InlineData("[{\"key\":\"status\",\"value\":\"error\"}]", "Error: No data founded")]
        [InlineData("[]", "Error: Service call error")]
        [InlineData("[{\"key\":\"status\",\"value\":\"Success\"}]", "Exception: System.IndexOutOfRangeException")]
        public void BetList_ReplyWithoutData_ListsNothingAndLogs(string reply, string logged)
        {
            // A throwaway web app answers every request with reply. Port 0 lets the system pick a
            // free port, which is read back from app.Urls.
            WebApplication app = WebApplication.Create();
            app.Urls.Add("http://127.0.0.1:0");
            app.Run(context => context.Response.WriteAsync(reply));
            app.StartAsync().GetAwaiter().GetResult();
            TextWriter err0 = Console.Error;
            var err = new StringWriter();
            Console.SetError(err);
            try
            {
                // The client opens straight on the Sport scene against that app.
                using var c = new Client(app.Urls.First(), "Sport");
                // A status of error logs "No data founded", an empty array logs a service call
                // error, and Success without data ends in a logged IndexOutOfRangeException.
                Assert.True(c.Until(() => err.ToString().Contains(logged)), err.ToString());
                c.Frames(0.05);
                // In every case no bet row is made.
                Assert.Equal(0, Rows(c));
            }
            finally
            {
                Console.SetError(err0);
                // The app is stopped even when an assertion fails.
                app.StopAsync().GetAwaiter().GetResult();
            }
        }
    }
}
