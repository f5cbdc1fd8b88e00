using Bramevex.Core;
using Bramevex.Util;
using UnityEngine;

namespace Bramevex.Management.Sport
{
    public partial class UISportManager
    {
        /// <summary>
        /// Lists the bets (a JSON array of PSPari) under containerPari, one UIPSPari row each.
        /// </summary>
        public void OnPari(string json)
        {
            ListRows<PSPari>(json, elm_pari, containerPari);
        }

        /// <summary>
        /// Lists the matches (a JSON array of PSMatch) under containerMatch, one UIPSMatch row each.
        /// </summary>
        public void OnMatch(string json)
        {
            ListRows<PSMatch>(json, elm_match, containerMatch);
        }

        void ListRows<T>(string json, Component element, Transform container)
        {
            container.ClearChilds();
            foreach (T item in json.ToArray<T>())
            {
                Component row = Instantiate(element, container);
                row.gameObject.SetActive(true);
                // Init is private: a scene reaches it by message.
                row.SendMessage("Init", item);
            }
        }
    }
}
