// The network classes against the server stand-in, in-process: WebUtil's session and WSManager's
// channels.
using System.Collections.Generic;
using System.Linq;
using Bramevex.Core;
using Bramevex.Management.Game;
using Bramevex.Management.Net;
using Bramevex.Util;
using UnityEngine;
using Xunit;
using ServerResponseType = Bramevex.Management.Net.WSManager.ServerResponseType;

namespace Bramevex.Tests
{
    /// <summary>
    /// Drives the real WebUtil and WSManager against the shared server fixture, pumping frames
    /// through the Client so their coroutines advance. Fetch is the one path for HTTP calls: it
    /// builds a WebUtil and waits for its result. Register and LoginBody build the bodies it sends.
    /// The tests check two things. Conf.cookie is set by login and sent only on session calls. A
    /// socket reply goes to a channel listener if one is registered, and otherwise is held until
    /// HandleData collects it once. The xUnit collection keeps these tests from running alongside
    /// other tests that share static state such as Conf.cookie and DataStore.
    /// </summary>
    [Collection("server")]
    public class NetTests
    {
        public NetTests(ServerFixture server)
        {
            Server = server;
        }

        readonly ServerFixture Server;

        /// <summary>
        /// Waits up to 20 for WebUtil to fill result, failing with the route name if nothing comes,
        /// then disposes it and returns the result read afterwards. When session is false, the call
        /// goes out without the cookie.
        /// </summary>
        static string Fetch(Client c, WSManager owner, string route, string data = null, bool session = true)
        {
            var web = new WebUtil(owner, route, data, session);
            Assert.True(c.Until(() => web.result != null, 20), route + " gave no reply");
            web.Dispose();
            return web.result;
        }

        /// <summary>
        /// Registration runs before any login, so it is sent without a session; the reply is the
        /// raw text, which the tests trim and compare with "true".
        /// </summary>
        static string Register(Client c, WSManager owner, string pseudo)
        {
            var user = new LoginManager.RegUser("Rabe", "Koto", pseudo, Names.Mail(pseudo), Names.Pwd, Names.Pwd, "1/1/2000", "0340000000", "", "M", "", "Tana", "130");
            return Fetch(c, owner, "InscriptionMobile", JsonUtility.ToJson(user), false);
        }

        static string LoginBody(string mail, string pwd) => "{'login':'" + mail + "', 'pwd':'" + pwd + "'}";

        [Fact]
        public void RegistrationThenLogin_KeepsTheSessionCookieAndReturnsThePlayer()
        {
            using var c = new Client(Server, null);
            var owner = new GameObject("net").AddComponent<WSManager>();
            string stem = Names.Unique("net"), me = stem + "a", other = stem + "b";
            // Both players share one stem, so the search further down can list exactly the second
            // player.
            Assert.Equal("true", Register(c, owner, me).Trim());
            Assert.Equal("true", Register(c, owner, other).Trim());
            // Registration alone must leave Conf.cookie null; only the login below sets it.
            Assert.Null(Conf.cookie);

            // A successful login answers with the player's JSON and stores the session cookie in
            // Conf.cookie as a side effect.
            Joueur j = JsonUtility.FromJson<Joueur>(Fetch(c, owner, "LoginMobile", LoginBody(Names.Mail(me), Names.Pwd), false));
            Assert.Equal(me, j.pseudo);
            Assert.Equal(Names.Mail(me), j.mail);
            Assert.StartsWith("JOU", j.id);
            string cookie = Conf.cookie;
            Assert.False(string.IsNullOrEmpty(cookie));

            // The cookie goes with session calls only: the search leaves out the player it names.
            Assert.Equal(new[] { other }, Fetch(c, owner, "GetListeJoueur?pseudo=" + stem).FromJsonArrayList<Joueur>().Select(p => p.pseudo));
            // The same search without the cookie returns an empty list rather than both players.
            Assert.Empty(Fetch(c, owner, "GetListeJoueur?pseudo=" + stem, null, false).FromJsonArrayList<Joueur>());

            // A refused login must not return the player's data and must leave the stored cookie
            // as it was.
            string wrong = Fetch(c, owner, "LoginMobile", LoginBody(Names.Mail(me), "wrong"), false);
            Assert.DoesNotContain(Names.Mail(me), wrong);
            Assert.Equal(cookie, Conf.cookie);
        }

        [Fact]
        public void Socket_HandsFramesToChannelListenersOrKeepsThemForHandleDataOnce()
        {
            using var c = new Client(Server, null);
            var ws = new GameObject("net").AddComponent<WSManager>();
            string pseudo = Names.Unique("ws");
            Assert.Equal("true", Register(c, ws, pseudo).Trim());
            // The socket code reads the logged-in player from DataStore.mySelf, so the login
            // result is stored there before Init.
            DataStore.mySelf = JsonUtility.FromJson<Joueur>(Fetch(c, ws, "LoginMobile", LoginBody(Names.Mail(pseudo), Names.Pwd), false));

            // Both coroutines run on the WSManager's own GameObject: Connect opens the socket, and
            // ListenWebSocket moves frames onto channels.
            ws.Init(DataStore.UniqueIdentifier);
            ws.StartCoroutine(ws.Connect());
            ws.StartCoroutine(ws.ListenWebSocket());
            var heard = new List<string>();
            void OnServer(WSObject data, string key) => heard.Add(key + "=" + data["coin"]);
            ws.AddListener(ServerResponseType.SERVER_RESPONSE, OnServer);
            // Gives Connect a few frames before the first send.
            c.Frames(0.1);
            ws.sendData(new WSObject { type = "setting.coin" });
            Assert.True(c.Until(() => heard.Count > 0, 20), "no server.coin");
            // The listener gets the key together with the data, so the reply to setting.coin
            // arrives as key coin with value 100.
            Assert.Equal(new[] { "coin=100" }, heard);

            // With no listener on its channel, the reply waits for HandleData, which gives it once.
            ws.RemoveListener(ServerResponseType.SERVER_RESPONSE, OnServer);
            ws.sendData(new WSObject { type = "lobby.IAPP" });
            var handled = new List<string>();
            // HandleData is polled inside Until on every frame because the reply may not have
            // arrived yet. The predicate stops as soon as the callback has run once.
            Assert.True(c.Until(() => { ws.HandleData("server.I", (data, key) => handled.Add(key + "=" + data["commission"])); return handled.Count > 0; }, 20), "no server.IAPP");
            // A second call finds nothing, so a held frame is handed out only once and handled
            // keeps a single entry.
            ws.HandleData("server.I", (data, key) => handled.Add("again"));
            Assert.Equal(new[] { "IAPP=10" }, handled);
            Assert.Single(heard);
        }
    }
}
