using Bramevex.Management.Game;
using Bramevex.UI;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// This class handles the customization of the player object UI into the setting menu
/// </summary>
namespace Bramevex.UI
{
    public class UIEPlayerSetting : MonoBehaviour
    {
        public Text mailText;
        public Button deleteButton;

        void Start()
        {
            deleteButton.onClick.AddListener(() =>
            {

                // The mail is both a PlayerPrefs key and an entry in "players", where each mail is
                // followed by ";".
                if (PlayerPrefs.HasKey(mailText.text))
                {
                    print("SUPPRIMER");
                    PlayerPrefs.DeleteKey(mailText.text);
                    string players = PlayerPrefs.GetString("players");
                    // For example, "a@x;b@x;" minus "a@x;" leaves "b@x;" ("ba@x;" stays whole).
                    players = (";" + players).Replace(";" + mailText.text + ";", ";").Substring(1);

                    PlayerPrefs.SetString("players", players);
                }
                // The list is rebuilt even when the key was not found.
                FindObjectOfType<SettingManager>().FillPlayerSetting();
            });
        }

        public void Init(string mail)
        {
            mailText.text = mail;
        }
    }

}
