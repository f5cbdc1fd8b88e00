// The rules the game rests on: room values, named parameters, JSON arrays and the creation form.
using System;
using System.Collections.Generic;
using System.Linq;
using Bramevex.Core;
using Bramevex.Management.Game;
using Bramevex.Management.Net;
using Bramevex.UI;
using Bramevex.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Bramevex.Tests
{
    /// <summary>
    /// Checks the game's value rules directly, without the network, on DefiInfo's derived values,
    /// GameJDP's named parameters and JsonHelper's wrapped arrays. The last test builds the menu's
    /// creation form through a Client and reads the request messages each property row gives. It
    /// ties the form's defaults and controls to the keys that GetNamedParams lists. Conf.commission
    /// is static, so the test that changes it puts the old value back.
    /// </summary>
    [Collection("server")]
    public class RulesTests
    {
        public RulesTests(ServerFixture server)
        {
            Server = server;
        }

        readonly ServerFixture Server;

        [Theory]
        [InlineData(100, 50, 10, 135)]
        [InlineData(10.25, 3.3, 5, 12.87)]
        public void Win_IsBothStakesLessTheCommissionRounded(double min, double max, double commission, double win)
        {
            // Keeping the previous commission and restoring it in finally stops this theory from
            // changing Win for tests that run later.
            double before = Conf.commission;
            Conf.commission = commission;
            try
            {
                // Worked cases: (100 + 50) less 10% is 135. (10.25 + 3.3) = 13.55, and 13.55 less
                // 5% is 12.8725, which rounds to 12.87.
                Assert.Equal(win, new DefiInfo { misemin = min, misemax = max }.Win);
            }
            finally
            {
                Conf.commission = before;
            }
        }

        [Fact]
        public void DefiInfo_ShowsIdGridAndLobbyDetails()
        {
            var d = new DefiInfo
            {
                id = "DEF000012", pseudo1 = "Rabe", surface = "20x20", inactivite = 30,
                pointgagnant1 = 5, pointgagnant2 = 6, misemin = 100, misemax = 2.5,
            };
            // SharpID swaps the id's DEF prefix for #. GetSurfaceNumber reads the side of an NxN
            // surface. Equality compares ids only.
            Assert.Equal("#000012", d.SharpID);
            Assert.Equal(20, d.GetSurfaceNumber());
            Assert.True(d.Equals(new DefiInfo { id = "DEF000012" }));
            Assert.False(d.Equals(new DefiInfo { id = "DEF000013" }));

            // The details keep a fixed key order. The second player shows as "..." until pseudo2
            // is set, stakes are given with two decimals, and time has an s suffix.
            XDictionary<string, object> details = d.DictionnaryDetails();
            Assert.Equal(new[] { "Joueurs", "Mises en jetons", "Temps", "Points gagnants", "Taille de la grille" }, details._Keys);
            Assert.Equal(new[] { "Rabe", "..." }, details["Joueurs"]);
            Assert.Equal(new[] { "100.00", "2.50" }, details["Mises en jetons"]);
            Assert.Equal("30s", details["Temps"]);
            Assert.Equal(new[] { "5", "6" }, details["Points gagnants"]);
            Assert.Equal("20x20", details["Taille de la grille"]);
            d.pseudo2 = "Koto";
            Assert.Equal(new[] { "Rabe", "Koto" }, d.DictionnaryDetails()["Joueurs"]);
        }

        [Fact]
        public void GetNamedParams_ListsGameJdpPropertiesInOrderWithValues()
        {
            XDictionary<string, object> namedParams = new GameJDP { surface = "30x30", mise = 4 }.GetNamedParams();
            Assert.Equal(new[] { "pointavance", "pointgagnant", "surface", "jeu", "mise", "temps" }, namedParams._Keys);
            Assert.Equal(6, namedParams.Count);
            // Unset fields come out as 0. jeu comes from the instance, and mise comes back as the
            // double 4.0.
            Assert.Equal(new object[] { 0, 0, "30x30", "JEU000001", 4.0, 0 }, namedParams._Keys.Select(k => namedParams[k]));

            // Assigning an existing key replaces its value in place, so the count and the key's
            // position stay the same.
            namedParams["surface"] = "5x5";
            Assert.Equal(6, namedParams.Count);
            Assert.Equal("surface", namedParams._Keys[2]);
            Assert.Equal("5x5", namedParams["surface"]);
        }

        [Fact]
        public void JsonHelper_WrapsArraysBothWays()
        {
            var sent = new List<WSMessage> { new WSMessage("mise1", "5"), new WSMessage("x", 3.5f) };
            string json = JsonHelper.ToJson(sent);
            // Each WSMessage value is stored as a string, so the float 3.5 is written as "3.5",
            // and the list is wrapped in an Items object.
            Assert.Equal("{\"Items\":[{\"key\":\"mise1\",\"value\":\"5\"},{\"key\":\"x\",\"value\":\"3.5\"}]}", json);

            // Cuts the wrapper off both ends to leave the bare JSON array.
            string bare = json.Substring("{\"Items\":".Length, json.Length - "{\"Items\":".Length - 1);
            // The ToArray extension and WSObject's key indexer both read a bare array, which
            // JsonUtility.FromJson refuses with an ArgumentException.
            WSMessage[] back = bare.ToArray<WSMessage>();
            Assert.Equal(new[] { "mise1:5", "x:3.5" }, back.Select(m => m.key + ":" + m.value));
            Assert.Equal("3.5", new WSObject { message = bare }["x"]);
            Assert.Throws<ArgumentException>(() => JsonUtility.FromJson<WSMessage[]>(bare));
        }

        /// <summary>The creation form of the menu, as MainMenuManager.showCreationPanel fills it for GameJDP.</summary>
        [Fact]
        public void CreationForm_RowsGiveTheRequestMessagesOfEachPropertyType()
        {
            using var c = new Client(Server);
            MainMenuManager.Instance.showCreationPanel();
            c.Frames(0.05);
            // Includes inactive rows, so the hidden jeu row is counted and still sends its value.
            UIProperty[] rows = MainMenuManager.Instance.panelCreateJDP.GetComponentsInChildren<UIProperty>(true);
            // Only selected rows add messages. The keys come out numbered 1 and 2 for MULTIPLE
            // rows and bare for SINGLE ones.
            Dictionary<string, string> Messages() => rows.Where(r => r.Selected).SelectMany(r => r.GetRequestMessages()).ToDictionary(m => m.key, m => m.value);

            var expected = new Dictionary<string, string>
            {
                ["pointavance1"] = "0", ["pointavance2"] = "0",   // NONE MULTIPLE: the declared value twice
                ["pointgagnant1"] = "5", ["pointgagnant2"] = "5", // MIN_MAX MULTIPLE: 0 - 1 clamped to min 5
                ["surface"] = "5x5",                              // RADIO: the first value
                ["jeu"] = "JEU000001",                            // NONE SINGLE: the instance's value
                ["mise1"] = "10", ["mise2"] = "10",               // INPUT MULTIPLE: what the fields hold
                ["temps"] = "15",                                 // MIN_MAX SINGLE: clamped to min 15
            };
            Assert.Equal(expected, Messages());
            // The six selected rows match the six keys that GetNamedParams gives for GameJDP.
            Assert.Equal(6, rows.Count(r => r.Selected));
            Assert.Null(c.Find("panelCreateJDP/jeu"));             // not shown
            Assert.Equal("15", c.Text("panelCreateJDP/temps/mm0/value"));

            c.Do("type panelCreateJDP/mise/in2 25");
            c.Do("click panelCreateJDP/temps/mm0/plus");
            // After two clicks on mm2's plus, pointgagnant2 is 6 while pointgagnant1 stays 5, so
            // each min-max control sets only its own value.
            c.Do("click panelCreateJDP/pointgagnant/mm2/plus");
            c.Do("click panelCreateJDP/pointgagnant/mm2/plus");
            c.Do("click panelCreateJDP/surface/r2");
            expected["mise2"] = "25";
            expected["temps"] = "30";
            expected["pointgagnant2"] = "6";
            expected["surface"] = "30x30";
            Assert.Equal(expected, Messages());
            Assert.Equal("30", c.Text("panelCreateJDP/temps/mm0/value"));
            // The chosen radio takes the row's on colour and the others take off.
            Assert.True(c.Find("panelCreateJDP/surface/r2").GetComponent<Image>().color == rows[0].on);
            Assert.True(c.Find("panelCreateJDP/surface/r0").GetComponent<Image>().color == rows[0].off);
        }
    }
}
