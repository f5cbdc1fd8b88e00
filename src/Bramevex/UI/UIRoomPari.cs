using Bramevex.Core;
using Bramevex.Management.Game;

namespace Bramevex.UI
{
    /// <summary>
    /// A received bet in the bets tab.
    /// </summary>
    public class UIRoomPari : Room
    {
        public UIRoomPari() { }

        public override void OnView()
        {
            Room.selectedPari = this.pari;
            UnityEngine.Object.FindObjectOfType<PariManager>().showPariInfo(this.pari);
        }
    }
}
