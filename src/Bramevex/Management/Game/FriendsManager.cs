/*
 * Drives the friends screen, which has three panels (friends, friend requests, player search). Tab
 * buttons switch between them and their image color shows which panel is active. Friend and
 * request lists are fetched with WebUtil coroutines and parsed with JsonHelper into DataStore
 * arrays, then one prefab instance is created per entry under the matching container. The friend
 * search filters the cached DataStore.Friends on every keystroke, so it only finds what the last
 * friend-list fetch stored, while the player search queries the server. Add, accept and refuse
 * each send one request and clear the friends container without refilling it.
 */
using Bramevex.Core;
using Bramevex.Management.Net;
using Bramevex.UI;
using Bramevex.Util;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.Management.Game
{
    public class FriendsManager : MonoBehaviour
    {
        public GameObject Panelfriendsresearch, PanelPlayerresearch, PanelFriendsRequestes;
        public InputField identifiant;
        public Button btnFriends, btnFriendsRequest, btnPlayer;
        public Color ON, OFF;

        [Header("Containers")]
        public Transform friendsContainer;
        public Transform playersContainer, requestContainer;
        [Header("Input")]
        public InputField friendName;
        public InputField playerName;
        [Header("UI elements")]
        public UIEFriend uieFriend;
        public UIEPlayer uiePlayer;
        public UIEFriendRequest uieRequest;
        private List<UIEFriendRequest> uieRequestList = new List<UIEFriendRequest>();
        private List<UIEPlayer> uiePlayerList = new List<UIEPlayer>();

        private void Start()
        {
            // Registered here so every edit of the friend name field reruns the local filter with
            // the field's current text.
            friendName.onValueChanged.AddListener(searchFriend);
        }
        public void closeRegistration()
        {
            identifiant.text = string.Empty;
        }
        public void friends()
        {
            Logger.LogError("Can't find friends !");
        }
        public void toPanelfriendsresearch()
        {
            PanelPlayerresearch.SetActive(false);
            PanelFriendsRequestes.SetActive(false);
            Panelfriendsresearch.SetActive(true);
            updateBtnStats();
        }
        public void toPanelFriendsRequestes()
        {
            PanelPlayerresearch.SetActive(false);
            PanelFriendsRequestes.SetActive(true);
            Panelfriendsresearch.SetActive(false);
            updateBtnStats();
        }
        public void toPanelPlayerresearch()
        {
            PanelPlayerresearch.SetActive(true);
            PanelFriendsRequestes.SetActive(false);
            Panelfriendsresearch.SetActive(false);
            updateBtnStats();
        }
        /// <summary>
        /// Colors each tab from its panel's activeSelf, so it has to run after the SetActive calls.
        /// ON marks the visible panel and OFF marks the other two.
        /// </summary>
        private void updateBtnStats()
        {
            btnFriends.GetComponent<Image>().color = Panelfriendsresearch.activeSelf ? ON : OFF;
            btnFriendsRequest.GetComponent<Image>().color = PanelFriendsRequestes.activeSelf ? ON : OFF;
            btnPlayer.GetComponent<Image>().color = PanelPlayerresearch.activeSelf ? ON : OFF;
        }
        /// <summary>
        /// Ajout un amis
        /// </summary> 
        public void AddFriend(Joueur friend)
        {
            StartCoroutine(_addFriend(friend));
        }
        /// <summary>
        /// Accepter un amis
        /// </summary>
        public void AcceptFriend(AmiVue friend)
        {
            StartCoroutine(_acceptFriend(friend));
        }

        /// <summary>
        /// refuser une demande amis
        /// </summary>
        public void RefuseFriend(AmiVue friend)
        {
            StartCoroutine(_refuseFriend(friend));
        }

        public void GetFriends()
        {
            StartCoroutine(_getListFriends(friendsContainer, uieFriend));
        }
    
        public void GetFriendRequest()
        {
            StartCoroutine(_getListFriendRequest());
        }
        
        public void searchFriend(string name)
        {
            _searchFriend(friendsContainer, name, uieFriend);
        }
        public void _searchFriend(Transform friendsContainer, string name, UIEFriend uieFriend)
        {
            // Clearing first makes each keystroke rebuild the list from scratch instead of
            // appending to it.
            friendsContainer.ClearChilds();
            print("Search friend == " + name);
            // Matches case-insensitively against either pseudo of the friendship record, and both
            // sides of | are evaluated. An empty name matches every entry because Contains("") is
            // true, so clearing the field restores the whole cached list. Example: "ra" matches a
            // record whose pseudoj1 is "Rado".
            IEnumerable<AmiVue> members =
                from player in DataStore.Friends
                where player.pseudoj2.ToLower().Contains(name.ToLower()) | player.pseudoj1.ToLower().Contains(name.ToLower())
                select player;
            foreach (AmiVue r in members)
            {
                UIEFriend uie = Instantiate(uieFriend, friendsContainer);
                uie.transform.localScale = Vector3.one;
                uie.Init(r);
            }
        }
        public void searchPlayer()
        {
            playersContainer.ClearChilds();
            // A search needs at least two characters. With "a" the list is only cleared, while
            // "ab" starts the server query.
            if (playerName.text.Length >= 2)
            {
                StartCoroutine(_getListPlayers(playerName.text, playersContainer, uiePlayer));
            }
        }
        /// <summary>
        /// Parameterless variant that fetches players who are not already friends and places their
        /// elements under friendsContainer, not playersContainer.
        /// </summary>
        IEnumerator _getListPlayers()
        {
            WebUtil webUtil = new WebUtil(this, "Joueur?action=getListeWithoutFriend", true);
            yield return webUtil.coroutine;
            Logger.Log(webUtil.result);
            DataStore.Players = JsonHelper.ToArray<Joueur>(webUtil.result.ToString());
            Logger.Log(DataStore.Players[0].pseudo);
            webUtil.Dispose();
            foreach (Joueur joueur in DataStore.Players)
            {
                UIEPlayer uiePlayer = Instantiate(this.uiePlayer, friendsContainer);
                uiePlayer.transform.localScale = Vector3.one;
                uiePlayer.Init(joueur);
            }
        }
        public IEnumerator _getListFriends(Transform friendsContainer, UIEFriend uieFriend)
        {
            print("Friend list");
            // Cleared before the request so the old list disappears while the response is awaited.
            friendsContainer.ClearChilds();
            WebUtil webUtil = new WebUtil(this, "Amis?action=liste", true);
            yield return webUtil.coroutine;
            print("Friends" + webUtil.result.ToString());
            // If JsonHelper can't parse the response, control lands in the catch. The container
            // stays empty and DataStore.Friends keeps its previous value, because the assignment
            // never completes.
            try
            {

                DataStore.Friends = JsonHelper.ToArray<AmiVue>(webUtil.result.ToString());
                webUtil.Dispose();
                if (DataStore.Friends.Length > 0)
                {
                    foreach (AmiVue amii in DataStore.Friends)
                    {
                        UIEFriend uie = Instantiate(uieFriend, friendsContainer);
                        uie.transform.localScale = Vector3.one;
                        uie.Init(amii);
                    }
                }
            }
            catch
            {
                Logger.LogError("No data founded! FriendManager.cs");
            }
        }
        IEnumerator _getListFriendRequest()
        {
            requestContainer.ClearChilds();
            WebUtil webUtil = new WebUtil(this, "Amis?action=listeDemande", true);
            yield return webUtil.coroutine;
            Logger.Log(webUtil.result);
            DataStore.Requests = JsonHelper.ToArray<AmiVue>(webUtil.result.ToString());
            webUtil.Dispose();
            if (DataStore.Requests.Length > 0)
            {
                foreach (AmiVue amii in DataStore.Requests)
                {
                    UIEFriendRequest uie = Instantiate(uieRequest, requestContainer);
                    // Keeps a reference to each request element in uieRequestList, in addition to
                    // parenting it under requestContainer.
                    uieRequestList.Add(uie);
                    uie.transform.localScale = Vector3.one;
                    uie.Init(amii);
                }
            }
        }

        /*----------------------------------------------- CMD -------------------------------------------------------*/
        IEnumerator _addFriend(Joueur player)
        {
            // Clears the friends list before sending. Nothing in this coroutine refills it, so it
            // stays empty until GetFriends or a search runs again.
            friendsContainer.ClearChilds();
            print("Add friend");
            // The target is identified by the player's id appended to the query string.
            WebUtil webUtil = new WebUtil(this, "Amis?action=ajout&ami=" + player.id, true);
            yield return webUtil.coroutine;
            Logger.Log(webUtil.result);
        }
        IEnumerator _acceptFriend(AmiVue ami)
        {
            friendsContainer.ClearChilds();
            print("Accept friend " + ami.id);
            WebUtil webUtil = new WebUtil(this, "Amis?action=accepter&ami=" + ami.id, true);
            yield return webUtil.coroutine;
            Logger.Log(webUtil.result);
        }
        IEnumerator _refuseFriend(AmiVue ami)
        {
            friendsContainer.ClearChilds();
            print("Refuse friend " + ami.id);
            WebUtil webUtil = new WebUtil(this, "Amis?action=refuser&ami=" + ami.id, true);
            yield return webUtil.coroutine;
            Logger.Log(webUtil.result);
        }
        public IEnumerator _getListPlayers(string pseudo, Transform playersContainer, UIEPlayer uiePlayer)
        {
            print("Recherche player en cours");
            // The pseudo is URI-escaped so that spaces or & in a name cannot split the query
            // string.
            WebUtil w = new WebUtil(this, "/GetListeJoueur?pseudo=" + System.Uri.EscapeDataString(pseudo), true);
            yield return w.coroutine;
            // Cleared only after the response arrives, so the previous results stay visible during
            // the request.
            playersContainer.ClearChilds();
            try
            {
                DataStore.Players = JsonHelper.ToArray<Joueur>(w.result.ToString());
            }
            catch
            {
                Logger.Log("no data");
                DataStore.Players = new Joueur[0];
            }
            w.Dispose();
            foreach (Joueur joueur in DataStore.Players)
            {
                UIEPlayer uieP = Instantiate(uiePlayer, playersContainer);
                uiePlayerList.Add(uieP);
                uieP.transform.localScale = Vector3.one;
                uieP.Init(joueur);
            }
        }

    }
}
