/*
 * Fills the lobby window from DataStore.Lobby and adjusts its buttons to the player's role and
 * stage. RefreshPanel writes every label, then lets the LobbyState choose the ready button's text,
 * which buttons stay visible, and which of the two point colours each side gets. The help panel's
 * visibility follows a flag kept in PlayerPrefs under "setting.helpLobby", which the toggle writes
 * and ActivateHelp reads back.
 */
using Bramevex.Core;
using Bramevex.Enums;
using Bramevex.Management.Game;
using Bramevex.Management.Net.Dispatcher;
using Bramevex.UI.Window;
using Bramevex.Util;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.UI.Window
{
    public class UIWindowLobby : MonoBehaviour
    {

        public LobbyState State;

        public Button buttonTchatLobby,
                      buttonToLobby,
                      buttonReady,
                      buttonLeave;

        public GameObject hintLobbyGuest,
                         help;
        public GameObject help_android, help_standalone;

        public Text[] labelLobby;
        public Text labelLobbyButton,
                    labelPricePool,
                    labelPseudo1,
                    labelPseudo2,

                    labelGrid,
                    labelTime,

                    labelPoint1,
                    labelPoint2,

                    labelMise1,
                    labelMise2;

        public Image[] imgPoints;
        public Color[] colorPoints;

        public Toggle toggleHelp;

        public UIWindowLobby() { }

        public void Initialize()
        {
            // Removing the listeners first keeps a single one when Initialize runs more than once.
            this.toggleHelp.onValueChanged.RemoveAllListeners();
            this.toggleHelp.onValueChanged.AddListener(OnToggleChange);
            ActivateToLobbyButton(false);
            help_android.SetActive(true);
            help_standalone.SetActive(false);
        }

        void OnToggleChange(bool isOn)
        {
            // Stored as 1 or 0 so that ActivateHelp can read it back with GetInt.
            PlayerPrefs.SetInt("setting.helpLobby", isOn ? 1 : 0);
        }

        public void ActivateToLobbyButton(bool joined)
        {
            this.buttonToLobby.SetActive(joined);
            this.buttonTchatLobby.SetActive(joined);
            // Leaving the lobby also empties its chat; FindObjectOfType needs a ChatManager in the
            // scene, or this call fails on null.
            if (!joined)
                UnityEngine.Object.FindObjectOfType<ChatManager>().ClearChatRoom();
        }

        public void RefreshPanel(LobbyState State)
        {
            this.State = State;
            // The return and chat buttons follow DataStore.LobbyJoined, not State.
            ActivateToLobbyButton(DataStore.LobbyJoined);
            foreach (Text t in this.labelLobby)
            {
                t.text = DataStore.Lobby.SharpID;
            }
            this.buttonToLobby.SetText("Retourner au lobby\r\n" + DataStore.Lobby.SharpID);
            // F2 gives two decimals, so a Win of 12.5 shows as "12.50 jeton(s)".
            this.labelPricePool.text = DataStore.Lobby.Win.ToString("F2") + " jeton(s)";
            this.labelPseudo1.text = DataStore.Lobby.pseudo1;
            this.labelPseudo2.text = DataStore.Lobby.pseudo2;

            this.labelGrid.text = DataStore.Lobby.surface;
            // Inactivity is shown in seconds: 30 becomes "30s".
            this.labelTime.text = DataStore.Lobby.inactivite + "s";

            this.labelPoint1.text = DataStore.Lobby.pointgagnant1.ToString();
            this.labelPoint2.text = DataStore.Lobby.pointgagnant2.ToString();

            this.labelMise1.text = DataStore.Lobby.misemin.ToString("F2");
            this.labelMise2.text = DataStore.Lobby.misemax.ToString("F2");

            // Both buttons are shown again on every refresh, so one hidden by an earlier state
            // does not stay hidden; a state not in the switch keeps both.
            this.buttonReady.SetActive(true);
            this.buttonLeave.SetActive(true);
            switch (this.State)
            {
                case LobbyState.GUEST_VISITING:
                    {
                        // Guests give slot 0 colorPoints[1] and slot 1 colorPoints[0], and hosts
                        // the reverse, so colorPoints needs at least two entries.
                        this.imgPoints[0].color = this.colorPoints[1];
                        this.imgPoints[1].color = this.colorPoints[0];

                        this.buttonReady.SetText("Accepter le défi");
                        this.buttonLeave.SetActive(false);
                        break;
                    }
                case LobbyState.GUEST_WAITING_START_GAME:
                    {
                        this.imgPoints[0].color = this.colorPoints[1];
                        this.imgPoints[1].color = this.colorPoints[0];
                        this.buttonReady.SetActive(false);
                        break;
                    }
                case LobbyState.HOST_CAN_START_GAME:
                    {
                        this.imgPoints[0].color = this.colorPoints[0];
                        this.imgPoints[1].color = this.colorPoints[1];

                        this.buttonReady.SetText("Commencer");
                        break;
                    }
                case LobbyState.HOST_WAITING_SOMEONE:
                    {
                        this.imgPoints[0].color = this.colorPoints[0];
                        this.imgPoints[1].color = this.colorPoints[1];
                        this.buttonReady.SetActive(false);
                        // With no guest yet, the second name is replaced by a placeholder.
                        this.labelPseudo2.text = "...";
                        break;
                    }
            }
        }

        public void ActivateHelp()
        {
            // An unset key reads as 0, so help shows by default; assigning isOn may fire
            // OnToggleChange, which writes back the same value.
            this.toggleHelp.isOn = (PlayerPrefs.GetInt("setting.helpLobby", 0) == 1);
            this.help.SetActive(!this.toggleHelp.isOn);
        }
    }
}
