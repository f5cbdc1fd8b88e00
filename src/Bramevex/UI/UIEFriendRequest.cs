/*
 * Row for an incoming friend request. Init keeps the AmiVue and shows its pseudoj1. Accept or
 * refuse passes the player to the scene's FriendsManager, then hides the button holder and shows
 * the matching confirmation text.
 */
using Bramevex.Core;
using Bramevex.Management.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.UI
{
    public class UIEFriendRequest : MonoBehaviour
    {

        public Text labelPseudo;
        AmiVue player;
        public Button acceptBtn;
        public Button refuseBtn;

        public GameObject bouton;
        public GameObject acceptText, refuseText;


        public UIEFriendRequest()
        {

        }

        // Start is called before the first frame update
        void Start()
        {
            // Unlike UIEFriend, this does not check the buttons for null, so both must be
            // assigned.
            acceptBtn.onClick.AddListener(() => {
                FindObjectOfType<FriendsManager>().AcceptFriend(player);
                // Hiding the holder removes the buttons from view once the request is answered.
                bouton.SetActive(false);
                acceptText.SetActive(true);
            });

            refuseBtn.onClick.AddListener(() => {
                FindObjectOfType<FriendsManager>().RefuseFriend(player);
                bouton.SetActive(false);
                refuseText.SetActive(true);
            });

        }

        public void Init(AmiVue player)
        {
            this.player = player;
            labelPseudo.text = player.pseudoj1;
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
