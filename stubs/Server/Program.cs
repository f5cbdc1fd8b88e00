// The plain game-server stand-in of Bramevex (not a rebuild of the real server): ASP.NET Core on
// 127.0.0.1, HTTP routes and the websocket at /web on one port, everything in memory.
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
// Settings (command line --name value, or the dictionary given to GameServer.Start): version (1.0),
// maintenance (empty), balance (100 tokens for a new account), price (20 Ariary a token),
// commission (10 percent).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Bramevex.Server
{
    public static class GameServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public static void Main(string[] args)
        {
            var settings = new ConfigurationBuilder().AddCommandLine(args).Build().AsEnumerable()
                .Where(kv => kv.Value != null).ToDictionary(kv => kv.Key, kv => kv.Value);
            settings.TryGetValue("urls", out string url);
            var app = Start(url, settings);
            Console.WriteLine("Bramevex server stand-in listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }

        /// <summary>
        /// Builds and starts the stand-in on url (port 0 picks a free port: read app.Urls); the
        /// caller stops it with StopAsync.
        /// </summary>
        public static WebApplication Start(string url, IDictionary<string, string> settings = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = new[] { "--hostBuilder:reloadConfigOnChange=false" } });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(string.IsNullOrEmpty(url) ? DefaultUrl : url);
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(2));
            var app = builder.Build();
            var game = new Game(settings ?? new Dictionary<string, string>(), app.Lifetime.ApplicationStopping);
            app.Lifetime.ApplicationStopping.Register(game.Dispose);
            app.UseWebSockets();
            app.Run(ctx => Handle(ctx, game));
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static async Task Handle(HttpContext ctx, Game g)
        {
            // Paths may come as "//Name": only the name counts.
            string name = (ctx.Request.Path.Value ?? string.Empty).Trim('/');
            if (name.Equals("web", StringComparison.OrdinalIgnoreCase))
            {
                if (!ctx.WebSockets.IsWebSocketRequest)
                {
                    ctx.Response.StatusCode = 400;
                    return;
                }
                string ident = ctx.Request.Query["id"];
                if (string.IsNullOrEmpty(ident))
                    ident = Uri.UnescapeDataString(ctx.Request.QueryString.Value?.TrimStart('?') ?? string.Empty);
                using (var ws = await ctx.WebSockets.AcceptWebSocketAsync())
                    await g.Run(ws, ident, ctx.RequestAborted);
                return;
            }
            string body = string.Empty;
            if (HttpMethods.IsPost(ctx.Request.Method))
                using (var reader = new StreamReader(ctx.Request.Body))
                    body = await reader.ReadToEndAsync();
            string reply;
            lock (g.Gate)
                reply = Route(g, name.ToLowerInvariant(), ctx.Request.Query, body, ctx.Request.Cookies["JSESSIONID"], ctx.Response);
            if (reply == null)
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            await ctx.Response.WriteAsync(reply);
        }

        static string Route(Game g, string name, IQueryCollection q, string body, string cookie, HttpResponse res)
        {
            string a = q["action"];
            Player me = g.BySession(cookie);
            switch (name)
            {
                case "loginmobile":
                    {
                        JObject o;
                        try { o = JObject.Parse(body); } catch (Exception) { return "Requête invalide"; }
                        Player p = g.Find((string)o["login"], (string)o["pwd"]);
                        if (p == null)
                            return "Login ou mot de passe incorrect";
                        res.Cookies.Append("JSESSIONID", g.NewSession(p), new CookieOptions { Path = "/", HttpOnly = true });
                        return Game.Json(p);
                    }
                case "inscriptionmobile":
                    return g.Register(body);
                case "logoutmobile":
                    g.Logout(cookie);
                    return "OK";
                case "configuration":
                    return a == "apk_version" ? g.Version : a == "maitenance" ? g.Maintenance : null;
                case "sport":
                    return g.Sport(a);
                case "notification":
                    return a == "listeNotificationnonlu" ? g.Notifications((string)q["id"] ?? me?.id)
                        : a == "lireNotification" ? g.ReadNotification(q["id"]) : null;
                case "jeton":
                    if (a == "prix")
                        return Game.Inv(g.Price);
                    if (a == "acheter" || a == "vendre")
                        return g.TokenRequest(me, a, q["montant"], q["qtejeton"], q["pwd"], q["devise"]);
                    return a == "mouvement" && me != null ? Game.Json(me.Mvts) : null;
            }
            if (me == null)
                return name == "amis" || name == "match" || name == "parimatch" || name == "getlistejoueur" ? "[]" : null;
            switch (name + "." + a)
            {
                case "amis.liste": return g.Friends(me, "1", true);
                case "amis.listeDemande": return g.Friends(me, "0", false);
                case "amis.ajout": return g.AddFriend(me, q["ami"]);
                case "amis.accepter": return g.AnswerFriend(me, q["ami"], true);
                case "amis.refuser": return g.AnswerFriend(me, q["ami"], false);
                case "match.rechecherDefPrive": return g.Challenges(me);
                case "match.enCours": return Game.Json(g.InProgress());
                case "match.rejoindre": return g.JoinRoom(q["defi"], (string)q["idJ"] ?? me.id);
                case "parimatch.configurer":
                    return g.OfferBet(me, q["mise1"], q["mise2"], q["idMatch"], q["jeu"], q["idJoueur2"], q["idJoueurChoisi1"], q["idJoueurChoisi2"]);
                case "parimatch.listePariRecu": return g.BetsReceived(me);
                case "parimatch.accepter": return g.AnswerBet(me, q["pari"], "accepte");
                case "parimatch.refuser": return g.AnswerBet(me, q["pari"], "refuse");
            }
            return name == "getlistejoueur" ? g.SearchPlayers(me, q["pseudo"]) : null;
        }
    }
}
