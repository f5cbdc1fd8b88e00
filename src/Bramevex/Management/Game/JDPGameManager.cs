/*
 * Game manager for the dot-placing game. It turns server keys into turn changes, dot placements,
 * winner displays and end-of-match timers. Player messages go through OnServerResponse, which
 * updates turn_of and names the player to move in the waiting label. Spectator messages go through
 * OnServerResponseSpectator, which colors dots by whether their owner is the lobby's first player.
 * The player handler's ending keys call SwitchTimerToEndGame and set isEnding, and ParseLine reads
 * the two endpoints of a winning line from a nested-array string.
 */
using Bramevex.Core;
using Bramevex.Management.Net;
using Bramevex.Util;
using System.Collections.Generic;
using UnityEngine;

namespace Bramevex.Management.Game
{
    public class JDPGameManager : GameManager
    {
        public JDPGameManager() { }
        public override void Start()
        {
            base.Start();
        }

        public override void OnGameLoadedSpectator()
        {
            base.OnGameLoadedSpectator();
            ui.InitializeUI(DataStore.Lobby.pseudo1, DataStore.Lobby.pseudo2, winnerPoint);
            // The label names the local player when it is their turn, and otherwise the other
            // lobby pseudo: pseudo2 for a host, pseudo1 for a guest.
            ui.waitFor(turn_of.Equals(DataStore.mySelf.id) ? DataStore.mySelf.pseudo : DataStore.isHost ? DataStore.Lobby.pseudo2 : DataStore.Lobby.pseudo1);
        }
        public override void OnServerResponse(WSObject data, string key)
        {
            base.OnServerResponse(data, key);
            bool isMine = false;
            switch (key)
            {
                case "firstturn":
                    // Only the local id is stored. Any other first player leaves turn_of empty,
                    // which IsMyTurn reads as the opponent's turn.
                    isMine = data.message.Equals(DataStore.mySelf.id);
                    turn_of = isMine ? DataStore.mySelf.id : string.Empty;
                    ui.waitFor(IsMyTurn ? DataStore.mySelf.pseudo : DataStore.isHost ? DataStore.Lobby.pseudo2 : DataStore.Lobby.pseudo1);
                    break;
                case "end":
                    isMine = data["winner"].Equals(DataStore.mySelf.id);
                    // Index 0 is the local player and 1 the opponent, the same convention used for
                    // dot and line owners on the board.
                    ui.setWinner(isMine ? 0 : 1, string.Empty);
                    // Coordinates arrive as separate x0, y0, x1, y1 fields and are parsed as
                    // integers, so a non-numeric value makes int.Parse throw.
                    Vector2 p0 = new Vector2(int.Parse(data["x0"]), int.Parse(data["y0"]));
                    Vector2 p1 = new Vector2(int.Parse(data["x1"]), int.Parse(data["y1"]));
                    BoardManager.Instance.placeLineOnBoard(isMine ? 0 : 1, p0, p1);
                    SwitchTimerToEndGame();
                    isEnding = true;
                    break;
                case "giveup.end":
                    isMine = data["winner"].Equals(DataStore.mySelf.id);
                    ui.setWinner(isMine ? 0 : 1, string.Empty);
                    SwitchTimerToEndGame();
                    isEnding = true;
                    break;
                case "timer.end":
                    isMine = data["winner"].Equals(DataStore.mySelf.id);
                    ui.setWinner(isMine ? 0 : 1, string.Empty);
                    SwitchTimerToEndGame();
                    isEnding = true;
                    break;
                case "timer":
                    // Each timer message shows the socket is alive, so it resets the lag counter
                    // and marks the match as playing.
                    timeOut = 0;
                    isPlaying = true;
                    ui.formatTime(int.Parse(KUtils.getValueMessage(data.GetMessages(), "timer")));
                    //Determine who have win by point
                    if (WinnerIndex != -1)
                    {
                        ui.setWinner(WinnerIndex, string.Empty);
                    }
                    break;
                case "dotPlaced":
                    PointMobile p = JsonUtility.FromJson<PointMobile>(data.message);
                    // The turn and waiting label are updated before the empty-x check, so a
                    // message without coordinates still passes the turn.
                    turn_of = p.turn;
                    ui.waitFor(IsMyTurn ? DataStore.mySelf.pseudo : DataStore.isHost ? DataStore.Lobby.pseudo2 : DataStore.Lobby.pseudo1);
                    if (string.IsNullOrEmpty(p.x.Trim()))
                    {
                        return;
                    }
                    Vector2 cell = new Vector2(int.Parse(p.x), int.Parse(p.y));
                    BoardManager.Instance.placeDotOnBoard(p.owner == DataStore.mySelf.id ? 0 : 1, cell);
                    break;
                case "par":
                    ui.setPar();
                    SwitchTimerToEndGame();
                    isEnding = true;
                    break;
                default: break;
            }
        }

        public override void OnServerResponseSpectator(WSObject data, string key)
        {
            switch (key)
            {
                case "dotSpectator":
                    PointMobile p = JsonUtility.FromJson<PointMobile>(data.message);
                    turn_of = p.turn;
                    if (string.IsNullOrEmpty(p.x.Trim()))
                    {
                        return;
                    }
                    Vector2 cell = new Vector2(int.Parse(p.x), int.Parse(p.y));
                    // Dots are attributed relative to the lobby's first player, since a spectator
                    // has no side of their own.
                    BoardManager.Instance.placeDotOnBoard(p.owner == DataStore.Lobby.idjoueur1 ? 0 : 1, cell);
                    break;
                case "winner":
                    ui.setWinner(-1, data["WINNER_NAME"]);
                    List<Vector2> points = ParseLine(data["points"]);
                    Logger.Log("NEED TO REFACT THIS LINE ABOVE");
                    // Draws the winning line with owner index 0 whatever the winner; the winner's
                    // name is shown separately.
                    BoardManager.Instance.placeLineOnBoard(0, points[0], points[1]);
                    SwitchTimerToEndGame();
                    break;
                case "DATA_BOARD":
                    print("Points: " + data["points"]);
                    // Replays every dot already on the board, one placement per stored entry.
                    DotStory[] dots = JsonHelper.ToArray<DotStory>(data["points"]);
                    Logger.Log("nombre de point déjà en place: " + dots.Length);
                    foreach (DotStory dot in dots)
                    {
                        BoardManager.Instance.placeDotOnBoard(dot.k == DataStore.Lobby.idjoueur1 ? 0 : 1, dot.Pos);
                    }
                    break;
                case "GET_OUT":
                    BackToMainMenu();
                    break;
            }
        }

        internal List<Vector2> ParseLine(string dots)
        {
            List<Vector2> points = new List<Vector2>();
            // Example: "[[1,2],[3,4]]" loses its outer brackets to become "1,2],[3,4", turns into
            // "1,2|3,4", and yields (1,2) and (3,4). Pairs beyond the second are ignored, and
            // fewer than two make pairs[1] throw.
            string[] pairs = dots.Replace("[[", string.Empty).Replace("]]", string.Empty).Replace("],[", "|").Split('|');

            string[] first = pairs[0].Split(',');
            string[] second = pairs[1].Split(',');
            Vector2 p0 = new Vector2(int.Parse(first[0]), int.Parse(first[1]));
            Vector2 p1 = new Vector2(int.Parse(second[0]), int.Parse(second[1]));

            points.Add(p0);
            points.Add(p1);
            return points;
        }

    }
}
