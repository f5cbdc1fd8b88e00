// Tokens and bets: balance and commission, token history, buy and sell
// requests, the shop link, a bet on a match in progress and the received bets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Bramevex.Core;
using Bramevex.Management.Game;
using Bramevex.Management.Net;
using Bramevex.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Bramevex.Tests
{
    [Collection("server")]
    public class TokenTests
    {
        public TokenTests(ServerFixture server)
        {
            Server = server;
        }

        readonly ServerFixture Server;

        /// <summary>
        /// Reads the Text of each named child of row, in the order given.
        /// </summary>
        static string[] Fields(GameObject row, params string[] names) => names.Select(n => row.transform.Find(n).GetComponent<Text>().text).ToArray();

        /// <summary>The peer's path to the room row of host in its room list.</summary>
        static string Row(Peer p, string host)
        {
            Assert.True(p.ShowUntil("\"" + host + "\""), p.Errors);
            // Numbering for "#n" follows the order of the roomPublic lines in Show and starts at
            // 1; a host on the second listed row gives "roomPublic(Clone)#2".
            var rows = p.Show().Split('\n').Where(l => l.Contains("roomPublic(Clone)")).ToList();
            return "roomPublic(Clone)#" + (rows.FindIndex(l => l.Contains("\"" + host + "\"")) + 1);
        }

        /// <summary>The client and the peers sign up at once, then log in.</summary>
        internal static void Register(Client c, string me, params (Peer p, string pseudo)[] peers)
        {
            // Every peer gets its sign-up form first, so those sign-ups run while the client
            // registers. Each peer is then confirmed and logged in one at a time.
            foreach (var (p, pseudo) in peers)
                p.Send(Names.RegisterForm(pseudo, Names.Mail(pseudo), Names.Pwd));
            c.Register(me);
            foreach (var (p, pseudo) in peers)
            {
                Assert.True(p.ShowUntil("\"Inscription validée\""), p.Errors);
                p.Send("click msgYes");
                p.Send(Names.LoginForm(Names.Mail(pseudo), Names.Pwd));
                // tabPublic shows once the peer reaches the room list.
                Assert.True(p.ShowUntil("Button tabPublic"), p.Errors);
            }
        }

        /// <summary>
        /// Client steps that create a room of the game picked by btnJdp.
        /// </summary>
        static readonly string[] Create = { "click btnCreate", "click btnJdp", "click btnCreateGame" };

        [Fact]
        public void BalanceAndCommissionAfterLogin_ThenAfterAMatch_WithItsTokenHistory()
        {
            using var c = new Client(Server);
            using var p = new Peer(Server);
            string me = Names.Unique("bl"), other = Names.Unique("bo");
            Register(c, me, (p, other));
            // A new account starts with 100 tokens, and the commission read from the server is 10.
            Assert.Equal("100.00", c.Text("headerCoins"));
            Assert.True(c.Until(() => Conf.commission == 10));

            c.Do(Create);
            p.Send("click " + Row(p, me), "wait 1.5", "click btnReady");
            // The host's ready button turns into Commencer once the guest is ready.
            Assert.True(c.Until(() => c.Text("btnReady") == "Commencer"), c.Show());
            c.Do("click btnReady");
            // WaitFor starting with ">>" on both sides means the match has started.
            Assert.True(c.Until(() => c.Text("WaitFor")?.StartsWith(">>") == true), c.Show());
            Assert.True(p.ShowUntil("WaitFor \">>"), p.Errors);
            p.Send("click btnHome", "click btnGiveup", "click msgYes");
            Assert.True(c.Until(() => c.Text("WinLose") == "Vous avez gagné!"), c.Show());
            c.Do("click btnBackToMenu");
            // Worked: the stake of 10 leaves 90, and the pot of 20 less the 10% commission is 18,
            // so 90 + 18 = 108.
            Assert.True(c.Until(() => c.Text("headerCoins") == "108.00"), c.Show());

            c.Do(new[] { "click btnTokens", "click btnHistory" });
            // Two history rows are expected, newest first: the gain, then the stake.
            Assert.True(c.Until(() => c.Find("historyRows")?.transform.childCount == 2), c.Show());
            Assert.Null(c.Find("historyLoading"));
            Transform rows = c.Find("historyRows").transform;
            GameObject win = rows.GetChild(0).gameObject, stake = rows.GetChild(1).gameObject;
            string[] names = { "__operation__", "__credit__", "__situation__" };
            // Operation labels carry the match id without its first three characters, and
            // situation is the balance after each operation.
            Assert.Equal(new[] { "Gain #" + DataStore.match.id.Substring(3), "+18.00", "108" }, Fields(win, names));
            Assert.Equal(new[] { "Mise #" + DataStore.match.id.Substring(3), "-10.00", "90" }, Fields(stake, names));
            // Gains are coloured green and stakes white.
            Assert.Equal(JetonManager.Instance.green, win.GetComponent<Image>().color);
            Assert.Equal(JetonManager.Instance.white, stake.GetComponent<Image>().color);
            // The date and time fields joined must read yyyy-MM-dd HH:mm:ss.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", string.Join(" ", Fields(win, "__date__", "__heure__")));
        }

        [Fact]
        public void BalanceCommissionAndPrice_SentWithADot_AreReadInACommaCulture()
        {
            using var s = new Server(new Dictionary<string, string> { ["balance"] = "100.5", ["commission"] = "12.5", ["price"] = "22.5" });
            using var c = new Client(s.Url);
            // In this comma culture the dot values sent by the server must still read as 100.5,
            // 12.5 and 22.5, and they show with commas.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            c.Register(Names.Unique("fr"));
            Assert.True(c.Until(() => c.Text("headerCoins") == "100,50" && Conf.commission == 12.5), c.Show());
            c.Do("click btnTokens");
            Assert.Equal("22,5 Ar", c.Text("iapAr"));
        }

        [Fact]
        public void BuyAndSellRequests_AmountStepsNeverBelowOne_PasswordErrorInRed_SentInGreen_BalanceKept()
        {
            using var s = new Server(new Dictionary<string, string> { ["price"] = "25" });
            using var c = new Client(s.Url);
            string me = Names.Unique("iap");
            c.Register(me);
            c.Do("click btnTokens");
            // Shows the token count and its price in Ar together.
            string Amount() => c.Text("iapCoins") + " / " + c.Text("iapAr");
            Assert.Equal("1 / 25 Ar", Amount()); // the server's price, read when the panel opens
            c.Do("click coinMinus");
            // coinMinus at one token leaves the count at one.
            Assert.Equal("1 / 25 Ar", Amount());
            c.Do(new[] { "click arPlus", "click coinPlus" });
            // 4.5 tokens at the price of 25 cost 112.5 Ar.
            Assert.Equal("4.5 / 112.5 Ar", Amount());
            c.Do(new[] { "click arMinus", "click arMinus" });
            // Two arMinus steps bring the amount back down, but never below one token.
            Assert.Equal("1 / 25 Ar", Amount());
            c.Do("click coinPlus");

            Text message = null;
            c.Do(new[] { "type iapPwd wrong", "click btnBuy" });
            // message is captured inside the poll and read again after the next request, since the
            // same Text gets the new answer.
            Assert.True(c.Until(() => (message = c.Find("iapMessage")?.GetComponent<Text>()) != null), c.Show());
            Assert.Equal("Mot de passe incorrect", message.text);
            Assert.Equal(Color.red, message.color);
            c.Do(new[] { "type iapPwd " + Names.Pwd, "click btnSell" });
            Assert.True(c.Until(() => c.Find("iapMessage") != null && message.text == "Votre demande a été envoyé."), c.Show());
            Assert.Equal(Color.green, message.color);
            // A sell only sends a request: the server balance stays 100 and the header still reads
            // 100.00.
            Assert.Equal(100, new Account(s.Url, me, false).Self.jeton);
            Assert.Equal("100.00", c.Text("headerCoins"));
        }

        [Fact]
        public void ShopLink_AsksFirst_YesOpensTheShopAddress()
        {
            using var c = new Client(Server);
            c.Register(Names.Unique("sh"));
            // Tap captures what a click prints to the console and restores the output afterwards.
            // It then lets frames run so the click takes effect.
            string Tap(string name)
            {
                var sw = new StringWriter();
                TextWriter out0 = Console.Out;
                Console.SetOut(sw);
                try { Player.Program.Execute("click " + name, out _); }
                finally { Console.SetOut(out0); }
                c.Frames(0.2);
                return sw.ToString();
            }
            Tap("btnTokens");
            Tap("btnShop");
            Assert.Equal("Achat de jeton", c.Text("msgTitle"));
            // The question shows the shop's address before anything is opened.
            Assert.Contains("www.tokenshop.example", c.Text("msgText"));
            // Answering no opens nothing.
            Assert.DoesNotContain("OpenURL", Tap("msgNo"));
            Tap("btnShop");
            // Answering yes prints the OpenURL line for the shop.
            Assert.Contains("OpenURL: https://www.tokenshop.example/", Tap("msgYes"));
        }

        [Fact]
        public void Bet_OnAMatchInProgress_StakesStepBy10_GainFollows_ThePickedPlayerGetsIt()
        {
            using var c = new Client(Server);
            using var a = new Peer(Server);
            using var b = new Peer(Server);
            string me = Names.Unique("bt"), ja = Names.Unique("ba"), jb = Names.Unique("bb");
            Register(c, me, (a, ja), (b, jb));
            a.Send(Create);
            b.Send("click " + Row(b, ja), "wait 1.5", "click btnReady");
            Assert.True(a.ShowUntil("\"Commencer\""), a.Errors);
            a.Send("click btnReady");
            // WaitFor on a's screen means the match is underway, so it can be found in the
            // in-progress tab.
            Assert.True(a.ShowUntil("WaitFor"), a.Errors);

            c.Do("click tabInProgress");
            Room match = null;
            // The match is found by player text starting with a's pseudo, and it is kept so its id
            // can be checked below.
            Assert.True(c.Until(() => (match = MainMenuManager.Instance.serversContainer.GetComponentsInChildren<Room>().FirstOrDefault(r => r.player.text.StartsWith(ja))) != null), c.Show());
            c.Frames(0.1);
            Player.Program.Click(match.gameObject);
            // Worked: a slider value of 23 shows as 30, so stakes go up in steps of 10. With 50 on
            // the other side, the gain is (30 + 50) × 0.9 = 72 after the 10% commission.
            c.Do(new[] { "click btnBet", "set miseSlider 23", "set miseSlider2 50" });
            Assert.Equal(new[] { "30 jetons", "50 jetons", "72 jetons" }, new[] { c.Text("miseLabel"), c.Text("miseLabel2"), c.Text("gainLabel") });
            c.Do("set miseSlider 20");
            // At 20 the gain becomes (20 + 50) × 0.9 = 63.
            Assert.Equal(new[] { "20 jetons", "63 jetons" }, new[] { c.Text("miseLabel"), c.Text("gainLabel") });

            c.Do("type betFriend " + jb);
            Assert.True(c.Until(() => c.Text("betPlayerRow(Clone)/pseudo") == jb), c.Show());
            c.Frames(0.1);
            c.Do(new[] { "click btnChoose", "click btnSendBet" });
            Assert.True(c.Until(() => c.Find("panelParis") == null));
            // The bet is checked from jb's side through the server, where jb's received bets hold
            // exactly one.
            VuePari bet = new Account(Server, jb, false).Get("PariMatch?action=listePariRecu").ToArray<WSMessage>().getValueMessage("result").ToArray<VuePari>().Single();
            // The client is the bettor, with stakes 20 and 50 on this match and a and b as the
            // chosen players.
            Assert.Equal(new object[] { me, 20.0, 50.0, match.match.id, ja, jb }, new object[] { bet.pseudoj1, bet.mise1, bet.mise2, bet.idmatch, bet.pseudoj1choisi, bet.pseudoj2choisi });
        }

        [Fact]
        public void ReceivedBets_FourthTabRows_DetailsOnTap_AcceptOrRefuseAnswersAndCloses()
        {
            using var c = new Client(Server);
            string me = Names.Unique("rb");
            c.Register(me);
            var x = new Account(Server, Names.Unique("rbx"));
            // x sets up three bets with the client on one match id, each with its own stakes and
            // game id.
            foreach (string bet in new[] { "mise1=30&mise2=50&jeu=JEU000001", "mise1=10&mise2=10&jeu=JEU000002", "mise1=10&mise2=10&jeu=JEU000009" })
                x.Get("PariMatch?action=configurer&idMatch=MAT000777&idJoueur2=" + DataStore.mySelf.id + "&idJoueurChoisi1=" + x.Id + "&idJoueurChoisi2=" + DataStore.mySelf.id + "&" + bet);

            // Reads the rows shown right now, so it is called again after each change.
            Room[] Rows() => MainMenuManager.Instance.serversContainer.GetComponentsInChildren<Room>();
            c.Do("click tabBets");
            Assert.True(c.Until(() => Rows().Length == 3), c.Show());
            string[][] shown = Rows().Select(r => new[] { r.player.text, r.mise.text, r.gameType.text }).ToArray();
            // Worked: (30 + 50) × 0.9 = 72 and (10 + 10) × 0.9 = 18. The last game id names no
            // game, so its row reads Jeu introuvable.
            Assert.Equal(new[] { new[] { x.Pseudo, "72", "Jeu de point" }, new[] { x.Pseudo, "18", "Faritany" }, new[] { x.Pseudo, "18", "Jeu introuvable" } }, shown);
            // The time field of a received bet row holds an id starting with PAR.
            Assert.StartsWith("PAR", Rows()[0].time.text);

            c.Frames(0.1);
            // Tapping a row opens betInfo with both players, both stakes, both bettors and the
            // gain.
            Player.Program.Click(Rows()[0].gameObject);
            c.Frames(0.1);
            Assert.Equal(new[] { x.Pseudo, me, "30", "50", x.Pseudo, me, "72" },
                new[] { "betJoueur1", "betJoueur2", "betMise1", "betMise2", "betParieur1", "betParieur2", "betGain" }.Select(c.Text));
            c.Do("click btnAcceptBet");
            Assert.True(c.Until(() => c.Find("betInfo") == null));
            Player.Program.Click(Rows()[1].gameObject);
            c.Do("click btnRefuseBet");
            Assert.True(c.Until(() => c.Find("betInfo") == null));
            c.Do("click tabBets");
            // After one bet is accepted and another refused, only the third is still listed.
            Assert.True(c.Until(() => Rows().Length == 1 && Rows()[0].gameType.text == "Jeu introuvable"), c.Show());
        }
    }
}
