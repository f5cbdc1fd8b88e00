// The account steps through the menu as a player uses it: start, registration, login (version,
// maintenance, token price, commission), remember me and automatic login, saved accounts, logout,
// socket login, profile and settings; then the login's own checks.
using System;
using System.Collections.Generic;
using Bramevex.Core;
using Bramevex.Management.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Bramevex.Tests
{
    /// <summary>
    /// xUnit runs the classes of the "server" collection one at a time and gives them its shared
    /// ServerFixture. The tests read and change static state such as PlayerPrefs, DataStore.mySelf,
    /// Conf and Host.QuitRequested, so running them in parallel would mix their results.
    /// </summary>
    [Collection("server")]
    public class AccountTests
    {
        public AccountTests(ServerFixture server)
        {
            Server = server;
        }

        readonly ServerFixture Server;
        /// <summary>
        /// Show prints these colours after a control. Pink marks a field the form refused, and Yes
        /// marks a settings button that is switched on, as the assertions below check.
        /// </summary>
        const string Pink = "#FF8B8B", Yes = "#85AF33";

        /// <summary>Waits for the message box holding text, then presses OK.</summary>
        static void Box(Client c, string text)
        {
            // Until polls the condition. The "?.Contains(text) == true" form counts a missing
            // msgText as not yet there instead of throwing. On failure the screen dump from Show
            // goes into the message.
            Assert.True(c.Until(() => c.Text("msgText")?.Contains(text) == true), "no box \"" + text + "\":\n" + c.Show());
            c.Do("click msgYes");
        }

        /// <summary>Signs up through the form and stays on the login panel; returns the mail.</summary>
        static string SignUp(Client c, string pseudo)
        {
            c.Do(Names.RegisterForm(pseudo, Names.Mail(pseudo), Names.Pwd));
            Box(c, "il ne reste plus qu'à se connecter");
            // The mail is derived from the pseudo the same way RegisterForm does it, so callers
            // can log in with the returned value.
            return Names.Mail(pseudo);
        }

        /// <summary>The program started again on the data folder of an earlier run.</summary>
        static Client Restart(string url, string data)
        {
            var c = new Client(url, null);
            // Configure comes after the Client is created and points the program at the earlier
            // data folder. The new start then sees what the earlier run saved, such as remember
            // me, the saved accounts and the settings.
            Player.Program.Configure(url, data);
            Load(c);
            return c;
        }

        /// <summary>Loads the menu and lets its Start run (the load ends frame 1).</summary>
        static void Load(Client c)
        {
            Player.Program.RegisterScenes();
            SceneManager.LoadScene("MainMenu");
            for (int i = 0; i < 3; i++)
                c.Frame();
        }

        [Fact]
        public void Start_ShowsTheLoginPanelWithTheSavedSoundSettings()
        {
            using var c = new Client(Server, null);
            // The pref says no sound while the static is forced to true, so the later false proves
            // Start read the saved setting instead of keeping the static.
            PlayerPrefs.SetInt("setting.sound", 0);
            SettingManager.sound = true;
            Load(c);
            Assert.NotNull(c.Find("panelLogin/btnLogin"));
            Assert.Null(c.Find("header"));
            Assert.False(SettingManager.sound);
            Assert.True(UnityEngine.Object.FindObjectOfType<AudioSource>().mute);
            Assert.Equal(1, PlayerPrefs.GetInt("setting.effect", 0)); // the defaults are written back
        }

        [Fact]
        public void Registration_ChecksTheFormThenCreatesTheAccount()
        {
            using var c = new Client(Server);
            string pseudo = Names.Unique("reg");
            c.Do("click btnToRegister");
            // 31/02 is no real date, so the field refuses it with the format message. 25/03 is
            // kept exactly as typed.
            c.Do("type regBirthDay 31/02/1995");
            Box(c, "format jour/mois/année");
            c.Do("type regBirthDay 25/03/1995");
            Assert.Contains("Input regBirthDay \"25/03/1995\"", c.Show());
            c.Do("click btnRegister");
            Box(c, "au moins ajouter un numéro de téléphone");
            // Name and address are still empty at this point, yet no field turns pink yet.
            Assert.DoesNotContain(Pink, c.Show()); // the phone is checked first
            c.Do("type regTel1 0340000000");
            c.Do("click btnRegister");
            Box(c, "remplir les champs vides (en rose)");
            Assert.Contains("Input regNom \"\" " + Pink, c.Show());
            Assert.Contains("Input regAdresse \"\" " + Pink, c.Show());

            var form = new List<string>(Names.RegisterForm(pseudo, Names.Mail(pseudo), Names.Pwd));
            // The panel is already open, and leaving out the conditions click leaves them
            // unaccepted. The full form must therefore fail only on the conditions, with no pink
            // field left.
            form.RemoveAll(x => x == "click btnToRegister" || x == "click acceptCondition");
            c.Do(form);
            Box(c, "accepter les conditions");
            Assert.DoesNotContain(Pink, c.Show());
            // "other1" has six characters, so the masked field shows six asterisks. The field
            // turns pink because it differs from the password.
            c.Do(new[] { "type regPwd2 other1", "click acceptCondition", "click btnRegister" });
            Box(c, "La vérification du mot de passe n'est pas valide.");
            Assert.Contains("Input regPwd2 \"******\" " + Pink, c.Show());
            c.Do(new[] { "type regPwd2 " + Names.Pwd, "click btnRegister" });
            // The success box is polled because it follows the server's reply. The login panel is
            // already shown behind it.
            Assert.True(c.Until(() => c.Text("msgTitle") == "Inscription validée"));
            Assert.NotNull(c.Find("panelLogin"));
            c.Do("click msgYes");

            // The mail gets an "x" prefix, so only the pseudo collides with the account made
            // above. The form then stays on the registration panel.
            c.Do(Names.RegisterForm(pseudo, "x" + Names.Mail(pseudo), Names.Pwd));
            Box(c, "Ce pseudo est déjà pris.");
            Assert.NotNull(c.Find("panelRegistration"));
        }

        [Fact]
        public void Login_RefusesEmptyFieldsAndWrongPassword_ThenSetsPriceCommissionAndShowsMaintenance()
        {
            // This test uses its own server with price, commission and maintenance set, so these
            // settings never reach the shared fixture used by other tests.
            using var s = new Server(new Dictionary<string, string> { ["price"] = "25", ["commission"] = "7.5", ["maintenance"] = "Coupure ce soir" });
            using var c = new Client(s.Url);
            // IAPP is reset first, so the later 25 proves the login set it.
            Conf.IAPP = 0;
            string mail = SignUp(c, Names.Unique("log"));
            c.Do("click btnLogin");
            Box(c, "Veuillez bien completer les champs");
            c.Do(Names.LoginForm(mail, "wrong"));
            Box(c, "mot de passe</i> valide");
            // A refused password leaves no player behind.
            Assert.Null(DataStore.mySelf);

            c.Do(Names.LoginForm(mail, Names.Pwd));
            Assert.True(c.Until(() => c.Text("msgText") == "Coupure ce soir"), c.Show());
            Assert.Equal("Information", c.Text("msgTitle"));
            // Polled, because the commission may arrive after the maintenance box is shown.
            Assert.True(c.Until(() => Conf.commission == 7.5));
            Assert.Equal(25, Conf.IAPP);
            Assert.Equal("100.00", c.Text("headerCoins"));
            Assert.NotNull(c.Find("panelServers/tabPublic"));
            Assert.Equal(mail, DataStore.mySelf.mail);
            c.Do("click msgYes");
            // Pressing OK on a maintenance box keeps the program running, unlike the version box
            // below.
            Assert.False(Host.QuitRequested);
        }

        [Fact]
        public void Login_OnAServerOfAnotherVersion_AsksForTheUpdateThenQuits()
        {
            using var s = new Server(new Dictionary<string, string> { ["version"] = "2.0" });
            using var c = new Client(s.Url);
            c.Register(Names.Unique("ver"));
            // The client reports itself as version 1.0, and the server asks for 2.0.
            Assert.Equal("Mise à jour requise", c.Text("msgTitle"));
            Assert.Contains("obsolète (1.0), la version 2.0 est requise", c.Text("msgText"));
            c.Do("click msgYes");
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void RememberMe_FillsTheFormOnTheNextStart_AndAutomaticLoginLogsInBySelf()
        {
            using var c = new Client(Server);
            string pseudo = Names.Unique("auto"), mail = SignUp(c, pseudo);
            c.Do("click rememberMe");
            c.Login(mail);

            using (var r = Restart(Server.Url, c.Data))
            {
                Assert.Contains("Toggle rememberMe [x]", r.Show());
                Assert.Equal(mail, r.Find("loginEmail").GetComponent<UnityEngine.UI.InputField>().text);
                Assert.Equal(Names.Pwd, r.Find("loginPwd").GetComponent<UnityEngine.UI.InputField>().text);
                // The frames give an automatic login time to happen. The missing header then shows
                // that remember me alone only fills the form.
                r.Frames(0.5);
                Assert.Null(r.Find("header")); // no automatic login yet
                r.Do("click btnLogin");
                Assert.True(r.Until(() => r.Find("panelServers") != null));
                r.Do("click btnSettings");
                // Automatic login is switched on in the second run. The third run, started on the
                // same folder, must log in without any click.
                r.Do("click authOn");
            }
            using var a = Restart(Server.Url, c.Data);
            Assert.True(a.Until(() => a.Text("headerPseudo") == pseudo), a.Show());
            Assert.NotNull(a.Find("panelServers"));
        }

        [Fact]
        public void SavedAccounts_ARememberedLoginIsListedOnceAndFillsThePassword_DeleteRemovesIt()
        {
            using var c = new Client(Server);
            string mail = SignUp(c, Names.Unique("acc"));
            c.Do("click rememberMe");
            c.Login(mail);
            // Saved accounts are a list of mails, each followed by ';'. The password is stored
            // under the mail as key, so one account gives "mail;".
            Assert.Equal(mail + ";", PlayerPrefs.GetString("players"));
            Assert.Equal(Names.Pwd, PlayerPrefs.GetString(mail));

            using var r = Restart(Server.Url, c.Data);
            // The password is typed before the mail. Typing a saved mail then overwrites the "x"
            // with the stored password.
            r.Do(new[] { "type loginPwd x", "type loginEmail " + mail });
            Assert.Equal(Names.Pwd, r.Find("loginPwd").GetComponent<UnityEngine.UI.InputField>().text);
            r.Login(mail);
            // Logging in again with a listed mail adds no second entry.
            Assert.Equal(mail + ";", PlayerPrefs.GetString("players"));
            r.Do("click btnSettings");
            Assert.Equal(mail, r.Text("accounts/accountMail"));
            Assert.Null(r.Find("accounts/account(Clone)#2"));
            r.Do("click btnDeleteAccount");
            Assert.Null(r.Find("accounts/account(Clone)"));
            Assert.Equal("", PlayerPrefs.GetString("players"));
            // Deleting the account empties the list and removes the stored password key as well.
            Assert.False(PlayerPrefs.HasKey(mail));
        }

        [Fact]
        public void Logout_AsksThenClearsTheSessionAndEndsTheProgram()
        {
            using var c = new Client(Server);
            c.Register(Names.Unique("out"));
            c.Do("click btnProfil");
            c.Do("click btnDisconnect");
            // Logout asks for confirmation first. The quit and the cleared player come only after
            // OK.
            Assert.Equal("SE DECONNECTER?", c.Text("msgTitle"));
            c.Do("click msgYes");
            Assert.True(c.Until(() => Host.QuitRequested));
            Assert.Null(DataStore.mySelf);
        }

        [Fact]
        public void SocketLogin_SetsThePlayerFromServerLogged_AndAWrongPasswordLeavesNone()
        {
            string pseudo = Names.Unique("sock"), mail;
            using (var c = new Client(Server))
            {
                mail = SignUp(c, pseudo);
                c.Do(new[] { "type loginEmail " + mail, "type loginPwd wrong", "click btnLoginSocket" });
                c.Frames(0.5);
                // mySelf exists after a refused socket login, but its pseudo stays null.
                Assert.Null(DataStore.mySelf.pseudo);
                c.Do(new[] { "type loginPwd " + Names.Pwd, "click btnLoginSocket" });
                Assert.True(c.Until(() => DataStore.mySelf.pseudo == pseudo));
                Assert.StartsWith("JOU", DataStore.mySelf.id);
                // The id must carry the JOU prefix and must be an id other than JOU000000.
                Assert.NotEqual("JOU000000", DataStore.mySelf.id);
                Assert.Equal(Joueur.Mode.PLAYER, DataStore.mySelf.mode);
            }

            // A normal login after a failed socket login gets its socket messages (the balance).
            using var n = new Client(Server);
            n.Do(new[] { "type loginEmail " + mail, "type loginPwd wrong", "click btnLoginSocket" });
            n.Frames(0.5);
            n.Login(mail);
            Assert.True(n.Until(() => n.Text("headerCoins") == "100.00"), n.Show());
        }

        [Fact]
        public void Profile_ShowsThePlayersDetails()
        {
            using var c = new Client(Server);
            string pseudo = Names.Unique("prof");
            c.Register(pseudo);
            c.Do("click btnProfil");
            // The id is shown after '#' without its first three characters, so an id "JOU123"
            // would show as "#123".
            Assert.Equal("#" + DataStore.mySelf.id.Substring(3), c.Text("profId"));
            // Every registered account gets the same name, first name and phone, so only the
            // pseudo and the mail vary between accounts.
            Assert.Equal("Rabe Koto " + pseudo + " " + Names.Mail(pseudo) + " 0340000000",
                string.Join(" ", c.Text("profNom"), c.Text("profPrenom"), c.Text("profPseudo"), c.Text("profMail"), c.Text("profTel")));
            // The birth date is today minus 22 years, shown with a two-digit day and a month
            // without a leading zero.
            Assert.Equal(DateTime.Today.AddYears(-22).ToString("dd/M/yyyy"), c.Text("profNaissance"));
        }

        [Fact]
        public void Settings_StaySwitchedAfterARestart_AndResetClearsThemAndQuits()
        {
            using var c = new Client(Server);
            string pseudo = Names.Unique("set"), mail = SignUp(c, pseudo);
            c.Do("click rememberMe");
            c.Login(mail);
            c.Do("click btnSettings");
            // Each button is clicked once. This turns sound and effects off, raises the quality,
            // and switches on the fingers option and automatic login.
            string[] on = { "sonsOff", "effetOff", "qualiteEleve", "fingers", "authOn" };
            foreach (string b in on)
                c.Do("click " + b);

            using var r = Restart(Server.Url, c.Data);
            // Automatic login was switched on, so the restarted program logs in by itself.
            Assert.True(r.Until(() => r.Text("headerPseudo") == pseudo));
            r.Do("click btnSettings");
            string show = r.Show();
            foreach (string b in on)
                Assert.Matches("Button " + b + " \"[^\"]*\" " + Yes, show);
            // Sound off shows as a muted AudioSource, and effects off as a false
            // SettingManager.effect.
            Assert.True(UnityEngine.Object.FindObjectOfType<AudioSource>().mute);
            Assert.False(SettingManager.effect);

            r.Do("click btnReset");
            // Reset asks first, so the program keeps running until OK is pressed.
            Assert.False(Host.QuitRequested);
            r.Do("click msgYes");
            Assert.True(Host.QuitRequested);
            // Reset removes the settings, the saved accounts and remember me together.
            Assert.False(PlayerPrefs.HasKey("setting.sound") || PlayerPrefs.HasKey("players") || PlayerPrefs.HasKey("remember_me"));
        }

        [Fact]
        public void Login_SendsTrimmedEscapedFields_AndRefusesAReplyForAnotherMail()
        {
            using var c = new Client(Server);
            // The password holds an apostrophe, a double quote and a backslash, all of which must
            // be escaped when the fields are sent.
            string pseudo = Names.Unique("esc"), mail = Names.Mail(pseudo), pwd = "l'a\"b\\c";
            c.Do(Names.RegisterForm(pseudo, mail, pwd));
            Box(c, "il ne reste plus qu'à se connecter");

            // Logging in by pseudo: the server answers with the player, whose mail differs.
            c.Do(Names.LoginForm(pseudo, pwd));
            Box(c, "Veuillez réessayer ultérieurement!");
            Assert.Null(Conf.cookie);
            // The reply is refused, so neither a cookie nor a player stays behind.
            Assert.Null(DataStore.mySelf);

            // The spaces around the mail and the password must be trimmed before sending, or this
            // login would fail.
            c.Login(" " + mail + " ", pwd + " ");
            Assert.Equal(pseudo, DataStore.mySelf.pseudo);
            Assert.NotNull(Conf.cookie);
        }
    }
}
