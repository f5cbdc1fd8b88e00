using UnityEngine;
using UnityEngine.UI;
using Bramevex.Management.Game;
/// <summary>
/// This class handles the customization of the player object UI
/// </summary>
namespace Bramevex.UI
{
    public class UIEPlayer : MonoBehaviour
    {

        public Text labelPseudo;
        private Core.Joueur player;
        public Button button;

        public Button friend;
        public GameObject bouton;
        public GameObject sendText;
        // Use this for initialization
        void Start()
        {
            if (button != null)
            {
                // Adding a friend hides the add button and shows the sent text, so both objects
                // must be assigned whenever button is.
                button.onClick.AddListener(() =>
                {
                    FindObjectOfType<FriendsManager>().AddFriend(player);
                    bouton.SetActive(false);
                    sendText.SetActive(true);
                });
            }
            if (friend != null)
            {
                // Picks this player as the betting opponent by filling the shown name and setting
                // the static PariManager.player.
                friend.onClick.AddListener(() =>
                {
                    FindObjectOfType<PariManager>().friendName.text = this.player.pseudo;
                    PariManager.player = this.player;

                });
            }

        }

        /// <summary>
        /// Initializes the player object UI
        /// </summary>
        /// <param name="player"></param>
        public void Init(Core.Joueur player)
        {
            // Must run before any click, since both listeners read player.
            this.player = player;
            this.labelPseudo.text = player.pseudo;
        }


        // Update is called once per frame
        void Update()
        {

        }
    }
}
