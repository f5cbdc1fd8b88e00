using Bramevex.Core;
using Bramevex.Management.Game;
using System;

namespace Bramevex.UI
{
    public class UIRoomDefi : Room
    {
        public UIRoomDefi() { }
        
        /// <summary>
        /// Shows the challenge details; accepting it (ChallengeManager) makes it the current lobby.
        /// </summary>
        public override void OnView()
        {
            // FindObjectOfType scans the loaded scene on each view; it needs a ChallengeManager to
            // be present.
            UnityEngine.Object.FindObjectOfType<ChallengeManager>().showChallengeInfo(defi);
        }

        public void Init(DefiInfo defi)
        {
            this.defi = defi;
            LoadInterface(defi.pseudo1, defi.misemax.ToString(), this.getGameNameById(defi.idjeu), defi.id);
        }
    }
}
