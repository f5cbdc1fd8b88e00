// What the tests share: the server stand-in started once in-process, a player driven
// in-process (Client) and a second player as its own process (Peer).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Bramevex.Core;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bramevex.Tests
{
    /// <summary>A server stand-in on a free port of 127.0.0.1.</summary>
    public sealed class Server : IDisposable
    {
        /// <summary>
        /// Started by GameServer.Start on port 0, which lets the system pick a free port; Url is
        /// read back from App.Urls.
        /// </summary>
        public readonly WebApplication App;
        public readonly string Url;

        /// <summary>
        /// settings go straight to GameServer.Start; ServerFixture passes none.
        /// </summary>
        public Server(IDictionary<string, string> settings = null)
        {
            App = Bramevex.Server.GameServer.Start("http://127.0.0.1:0", settings);
            Url = App.Urls.First();
        }

        /// <summary>
        /// Blocks until the server has stopped.
        /// </summary>
        public void Dispose() => App.StopAsync().GetAwaiter().GetResult();
    }

    /// <summary>The server every test of the run shares (default settings).</summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// The one server of the run, created with the fixture and stopped with it.
        /// </summary>
        public readonly Server Main;
        public string Url => Main.Url;

        public ServerFixture()
        {
            // Invariant culture for threads started later and, on the next line, for this thread,
            // so texts like "90.00" and parsed numbers never depend on the machine's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Main = new Server();
        }

        public void Dispose() => Main.Dispose();
    }

    /// <summary>
    /// Binds ServerFixture to the "server" collection: xUnit makes one instance for every class in
    /// it and disposes it after the last test.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    public static class Names
    {
        /// <summary>
        /// Shared by all calls and incremented with Interlocked, so no two calls get the same
        /// number; the third call of Unique("gm") gives "gm3" followed by four hex digits.
        /// </summary>
        static int s_Count;

        /// <summary>A pseudo unique to the run: prefix, counter, a short random part.</summary>
        public static string Unique(string prefix = "p") => prefix + Interlocked.Increment(ref s_Count) + Guid.NewGuid().ToString("N").Substring(0, 4);

        /// <summary>
        /// The address is derived from the pseudo alone, so tests can rebuild it when needed.
        /// </summary>
        public static string Mail(string pseudo) => pseudo + "@test.mg";

        public const string Pwd = "secret1";

        /// <summary>
        /// The commands follow the order the screen needs: the password is typed twice and the
        /// condition box is ticked before btnRegister.
        /// </summary>
        public static string[] RegisterForm(string pseudo, string mail, string pwd) => new[]
        {
            "click btnToRegister", "type regNom Rabe", "type regPrenom Koto", "type regPseudo " + pseudo,
            "type regEmail " + mail, "type regPwd " + pwd, "type regPwd2 " + pwd, "type regTel1 0340000000",
            "type regAdresse Antananarivo", "click acceptCondition", "click btnRegister",
        };

        /// <summary>
        /// Mail and password are typed, then btnLogin is clicked.
        /// </summary>
        public static string[] LoginForm(string mail, string pwd) => new[] { "type loginEmail " + mail, "type loginPwd " + pwd, "click btnLogin" };
    }

    /// <summary>
    /// The game in this process: fresh statics and data folder, the Player's scenes, frames in real
    /// time. scene null loads nothing (tests that build their objects by hand).
    /// </summary>
    public sealed class Client : IDisposable
    {
        /// <summary>
        /// Each Client has a folder of its own, handed to Program.Configure and deleted by Dispose.
        /// </summary>
        public readonly string Data = Path.Combine(Path.GetTempPath(), "bramevex-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Real time since construction, from which the frame deltas are taken.
        /// </summary>
        readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Stopwatch time of the previous frame; it starts at zero, so the first delta is the time
        /// since construction.
        /// </summary>
        double last;

        public Client(ServerFixture server, string scene = "MainMenu") : this(server.Url, scene)
        {
        }

        /// <summary>
        /// Resets the statics that would otherwise carry over from the previous test in this
        /// process, then Configure points the Player at the server and the data folder.
        /// </summary>
        public Client(string url, string scene = "MainMenu")
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Host.Reset();
            DataStore.clearData();
            DataStore.opponent = new Joueur();
            DataStore.COIN = 0;
            DataStore.isHost = DataStore.isGuestJoin = DataStore.isSpectator = false;
            DataStore.lastState = DataStore.GameState.MENU;
            Conf.cookie = null;
            Conf.commission = Conf.IAPPpari = 0;
            Bramevex.Management.Game.MainMenuManager.nbDefi = 0;
            Player.Program.Configure(url, Data);
            // With scene null the client is configured, but nothing is loaded and no frame runs.
            if (scene == null)
                return;
            Player.Program.RegisterScenes();
            SceneManager.LoadScene(scene);
            // At least three frames and at least 50 ms, so the loaded scene's objects have
            // started.
            Run(0.05, 3);
        }

        public void Frame()
        {
            // The delta is real time since the last frame, at least 0.001 s: 15 ms elapsed gives
            // 0.015.
            double now = clock.Elapsed.TotalSeconds;
            Host.Frame((float)Math.Max(now - last, 0.001));
            last = now;
            // The 10 ms sleep lets real time pass between frames, so animations and server replies
            // move on.
            Thread.Sleep(10);
        }

        void Run(double seconds, int minFrames)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            // Runs until minFrames frames are done and the time is up: Run(0, 3) makes exactly
            // three frames, while Run(1, 1) makes about a second of them.
            for (int n = 0; n < minFrames || clock.Elapsed.TotalSeconds < end; n++)
                Frame();
        }

        /// <summary>
        /// At least one frame, even for a span of zero.
        /// </summary>
        public void Frames(double seconds) => Run(seconds, 1);

        /// <summary>
        /// The condition is tested before each frame, so one that already holds returns true with
        /// no frame; false comes after timeoutSeconds of real time.
        /// </summary>
        public bool Until(Func<bool> condition, double timeoutSeconds = 10)
        {
            double end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > end)
                    return false;
                Frame();
            }
            return true;
        }

        /// <summary>Runs a Player command, then frames for its wait; a command that fails throws.</summary>
        public void Do(string command)
        {
            double wait = 0;
            // Execute's console output is captured and its wait is read, for example 0.4 for "wait
            // 0.4".
            string said = Capture(() => Player.Program.Execute(command, out wait));
            // Any "error: " in that output fails the test with the command and its text.
            if (said.Contains("error: "))
                throw new InvalidOperationException(command + ": " + said.Trim());
            // Frames for the command's wait, and at least three even when the wait is zero.
            Run(wait, 3);
        }

        public void Do(IEnumerable<string> commands)
        {
            // Each command runs its own frames before the next one is sent.
            foreach (string c in commands)
                Do(c);
        }

        /// <summary>
        /// Lookup by name or slash path, such as "prop0/v1/value", is left to Player.Program.Find.
        /// </summary>
        public GameObject Find(string name) => Player.Program.Find(name);

        /// <summary>The Text on the active object name, or its first child Text; null when not shown.</summary>
        public string Text(string name)
        {
            GameObject go = Find(name);
            if (!go)
                return null;
            // The object's own Text first, then the first Text below it.
            Text t = go.GetComponent<Text>() ?? go.GetComponentInChildren<Text>();
            // Null when the object is absent or has no Text, so conditions can compare the result
            // with null.
            return t ? t.text : null;
        }

        /// <summary>
        /// Whatever Program.Show prints, returned as a string.
        /// </summary>
        public string Show() => Capture(Player.Program.Show);

        static string Capture(Action action)
        {
            // Console.Out is swapped for the call and restored in finally, even when action
            // throws.
            TextWriter out0 = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { action(); }
            finally { Console.SetOut(out0); }
            return sw.ToString();
        }

        /// <summary>Signs up through the registration form, then logs in; returns the mail.</summary>
        public string Register(string pseudo, string pwd = Names.Pwd)
        {
            string mail = Names.Mail(pseudo);
            Do(Names.RegisterForm(pseudo, mail, pwd));
            // Fails unless a message box appears within the default 10 s and its title is exactly
            // "Inscription validée".
            if (!Until(() => Text("msgTitle") != null) || Text("msgTitle") != "Inscription validée")
                throw new InvalidOperationException("registration of " + pseudo + " failed:\n" + Show());
            Do("click msgYes");
            Login(mail, pwd);
            return mail;
        }

        /// <summary>Logs in through the login panel and waits for the room list.</summary>
        public void Login(string mail, string pwd = Names.Pwd)
        {
            Do(Names.LoginForm(mail, pwd));
            // The room list panel must be present and the in-progress overlay gone.
            if (!Until(() => Find("panelServers") != null && Find("inProgress") == null))
                throw new InvalidOperationException("no room list after login of " + mail + ":\n" + Show());
        }

        public void Dispose()
        {
            // Resets the host before removing the data folder; a folder that cannot be deleted is
            // left in place.
            Host.Reset();
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }

    /// <summary>A second player: the Player program in its own process, fed commands on stdin.</summary>
    public sealed class Peer : IDisposable
    {
        /// <summary>
        /// The Player runs as its own process, with stdin, stdout and stderr redirected.
        /// </summary>
        readonly Process process;
        /// <summary>
        /// Filled from the output events, which arrive on other threads, hence the locks.
        /// </summary>
        readonly StringBuilder output = new StringBuilder(), errors = new StringBuilder();
        public readonly string Data = Path.Combine(Path.GetTempPath(), "bramevex-peer-" + Guid.NewGuid().ToString("N"));

        public Peer(ServerFixture server, params string[] args) : this(server.Url, args)
        {
        }

        public Peer(string url, params string[] args)
        {
            // Uses the dotnet host from DOTNET_HOST_PATH when it is set, and "dotnet" from the
            // path otherwise.
            string dotnet = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";
            var psi = new ProcessStartInfo(dotnet)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                UseShellExecute = false,
            };
            // Player.dll from the test's output folder, with the server URL, a data folder of its
            // own and any extra arguments.
            foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--server", url, "--data", Data }.Concat(args))
                psi.ArgumentList.Add(a);
            process = Process.Start(psi);
            // Each line is stored with a '\n', which Show's searches for "> show\n" and "> wait
            // 0\n" depend on.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Append(e.Data).Append('\n'); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errors) errors.Append(e.Data).Append('\n'); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public string Output { get { lock (output) return output.ToString(); } }
        public string Errors { get { lock (errors) return errors.ToString(); } }

        /// <summary>
        /// Each command is one stdin line; the flush sends them all at once.
        /// </summary>
        public void Send(params string[] commands)
        {
            foreach (string c in commands)
                process.StandardInput.WriteLine(c);
            process.StandardInput.Flush();
        }

        /// <summary>
        /// Searches all output so far, so text printed before the call also counts.
        /// </summary>
        public bool WaitFor(string text, double timeout = 10) => Poll(() => Output.Contains(text), timeout);

        /// <summary>
        /// Checks every 20 ms until condition holds or timeout seconds pass.
        /// </summary>
        static bool Poll(Func<bool> condition, double timeout)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > timeout)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>What the peer's show prints now.</summary>
        public string Show()
        {
            // The output length before sending, so only the answer to these commands is searched.
            int mark = Output.Length;
            // "wait 0" after "show" marks where the show output ends.
            Send("show", "wait 0");
            string tail = null;
            // Waits for the echo "> wait 0" after the mark; a peer that does not answer within 10
            // s throws with its output and stderr.
            if (!Poll(() => (tail = Output.Substring(mark)).Contains("> wait 0\n"), 10))
                throw new InvalidOperationException("the peer did not answer show:\n" + Output.Substring(mark) + Errors);
            // 7 is the length of "> show\n", so start is the first character after that echo; the
            // result runs up to "> wait 0\n".
            int start = tail.IndexOf("> show\n", StringComparison.Ordinal) + 7;
            return tail.Substring(start, tail.IndexOf("> wait 0\n", start, StringComparison.Ordinal) - start);
        }

        /// <summary>Polls show until it contains text.</summary>
        public bool ShowUntil(string text, double timeout = 10)
        {
            // Each poll sends a fresh show and waits for its answer.
            return Poll(() => Show().Contains(text), timeout);
        }

        /// <summary>Signs up and logs in through the screens; returns the mail.</summary>
        public string Register(string pseudo, string pwd = Names.Pwd)
        {
            string mail = Names.Mail(pseudo);
            // The same steps as Client.Register, checked through the peer's show.
            Send(Names.RegisterForm(pseudo, mail, pwd));
            if (!ShowUntil("\"Inscription validée\""))
                throw new InvalidOperationException("peer registration of " + pseudo + " failed:\n" + Show());
            Send("click msgYes");
            Send(Names.LoginForm(mail, pwd));
            if (!ShowUntil("Button tabPublic"))
                throw new InvalidOperationException("no room list after peer login of " + mail + ":\n" + Show());
            return mail;
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    // Kills the whole process tree, then waits at most 5 s for it to exit.
                    process.Kill(true);
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException) { }
            process.Dispose();
            // The data folder is removed once the process is gone; a folder that cannot be deleted
            // is left in place.
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
