/*
 * Defines two small dot records and DataStore, an abstract class used only through its static
 * members. It holds the session's shared state: the local player, opponent, friends, lists of
 * challenges, matches and bets, the current lobby and match, and the coin balance. Any script may
 * read or replace these fields at any time. liberateMatchData drops only the lobby and match.
 * clearData resets most of this state and also static fields in PariManager, MainMenuManager,
 * Room, BoardManager and SettingManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Bramevex.UI;
using Bramevex.Core;
using Bramevex.Management.Game;
/// <summary>
/// Serializable dot with integer coordinates, a turn flag, a win flag and an owner string.
/// </summary>
[Serializable]
public class Dot
{
	public int  x;
	public int  y;
	public bool yourturn;
	public bool isWin;
	public string owner;
}
/// <summary>
/// Serializable history entry; Pos turns the integer x, y into a Vector2.
/// </summary>
[Serializable]
public class DotStory{
	public int x;
	public int y;
	public string k;
	public Vector2 Pos {    	get{ return new Vector2(x,y);          }    }
}
public abstract class DataStore
{
	public static Joueur mySelf;
	/// <summary>
	/// Starts as an empty Joueur, but clearData sets it to null, not back to a new Joueur.
	/// </summary>
	public static Joueur opponent = new Joueur();
	public static AmiVue defie = null;
	public static bool winner = false;
	public static bool isGuestJoin = false;
	public static bool isSpectator = false;
	public enum GameState{ MENU, GAME }
	public static GameState lastState = GameState.MENU;
	public static bool isHost = false;
	public static Joueur[] Players;
	public static AmiVue[] Friends;
	public static AmiVue[] Requests;
	public static List<DefiInfo> servers;
	public static List<VueMatch> encours;
	public static List<VuePari> paris;
	public static List<DefiInfo> challenges;
	public static DefiInfo Lobby;
	public static Match match;
    public static double COIN { get; set; }
	public static Surface[] Surfaces;
	public static Monnaie[] Devises;
	public static string pret1;
	public static string pret2;
	public static int PlayerConnected { get; set; }
	public static bool LobbyJoined { get; set; }
	/// <summary>
	/// True only when mySelf, Lobby and match are all non-null, which are the values Square reads
	/// when it sends a dot.
	/// </summary>
	public static bool isNotEmpty{get{ return mySelf != null && Lobby != null && match != null;}}
    /// <summary>
    /// Example: mySelf.id "12" and cookie "abc" give "12&amp;&amp;abc". It throws
    /// NullReferenceException when mySelf is null.
    /// </summary>
    public static string UniqueIdentifier { get { return mySelf.id + "&&" + Bramevex.Conf.cookie;} } 

    /// <summary>
    /// Keeps the player, friends and lists, so the next match can start without logging in again.
    /// </summary>
    public static void liberateMatchData()
	{
        Lobby = null;
        match = null;
    }

	/// <summary>
	/// Adds value to COIN, so a negative value lowers the balance.
	/// </summary>
	public static void increaseCoin(double value)
	{
		COIN += value;
	}


	/// <summary>
	/// Not reset here: COIN, isGuestJoin, isSpectator, isHost, lastState, PlayerConnected and
	/// LobbyJoined keep their values.
	/// </summary>
	public static void clearData()
    {
        mySelf = null;
        opponent = null;
        defie = null;
        Players = null;
        Friends = null;
        Requests = null;
        servers = null;
        encours = null;
        paris = null;
        Lobby = null;
        match = null;
        Surfaces = null;
        Devises = null;
        pret1 = null;
        pret2 = null;
        pret2 = null;
        challenges = null;
        winner = false;
        PariManager.player = null;
        PariManager.myBet = 0;
        PariManager.hisBet = 0;
        PariManager.conf = string.Empty;
        MainMenuManager.nbDefi = 0;
        Bramevex.Core.Room.selectedMatch = null;
        Bramevex.Core.Room.selectedPari = null;
        // Puts the other managers' static settings back to fixed values: board size 20, sound and
        // effects on, and quality 0.
        BoardManager.boardSize = 20;
        SettingManager.sound = true;
        SettingManager.effect = true;
        SettingManager.quality = 0;
    }
}
