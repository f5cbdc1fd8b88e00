// Friends, chat, challenges to friends and notifications, with the Client and
// Peers; other accounts that only need the server are driven through its routes (Account).
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Bramevex.Core;
using Bramevex.Management.Game;
using Bramevex.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Bramevex.Tests
{
    /// <summary>An account used through the server's HTTP routes only (setup and checks).</summary>
    sealed class Account
    {
        /// <summary>
        /// Each Account has its own HttpClient and cookie container, so the session set by
        /// LoginMobile stays with this account and every later Get is made as it.
        /// </summary>
        readonly HttpClient http;
        public readonly string Pseudo;
        /// <summary>
        /// Self is the player parsed from the login reply, and Id reads its id, which the friend
        /// routes take as the ami parameter.
        /// </summary>
        public readonly Joueur Self;
        public string Id => Self.id;

        public Account(ServerFixture s, string pseudo, bool register = true) : this(s.Url, pseudo, register)
        {
        }

        /// <summary>
        /// With register false the account only logs in. A test can then act through the server as
        /// a user that the Client already signed up.
        /// </summary>
        public Account(string url, string pseudo, bool register = true)
        {
            Pseudo = pseudo;
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(url) };
            // Sign-up has to come before the login on the next line, since the login uses the mail
            // and password built from the same pseudo.
            if (register)
                Post("InscriptionMobile", JsonUtility.ToJson(new LoginManager.RegUser("Rabe", "Koto", pseudo, Names.Mail(pseudo), Names.Pwd, Names.Pwd, "1/1/2000", "0340000000", "", "M", "", "Tana", "130")));
            Self = JsonUtility.FromJson<Joueur>(Post("LoginMobile", "{'login':'" + Names.Mail(pseudo) + "','pwd':'" + Names.Pwd + "'}"));
        }

        /// <summary>
        /// Post blocks on both the send and the body read, so each call finishes before the test
        /// goes on; it returns the raw reply text.
        /// </summary>
        string Post(string route, string body) => http.PostAsync(route, new StringContent(body, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;

        public string Get(string route) => http.GetStringAsync(route).Result;

        /// <summary>This account asks, the other accepts.</summary>
        public void Befriend(Account other)
        {
            Get("Amis?action=ajout&ami=" + other.Id);
            // The accepter reads its own pending requests and picks the one whose idjoueur1 is
            // this account. First throws if no such request is listed.
            AmiVue request = other.Get("Amis?action=listeDemande").FromJsonArrayList<AmiVue>().First(a => a.idjoueur1 == Id);
            // Accepting takes the request's own id, not a player id, which is why the request is
            // looked up first.
            other.Get("Amis?action=accepter&ami=" + request.id);
        }
    }

    [Collection("server")]
    public class SocialTests
    {
        public SocialTests(ServerFixture server)
        {
            Server = server;
        }

        readonly ServerFixture Server;

        /// <summary>The "pseudo" labels of the rows under the active container rows.</summary>
        static string[] Pseudos(Client c, string rows)
        {
            // A missing container gives an empty array instead of an error, so a list that is not
            // built yet reads as empty.
            Transform t = c.Find(rows)?.transform;
            // Only active children count, so inactive rows are not reported. Each row must have a
            // "pseudo" child with a Text.
            return t == null ? new string[0] : Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i)).Where(r => r.gameObject.activeSelf)
                .Select(r => r.Find("pseudo").GetComponent<Text>().text).ToArray();
        }

        /// <summary>
        /// Each chat line reads as "name: message"; several messages merged into one line keep
        /// their newline.
        /// </summary>
        static string[] Chat(Client c) => c.Find("chatLines").GetComponentsInChildren<Bramevex.UI.UIEChat>().Select(l => l.Name + ": " + l.Message).ToArray();

        [Fact]
        public void PlayerSearch_TwoLettersOrMore_ANewSearchReplacesTheRows_AddSendsARequest()
        {
            using var c = new Client(Server);
            // Both search accounts share the stem and the client's own pseudo does not, so
            // searching the stem must list exactly these two.
            string stem = Names.Unique("q");
            new Account(Server, stem + "a");
            var b = new Account(Server, stem + "b");
            c.Register(Names.Unique("me"));
            // A one-letter search must not start; the half-second wait gives any reply time to
            // fill rows before checking that none appeared.
            c.Do(new[] { "click btnFriends", "click tabPlayers", "type playerSearch q" });
            c.Frames(0.5);
            Assert.Empty(Pseudos(c, "playerRows"));
            c.Do("type playerSearch " + stem);
            Assert.True(c.Until(() => Pseudos(c, "playerRows").Length == 2));
            c.Do("type playerSearch " + stem + "a");
            // Narrowing to stem+"a" must replace the two rows, not add to them, which leaves
            // exactly one.
            Assert.True(c.Until(() => Pseudos(c, "playerRows").SequenceEqual(new[] { stem + "a" })), c.Show());
            c.Do("type playerSearch " + stem + "b");
            Assert.True(c.Until(() => Pseudos(c, "playerRows").SequenceEqual(new[] { b.Pseudo })), c.Show());
            c.Frames(0.1);

            // With one row listed, btnAddFriend is that row's button. After the click the row
            // shows the sent label, the button is gone, and b's pending requests hold the client's
            // id.
            c.Do("click btnAddFriend");
            Assert.Equal("Demande envoyée", c.Text("playerRow(Clone)/sent"));
            Assert.Null(c.Find("btnAddFriend"));
            Assert.True(c.Until(() => b.Get("Amis?action=listeDemande").Contains(DataStore.mySelf.id)));
        }

        [Fact]
        public void Requests_TheAcceptedIsAFriendOnBothSides_TheRefusedGoes()
        {
            using var c = new Client(Server);
            var x = new Account(Server, Names.Unique("rx"));
            var y = new Account(Server, Names.Unique("ry"));
            c.Register(Names.Unique("me"));
            // Both requests go through the server, and x asks first, so the requests tab lists x
            // before y.
            x.Get("Amis?action=ajout&ami=" + DataStore.mySelf.id);
            y.Get("Amis?action=ajout&ami=" + DataStore.mySelf.id);
            c.Do(new[] { "click btnFriends", "click tabRequests" });
            Assert.True(c.Until(() => Pseudos(c, "requestRows").SequenceEqual(new[] { x.Pseudo, y.Pseudo })), c.Show());
            c.Frames(0.1);

            // Once the first row is accepted its buttons go, so the only btnRefuseFriend left
            // belongs to y's row.
            c.Do(new[] { "click btnAcceptFriend#1", "click btnRefuseFriend" });
            Transform rows = c.Find("requestRows").transform;
            Assert.Equal("Acceptée", rows.GetChild(0).Find("accepted").GetComponent<Text>().text);
            Assert.Equal("Refusée", rows.GetChild(1).Find("refused").GetComponent<Text>().text);
            Assert.Null(c.Find("btnAcceptFriend"));
            c.Frames(0.3);
            c.Do("click tabFriends");
            Assert.True(c.Until(() => Pseudos(c, "friendRows").SequenceEqual(new[] { x.Pseudo })), c.Show());
            // The friendship is checked on the server from both sides: x lists the client, and
            // after the refusal y's list is an empty JSON array.
            Assert.Contains(DataStore.mySelf.pseudo, x.Get("Amis?action=liste"));
            Assert.Equal("[]", y.Get("Amis?action=liste"));
            c.Do("click tabRequests");
            // Reopening the tab rebuilds it from the server, where no request is pending any more.
            Assert.True(c.Until(() => c.Find("requestRow(Clone)") == null));
        }

        [Fact]
        public void FriendList_TheAcceptedFriends_FilterKeepsThePseudosContainingIt_AnyCase()
        {
            using var c = new Client(Server);
            string me = Names.Unique("me");
            var kim = new Account(Server, Names.Unique("kim"));
            var lea = new Account(Server, Names.Unique("lea"));
            c.Register(me);
            // self logs in as the client's own account over HTTP, so friendships can be set up
            // without the UI.
            var self = new Account(Server, me, false);
            kim.Befriend(self);
            // kim asks the client and the client asks lea, so a friend is listed whichever side
            // sent the request.
            self.Befriend(lea);
            c.Do("click btnFriends");
            // The rows are sorted because the list order is not checked here; kim's pseudo sorts
            // before lea's.
            Assert.True(c.Until(() => Pseudos(c, "friendRows").OrderBy(p => p).SequenceEqual(new[] { kim.Pseudo, lea.Pseudo })), c.Show());

            // "KI" matches kim's lowercase pseudo, so the filter ignores case. It works on rows
            // already listed, so there is no wait.
            c.Do("type friendFilter KI");
            Assert.Equal(new[] { kim.Pseudo }, Pseudos(c, "friendRows"));
            c.Do("type friendFilter xyz");
            Assert.Empty(Pseudos(c, "friendRows"));
            c.Do("type friendFilter ");
            Assert.Equal(2, Pseudos(c, "friendRows").Length);
        }

        [Fact]
        public void ChallengeToAFriend_EachCountsOnTheBadge_TheOpenOneIsInTheChallengesTab()
        {
            using var c = new Client(Server);
            using var p = new Peer(Server);
            string me = Names.Unique("df"), other = Names.Unique("df");
            TokenTests.Register(c, me, (p, other));
            new Account(Server, other, false).Befriend(new Account(Server, me, false));
            // With no challenge yet, the badge object does not exist at all.
            Assert.Null(c.Find("nbDefi"));

            // Each challenge opens the friends list, picks Défier on the friend, chooses the game
            // and creates the room, which reaches the client as a challenge.
            string[] challenge = { "click btnFriends", "wait 1", "click btnDefier", "click btnJdp", "click btnCreateGame", "wait 1" };
            p.Send(challenge);
            Assert.True(c.Until(() => c.Text("nbDefi/count") == "1"), c.Show());
            // The first room is left and closed before the second challenge, yet the badge goes
            // from 1 to 2.
            p.Send("click btnLeave", "wait 1", "click msgYes");
            p.Send(challenge);
            Assert.True(c.Until(() => c.Text("nbDefi/count") == "2"), c.Show());

            c.Do("click tabChallenges");
            // Only one room from other shows in the challenges tab, the one still open.
            Assert.True(c.Until(() => MainMenuManager.Instance.serversContainer.GetComponentsInChildren<Room>().Count(r => r.player.text == other) == 1), c.Show());

            // Défier, then the list closed: the room made from the header is public.
            p.Send("click btnLeave");
            Assert.True(p.ShowUntil("détruire la salle"), p.Errors);
            p.Send("click msgYes", "click btnFriends");
            Assert.True(p.ShowUntil("btnDefier"), p.Errors);
            // Closing the games and friends lists after Défier drops the challenge, so the room
            // made next goes to the public list.
            p.Send("click btnDefier", "click btnCloseGames", "click btnCloseFriends");
            p.Send(RoomTests.CreateRoom);
            c.Do("click tabPublic");
            Assert.True(c.Until(() => RoomTests.Row(other) is Bramevex.UI.UIRoomPublic), c.Show());
            // The public room does not count as a challenge, so the badge stays at 2.
            Assert.Equal("2", c.Text("nbDefi/count"));
        }

        [Fact]
        public void Chat_PublicToAll_FriendChannelToTheFriend_RoomToTheOpponent_LeavingClearsIt()
        {
            using var c = new Client(Server);
            using var p = new Peer(Server);
            string me = Names.Unique("ch"), other = Names.Unique("ch");
            TokenTests.Register(c, me, (p, other));
            new Account(Server, other, false).Befriend(new Account(Server, me, false));

            // Public: the peer's two messages make one line.
            p.Send("click btnChat", "type chatInput salut", "click btnSend", "type chatInput ca va", "click btnSend");
            c.Do("click btnChat");
            Assert.True(c.Until(() => Chat(c).SequenceEqual(new[] { other + ": salut\nca va" })), c.Show());
            c.Do(new[] { "type chatInput bonjour", "click btnSend" });
            // The client's own message shows at once with no wait, as a second line under its own
            // name.
            Assert.Equal(new[] { other + ": salut\nca va", me + ": bonjour" }, Chat(c));

            // Friend: nothing goes before a friend is chosen; the first to write becomes the friend.
            c.Do(new[] { "click tabChatFriend", "type chatInput perdu", "click btnSend" });
            Assert.Empty(Chat(c));
            p.Send("click btnCloseChat", "click btnFriends", "wait 1", "click btnChatFriend", "type chatInput psst", "click btnSend");
            Assert.True(c.Until(() => Chat(c).SequenceEqual(new[] { other + ": psst" })), c.Show());
            // The friend who wrote first becomes the client's chat friend, named in chatFriend.
            Assert.Equal(other, c.Text("chatFriend"));
            c.Do(new[] { "type chatInput oui", "click btnSend", "click tabChatPublic" });
            // Back on the public tab only the two public lines show.
            Assert.Equal(2, Chat(c).Length);
            // The friend tab's image turns CC grey once another tab is chosen.
            Assert.Equal(new Color32(0xCC, 0xCC, 0xCC, 255), (Color32)c.Find("tabChatFriend").GetComponent<Image>().color);
            Assert.True(p.ShowUntil("message \"oui\""));

            // Room: the peer's room, the client joins; leaving the lobby empties the room channel.
            p.Send("click btnCloseChat", "click btnCloseFriends", "click btnCreate", "click btnJdp", "click btnCreateGame");
            Room row = null;
            // row is set inside the polling lambda so the found room can be clicked afterwards.
            Assert.True(c.Until(() => (row = MainMenuManager.Instance.serversContainer.GetComponentsInChildren<Room>().FirstOrDefault(r => r.player.text == other)) != null), c.Show());
            c.Frames(0.1);
            // Clicking the row joins the peer's room, and btnReady appearing means the client is
            // in the lobby.
            Player.Program.Click(row.gameObject);
            Assert.True(c.Until(() => c.Find("btnReady") != null), c.Show());
            c.Do("click btnReady");
            Assert.True(p.ShowUntil("\"Commencer\""));
            p.Send("click btnLobbyChat", "type chatInput go", "click btnSend");
            c.Do("click btnLobbyChat");
            Assert.True(c.Until(() => Chat(c).SequenceEqual(new[] { other + ": go" })), c.Show());
            c.Do(new[] { "click btnCloseChat", "click btnLeave" });
            // The client leaving the lobby cancels the match, and a message says so.
            Assert.True(c.Until(() => c.Text("msgText") == "Le match a été annulé."));
            c.Do(new[] { "click msgYes", "click btnChat", "click tabChatRoom" });
            Assert.Empty(Chat(c));
            Assert.Null(c.Find("btnLobbyChat"));
        }

        [Fact]
        public void Notifications_ShownAfterLoginThenEvery10s_OkMarksOneRead()
        {
            using var c = new Client(Server);
            var me = new Account(Server, Names.Unique("nt"));
            var x = new Account(Server, Names.Unique("nx"));
            x.Get("Amis?action=ajout&ami=" + me.Id);
            // me was created over HTTP, so the client logs in instead of registering. x's request
            // was sent before that login.
            c.Login(Names.Mail(me.Pseudo));
            c.Do("click btnNotifs");
            Assert.True(c.Until(() => c.Text("notifText") == x.Pseudo + " vous a envoyé une demande d'ami."), c.Show());
            c.Do("click btnRead");
            // Marking the only notification read removes its text.
            Assert.Null(c.Find("notifText"));

            var y = new Account(Server, Names.Unique("ny"));
            y.Get("Amis?action=ajout&ami=" + me.Id);
            // A request sent after login shows only at a later periodic check; the wait of 12 is
            // longer than the 10-second period in the test name.
            Assert.True(c.Until(() => c.Text("notifText") != null, 12), c.Show());
            Assert.Equal(y.Pseudo + " vous a envoyé une demande d'ami.", c.Text("notifText"));
            // Only y's notification is listed; x's, already read, does not come back.
            Assert.Single(c.Find("notifRows").GetComponentsInChildren<UINotification>());
        }
    }
}
