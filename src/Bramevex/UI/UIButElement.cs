/*
 * Fills one row with a time plus an apostrophe (45 shows as 45'), a player name, and an icon
 * sprite made from equipeName through GetTextureFromFile.
 */
using Bramevex.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.UI
{
    public class UIButElement : MonoBehaviour
    {
        public Text time;
        public Text player;
        public Image icon;

        public void init(string time, string player, string equipeName)
        {
            this.time.text = time + "'";
            this.player.text = player;
            
            icon.sprite = equipeName.GetTextureFromFile();
        }
    }
}
