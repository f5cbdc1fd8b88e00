/*
 * Row for one friend. Init keeps the AmiVue and shows its name. Start wires the optional challenge
 * and chat buttons to scene managers found at click time.
 */
using Bramevex.Core;
using Bramevex.Management.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.UI
{
    public class UIEFriend : MonoBehaviour
    {

        public Text labelPseudo;
        public Button buttonDefier;
        public Button buttonChat;

        AmiVue friend;
        public UIEFriend()
        {

        }

        // Start is called before the first frame update
        void Start()
        {
            if (buttonDefier != null)
            {
                // The handler reads friend when clicked, so Init may run before or after Start. A
                // click before any Init finds friend null.
                buttonDefier.onClick.AddListener(() => {
                    print("DEFIER " + friend.AmiId);
                    // FindObjectOfType searches the scene on every click, and a MainMenuManager
                    // must be present.
                    FindObjectOfType<MainMenuManager>().showGameList();
                    // Stores the challenged friend for the game that is picked from the list.
                    DataStore.defie = friend;
                });
            }
            if (buttonChat != null)
            {
                buttonChat.onClick.AddListener(() => {
                    print("Discussion avec " + friend.AmiName);
                    // Opens a chat room with this friend through the ChatManager in the scene.
                    FindObjectOfType<ChatManager>().toRoom(friend);
                });
            }
        }

        public void Init(AmiVue friend)
        {
            this.friend = friend;
            labelPseudo.text = friend.AmiName;
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
