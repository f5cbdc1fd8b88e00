/*
 * A list entry for a match in progress. LoadViewMatch stores the match and draws its players,
 * stake and game name. Viewing the entry marks that match as the selected one and shows the server
 * actions, so LoadViewMatch must run first.
 */
using Bramevex.Core;
using Bramevex.Management.Game;
using Bramevex.Management.Net.Dispatcher;
using Bramevex.Util;
using System;
using UnityEngine;

namespace Bramevex.UI
{
    public class UIRoomEnCours : Room
    {
        public UIRoomEnCours() { }

        public override void OnView()
        {
            Room.selectedMatch = this.match;
            UnityEngine.Object.FindObjectOfType<MainMenuManager>().showServerActions(true);
        }

        public void LoadViewMatch(VueMatch match)
        {
            this.match = match;
            LoadInterface(match.pseudoj1 + "<color=#00f> vs </color>" + match.pseudoj2, CalculUtil.getWinAmount(match.mise1, match.mise2, Conf.commission).ToString(), this.getGameNameById(match.idjeu), match.id);
        }
    }
}
