// The plain game-server stand-in of Bramevex (not a rebuild of the real server): the websocket,
// its frames (WSObject JSON), rooms, lobby, the dot game and spectators.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bramevex.Server
{
    /// <summary>One socket; frames go out in order through its queue.</summary>
    class Conn
    {
        public WebSocket Ws;
        public string Player;
        public readonly Channel<string> Out = Channel.CreateUnbounded<string>();
    }

    partial class Game
    {
        readonly List<Conn> conns = new List<Conn>();

        public async Task Run(WebSocket ws, string ident, CancellationToken aborted)
        {
            var c = new Conn { Ws = ws };
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(aborted, stopping))
            {
                lock (Gate)
                {
                    c.Player = Tie(ident);
                    conns.Add(c);
                }
                Task pump = Pump(c, cts.Token);
                var buffer = new byte[8192];
                var text = new MemoryStream();
                try
                {
                    while (ws.State == WebSocketState.Open)
                    {
                        WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), cts.Token);
                        if (r.MessageType == WebSocketMessageType.Close)
                            break;
                        text.Write(buffer, 0, r.Count);
                        if (!r.EndOfMessage)
                            continue;
                        string frame = Encoding.UTF8.GetString(text.ToArray());
                        text.SetLength(0);
                        try
                        {
                            JObject f = JObject.Parse(frame);
                            lock (Gate)
                                OnFrame(c, f);
                        }
                        catch (Exception e)
                        {
                            Console.Error.WriteLine("server stand-in: frame not handled: " + e.Message + " " + frame);
                        }
                    }
                }
                catch (Exception e) when (e is OperationCanceledException || e is WebSocketException)
                {
                }
                lock (Gate)
                    conns.Remove(c);
                c.Out.Writer.TryComplete();
                await pump;
                if (ws.State == WebSocketState.CloseReceived)
                    try { await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None); } catch (Exception) { }
            }
        }

        static async Task Pump(Conn c, CancellationToken ct)
        {
            try
            {
                await foreach (string s in c.Out.Reader.ReadAllAsync(ct))
                    await c.Ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(s)), WebSocketMessageType.Text, true, ct);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>"PLAYERID&amp;&amp;COOKIE": the player of the session cookie, else the id.</summary>
        string Tie(string ident)
        {
            string[] parts = (ident ?? string.Empty).Split(new[] { "&&" }, StringSplitOptions.None);
            if (parts.Length > 1)
            {
                string cookie = parts[1].Split(';')[0].Trim();
                if (cookie.StartsWith("JSESSIONID=", StringComparison.Ordinal))
                    cookie = cookie.Substring(11);
                Player p = BySession(cookie);
                if (p != null)
                    return p.id;
            }
            return P(parts[0])?.id;
        }

        // ---- sending
        void Post(Func<Conn, bool> to, string type, string message, string sender = "", string receiver = "", string name = "")
        {
            string f = Json(new { type, message = message ?? string.Empty, idjoueursender = sender ?? string.Empty, idjoueurreceiver = receiver ?? string.Empty, sendername = name ?? string.Empty });
            foreach (Conn c in conns.Where(to))
                c.Out.Writer.TryWrite(f);
        }
        void Send(string player, string type, string message, string sender = "", string receiver = "", string name = "")
        {
            Post(c => c.Player == player, type, message, sender, receiver, name);
        }
        void SendOthers(string player, string type, string message, string sender = "", string name = "")
        {
            Post(c => c.Player != null && c.Player != player, type, message, sender, string.Empty, name);
        }
        void Both(Match m, string type, string message)
        {
            Post(c => c.Player == m.idjoueur1 || c.Player == m.idjoueur2, type, message);
        }
        void Watchers(Match m, string type, string message)
        {
            Post(c => c.Player != null && m.Watchers.Contains(c.Player), type, message);
        }

        /// <summary>The messages of a client frame, {"Items":[{key,value}]} or a bare array.</summary>
        static Dictionary<string, string> ReadMsgs(string message)
        {
            var d = new Dictionary<string, string>();
            try
            {
                JToken t = JToken.Parse(message);
                foreach (JToken item in (t is JObject o ? o["Items"] : t) as JArray ?? new JArray())
                {
                    string k = (string)item["key"];
                    if (k != null && !d.ContainsKey(k) && item["value"] is JValue v)
                        d[k] = Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (JsonException)
            {
            }
            return d;
        }

        static string Str(JToken t)
        {
            return t == null || t.Type == JTokenType.Null ? string.Empty : t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None);
        }

        void OnFrame(Conn c, JObject f)
        {
            string type = Str(f["type"]), msg = Str(f["message"]), receiver = Str(f["idjoueurreceiver"]);
            if (type == "server.login")
            {
                string[] lp = msg.Split(new[] { ';' }, 2);
                Player p = lp.Length == 2 ? Find(lp[0].Trim(), lp[1]) : null;
                if (p != null)
                    c.Player = p.id;
                Post(x => x == c, p != null ? "server.logged" : "server.loggederoor", p != null ? Json(p) : "Login ou mot de passe incorrect");
                return;
            }
            Player me = P(c.Player);
            if (me == null)
                return;
            if (type.IndexOf("chat", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // ChatManager's chat.public, chat.friend and chat.room come back as server.chat.*:
                // to idjoueurreceiver when set, else to every other player.
                string relay = type.StartsWith("server.", StringComparison.Ordinal) ? type : "server." + type;
                if (receiver != string.Empty)
                    Send(receiver, relay, msg, me.id, receiver, me.pseudo);
                else
                    SendOthers(me.id, relay, msg, me.id, me.pseudo);
                return;
            }
            Dictionary<string, string> m = ReadMsgs(msg);
            switch (type)
            {
                case "setting.coin":
                    Send(me.id, "server.coin", Msgs("coin", Inv(me.Coin)));
                    break;
                case "lobby.IAPP":
                    Send(me.id, "server.IAPP", Msgs("commission", Inv(Commission)));
                    break;
                case "setting.mouvement":
                    Send(me.id, "server.mouvement", Json(me.Mvts));
                    break;
                case "server.roompublic":
                    Send(me.id, "server.roompublic", Json(rooms.Where(r => r.Target == null && !r.Started && r.idjoueur2 == string.Empty && r.idjoueur1 != me.id)));
                    break;
                case "lobby.create":
                    Create(me, m, receiver);
                    break;
                case "lobby.join":
                    Join(me, msg.Trim());
                    break;
                case "lobby.ready":
                    Ready(me, msg.Split(';')[0].Trim());
                    break;
                case "lobby.cancelmatch":
                    Cancel(me, msg.Trim());
                    break;
                case "game.loaded":
                    Loaded(me, msg.Trim());
                    break;
                case "game.dot":
                    Dot(me, m);
                    break;
                case "game.dot.giveup":
                    {
                        Match g = FindMatch(m.GetValueOrDefault("ID_MATCH")) ?? FindMatch(m.GetValueOrDefault("ID_DEFI"));
                        if (g != null && !g.Ended && (g.idjoueur1 == me.id || g.idjoueur2 == me.id))
                            End(g, Other(g, me.id), "game.giveup.end");
                        break;
                    }
                case "spectator.watch":
                    {
                        Match g = FindMatch(m.GetValueOrDefault("id"));
                        if (g == null || g.Ended)
                            break;
                        g.Watchers.Add(me.id);
                        Send(me.id, "spectator.watchnow", Msgs("j1", g.idjoueur1, "j2", g.idjoueur2, "nomJ1", P(g.idjoueur1).pseudo,
                            "nomJ2", P(g.idjoueur2).pseudo, "idMatch", g.id, "boardSize", g.Room.surface));
                        break;
                    }
                case "spectator.ASK_BOARD_DATA":
                    {
                        Match g = FindMatch(m.GetValueOrDefault("ID_MATCH"));
                        if (g == null)
                            break;
                        if (!g.Ended)
                            g.Watchers.Add(me.id);
                        string points = Json(g.Dots.Select(d => new { x = d.Key.Item1, y = d.Key.Item2, k = d.Value }));
                        Send(me.id, "spectator.DATA_BOARD", Msgs("points", points));
                        break;
                    }
                case "spectator.getOut":
                    FindMatch(m.GetValueOrDefault("id"))?.Watchers.Remove(me.id);
                    Send(me.id, "spectator.GET_OUT", "[]");
                    break;
            }
        }

        // ---- rooms and lobby
        public List<object> InProgress()
        {
            return matches.Where(g => !g.Ended).Select(g => (object)new
            {
                g.id, g.idconffinal, g.idjoueur1, g.idjoueur2, pseudoj1 = P(g.idjoueur1).pseudo,
                pseudoj2 = P(g.idjoueur2).pseudo, g.mise1, g.mise2, g.Room.idjeu
            }).ToList();
        }

        public string Challenges(Player me)
        {
            return Json(rooms.Where(r => r.Target == me.id && !r.Started && (r.idjoueur2 == string.Empty || r.idjoueur2 == me.id)));
        }

        string JoinError(Room r, Player p)
        {
            if (r == null || r.Started)
                return "Cette salle n'existe plus.";
            if (p == null)
                return "Joueur introuvable.";
            if (r.idjoueur1 == p.id)
                return "Vous ne pouvez pas rejoindre votre propre salle.";
            if (r.idjoueur2 != string.Empty && r.idjoueur2 != p.id)
                return "La salle est déjà complète.";
            if (r.Target != null && r.Target != p.id)
                return "Ce défi ne vous est pas destiné.";
            if (p.Coin < r.misemax)
                return "Solde insuffisant pour la mise de cette salle.";
            return null;
        }

        /// <summary>Match?action=rejoindre: OK and the player takes the guest's seat, or why not.</summary>
        public string JoinRoom(string id, string player)
        {
            Room r = rooms.Find(x => x.id == id);
            Player p = P(player);
            string error = JoinError(r, p);
            if (error != null)
                return error;
            r.idjoueur2 = p.id;
            r.pseudo2 = p.pseudo;
            return "OK";
        }

        void Create(Player me, Dictionary<string, string> m, string receiver)
        {
            string Get(string k, string def) { return m.TryGetValue(k, out string v) && !string.IsNullOrWhiteSpace(v) ? v.Trim() : def; }
            int Int(string k, int def, int min) { double d = Num(Get(k, string.Empty)); return double.IsNaN(d) || d < min ? def : (int)d; }
            double m1 = Num(Get("mise1", "0")), m2 = Num(Get("mise2", Get("mise1", "0")));
            string error = double.IsNaN(m1) || double.IsNaN(m2) || m1 < 0 || m2 < 0 ? "Mise invalide : saisissez un nombre de jetons positif."
                : m1 > me.Coin ? "Solde insuffisant : votre mise (" + Inv(m1) + " jetons) dépasse votre solde (" + Inv(me.Coin) + " jetons)."
                : rooms.Exists(r => r.idjoueur1 == me.id && !r.Started) ? "Vous avez déjà une salle ouverte : annulez-la avant d'en créer une autre."
                : null;
            if (error != null)
            {
                Send(me.id, "server.create.success", error);
                return;
            }
            string surface = Get("surface", "20x20");
            string[] wh = surface.Split('x');
            if (wh.Length != 2 || !int.TryParse(wh[0], out int size) || size < 3 || size > 100)
                surface = "20x20";
            string target = Get("idjoueur2", Get("defie", Get("ami", receiver)));
            if (P(target) == null || target == me.id)
                target = null;
            string jeu = Get("jeu", "JEU000001");
            int pg1 = Int("pointgagnant1", 5, 1);
            var room = new Room
            {
                id = NewId("DEF"), idconf = NewId("CNF"), idjeu = jeu.StartsWith("JEU") ? jeu : "JEU000001",
                idjoueur1 = me.id, pseudo1 = me.pseudo, surface = surface, inactivite = Int("temps", 15, 1),
                pointgagnant1 = pg1, pointgagnant2 = Int("pointgagnant2", pg1, 1), misemin = m1, misemax = m2, Target = target
            };
            rooms.Add(room);
            string json = Json(room);
            Send(me.id, "server.create.success", json);
            if (target == null)
                SendOthers(me.id, "room.CREATED", json, me.id, me.pseudo);
            else
            {
                Send(target, "server.defi", json, me.id, target, me.pseudo);
                Notify(target, me.pseudo + " vous a lancé un défi (" + room.id + ").");
            }
        }

        void Join(Player me, string id)
        {
            Room r = rooms.Find(x => x.id == id);
            if (r != null && r.idjoueur1 == me.id)
                return;
            if (r == null || r.idjoueur2 != me.id && JoinRoom(id, me.id) != "OK")
            {
                Send(me.id, "server.joinerror", id);
                return;
            }
            string msg = "attemptReady|{0}|" + r.id;
            Send(r.idjoueur1, "server.attemptReady", string.Format(msg, me.id), r.idjoueur1, me.id, me.pseudo);
            Send(me.id, "server.attemptReady", string.Format(msg, r.idjoueur1), me.id, r.idjoueur1, me.pseudo);
        }

        void Ready(Player me, string id)
        {
            Room r = rooms.Find(x => x.id == id && x.idjoueur1 == me.id) ?? rooms.Find(x => x.idjoueur1 == me.id && !x.Started);
            if (r == null || r.Started || r.idjoueur2 == string.Empty)
                return;
            r.Started = true;
            var g = new Match
            {
                id = NewId("MAT"), idjoueur1 = r.idjoueur1, idjoueur2 = r.idjoueur2, idconffinal = r.idconf, datematch = Today,
                mise1 = r.misemin, mise2 = r.misemax, currentplay = r.idjoueur1, Room = r
            };
            matches.Add(g);
            Both(g, "server.go", Json(g));
            if (r.Target == null)
                SendOthers(me.id, "room.DELETED", r.id);
        }

        void Cancel(Player me, string id)
        {
            Room r = rooms.Find(x => x.id == id && !x.Started) ?? rooms.Find(x => !x.Started && (x.idjoueur1 == me.id || x.idjoueur2 == me.id));
            if (r == null || r.idjoueur1 != me.id && r.idjoueur2 != me.id)
                Send(me.id, "server.cancelmatch", id);
            else if (r.idjoueur1 == me.id)
            {
                rooms.Remove(r);
                Post(c => c.Player == r.idjoueur1 || c.Player == r.idjoueur2 && r.idjoueur2 != string.Empty, "server.cancelmatch", r.id, me.id, r.idjoueur2, me.pseudo);
                if (r.Target == null)
                    SendOthers(me.id, "room.DELETED", r.id);
            }
            else
            {
                Post(c => c.Player == r.idjoueur1 || c.Player == r.idjoueur2, "server.quitmatch", r.id, me.id, r.idjoueur1, me.pseudo);
                r.idjoueur2 = r.pseudo2 = string.Empty;
            }
        }

        // ---- the dot game
        Match FindMatch(string id)
        {
            return string.IsNullOrEmpty(id) ? null : matches.FindLast(g => g.id == id || g.idconffinal == id || g.Room.id == id);
        }

        static string Other(Match g, string player)
        {
            return player == g.idjoueur1 ? g.idjoueur2 : g.idjoueur1;
        }

        void Loaded(Player me, string roomId)
        {
            Match g = matches.FindLast(x => !x.Ended && x.Room.id == roomId && (x.idjoueur1 == me.id || x.idjoueur2 == me.id));
            if (g == null || !g.Loaded.Add(me.id) || g.Loaded.Count < 2 || g.Running)
                return;
            g.Running = true;
            g.currentplay = g.idjoueur1;
            g.Deadline = DateTime.UtcNow.AddSeconds(g.Room.inactivite);
            Both(g, "game.firstturn", g.idjoueur1);
            Tick(g);
        }

        /// <summary>Each second: the seconds left for the move, or the end when none are left.</summary>
        void Tick(Match g)
        {
            int left = (int)Math.Ceiling((g.Deadline - DateTime.UtcNow).TotalSeconds);
            if (left <= 0)
                End(g, Other(g, g.currentplay), "game.timer.end");
            else
                Both(g, "game.timer", Msgs("timer", left.ToString()));
        }

        void Dot(Player me, Dictionary<string, string> m)
        {
            Match g = FindMatch(m.GetValueOrDefault("ID_MATCH")) ?? FindMatch(m.GetValueOrDefault("ID_DEFI"));
            double dx = Num(m.GetValueOrDefault("X")), dy = Num(m.GetValueOrDefault("Y"));
            if (g == null || !g.Running || g.currentplay != me.id || double.IsNaN(dx) || double.IsNaN(dy))
                return;
            int x = (int)Math.Round(dx), y = (int)Math.Round(dy), n = g.Room.Size;
            if (x < 0 || y < 0 || x >= n || y >= n || g.Dots.ContainsKey((x, y)))
                return;
            g.Dots[(x, y)] = me.id;
            int[] line = Line(g, x, y, me.id, me.id == g.idjoueur1 ? g.Room.pointgagnant1 : g.Room.pointgagnant2);
            g.currentplay = Other(g, me.id);
            g.Deadline = DateTime.UtcNow.AddSeconds(g.Room.inactivite);
            string point = Json(new { x = x.ToString(), y = y.ToString(), turn = g.currentplay, winner = line != null ? me.id : string.Empty, owner = me.id });
            Both(g, "game.dotPlaced", point);
            Watchers(g, "spectator.dotSpectator", point);
            if (line != null)
            {
                Watchers(g, "spectator.winner", Msgs("WINNER_NAME", me.pseudo, "points", "[[" + line[0] + "," + line[1] + "],[" + line[2] + "," + line[3] + "]]"));
                End(g, me.id, "game.end", "x0", line[0].ToString(), "y0", line[1].ToString(), "x1", line[2].ToString(), "y1", line[3].ToString());
            }
            else if (g.Dots.Count == n * n)
                End(g, null, "game.par");
            else
                Tick(g);
        }

        /// <summary>The ends of the run of the player's dots through (x, y) when it is need long.</summary>
        static int[] Line(Match g, int x, int y, string who, int need)
        {
            foreach ((int dx, int dy) in new[] { (1, 0), (0, 1), (1, 1), (1, -1) })
            {
                int ax = x, ay = y, bx = x, by = y;
                while (g.Dots.TryGetValue((ax - dx, ay - dy), out string o) && o == who) { ax -= dx; ay -= dy; }
                while (g.Dots.TryGetValue((bx + dx, by + dy), out string o) && o == who) { bx += dx; by += dy; }
                if (Math.Max(Math.Abs(bx - ax), Math.Abs(by - ay)) + 1 >= need)
                    return new[] { ax, ay, bx, by };
            }
            return null;
        }

        /// <summary>
        /// Ends the match (winner null: a draw, the stakes stay): the winner takes the win amount,
        /// each player's stake is debited, both hear the end and their new balance.
        /// </summary>
        void End(Match g, string winner, string type, params string[] more)
        {
            g.Ended = true;
            g.Running = false;
            rooms.Remove(g.Room);
            Both(g, type, winner == null ? "[]" : Msgs(new[] { "winner", winner }.Concat(more).ToArray()));
            if (type != "game.end")
                Watchers(g, "spectator.GET_OUT", "[]");
            if (winner != null)
            {
                string loser = Other(g, winner);
                Move(P(loser), "Mise " + g.id, loser == g.idjoueur1 ? g.mise1 : g.mise2, 0, g.id);
                Move(P(winner), "Mise " + g.id, winner == g.idjoueur1 ? g.mise1 : g.mise2, 0, g.id);
                Move(P(winner), "Gain " + g.id, 0, WinAmount(g.mise1, g.mise2), g.id);
            }
            foreach (string id in new[] { g.idjoueur1, g.idjoueur2 })
                Send(id, "server.coin", Msgs("coin", Inv(P(id).Coin)));
        }

        /// <summary>A MouvementJetonVue row, newest first.</summary>
        void Move(Player p, string what, double debit, double credit, string reference)
        {
            p.Coin += credit - debit;
            p.Mvts.Insert(0, new
            {
                id = NewId("MVT"), idjoueur = p.id, val = what, datemj = Today, heuremj = Hour, debit, credit,
                situation = p.Coin, refobject = reference, nomcompletjoueur = FullName(p)
            });
        }
    }
}
