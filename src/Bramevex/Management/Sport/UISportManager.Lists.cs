using Bramevex.Core;
using Bramevex.UI;
using Bramevex.Util;

namespace Bramevex.Management.Sport
{
    public partial class UISportManager
    {
        /// <summary>
        /// Lists the bets (a JSON array of PSPari) under containerPari, one UIPSPari row each.
        /// </summary>
        public void OnPari(string json)
        {
            containerPari.ClearChilds();
            foreach (PSPari pari in json.ToArray<PSPari>())
            {
                UIPSPari row = Instantiate(elm_pari, containerPari);
                row.gameObject.SetActive(true);
                // Init is private: a scene reaches it by message.
                row.SendMessage("Init", pari);
            }
        }

        /// <summary>
        /// Lists the matches (a JSON array of PSMatch) under containerMatch, one UIPSMatch row each.
        /// </summary>
        public void OnMatch(string json)
        {
            containerMatch.ClearChilds();
            foreach (PSMatch match in json.ToArray<PSMatch>())
            {
                UIPSMatch row = Instantiate(elm_match, containerMatch);
                row.gameObject.SetActive(true);
                row.SendMessage("Init", match);
            }
        }
    }
}
