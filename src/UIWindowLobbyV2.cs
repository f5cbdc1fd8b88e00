/*
 * Fills a lobby window from DataStore.Lobby, listing its details through a pool of UIGameProperty
 * rows instead of fixed labels. RefreshPanel hides every row, then shows and fills one per entry
 * of the lobby's detail dictionary, in key order. The LobbyState then sets the ready and leave
 * buttons.
 */
using Bramevex.Core;
using Bramevex.Enums;
using Bramevex.Management.Game;
using Bramevex.Util;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowLobbyV2 : MonoBehaviour
{

    public LobbyState State;

    public Button buttonToLobby,
                  buttonTchatLobby,
                  buttonReady,
                  buttonLeave;
    public Text LabelPricePool;
    public UIGameProperty[] ui_props;
    private DefiInfo lobby;
    public UIWindowLobbyV2() { }

    public void Initialize()
    {
        ActivateToLobbyButton(false);
    }
    public void ActivateToLobbyButton(bool joined)
    {
        this.buttonToLobby.SetActive(joined);
        this.buttonTchatLobby.SetActive(joined);
        // A ChatManager must be in the scene when this runs with joined set to false.
        if (!joined)
            UnityEngine.Object.FindObjectOfType<ChatManager>().ClearChatRoom();
    }

    public void RefreshPanel(LobbyState State)
    {
        this.State = State;
        this.lobby = DataStore.Lobby;

        // toLobby
        this.buttonToLobby.SetActive(true);
        // The return button was just made visible regardless of LobbyJoined, while the chat button
        // keeps whatever ActivateToLobbyButton last set.
        this.buttonToLobby.SetText("Retourner au lobby\r\n" + this.lobby.SharpID);

        // PricePool
        this.LabelPricePool.text = DataStore.Lobby.Win.ToString("F2") + " jeton(s)";

        // Both buttons are restored before the state switch hides one of them.
        this.buttonReady.SetActive(true);
        this.buttonLeave.SetActive(true);

        foreach (UIGameProperty ui_prop in this.ui_props)
        {
            // Every row is hidden first, so rows left over from a lobby with more details do not
            // stay visible.
            ui_prop.SetActive(false);
        }

        XDictionary<string, object> props = lobby.DictionnaryDetails();
        for(int i = 0; i < this.ui_props.Length; i++)
        {
            // Rows and dictionary entries are paired by index: with 8 rows and 5 entries, rows 5
            // to 7 stay hidden, and entries past the last row are not shown.
            if (i < props.Count)
            {
                this.ui_props[i].SetActive(true);
                this.ui_props[i].Initialize(props._Keys[i], props[props._Keys[i]]);
            }
        }

        switch (this.State)
        {
            case LobbyState.GUEST_VISITING:
                {
                    this.buttonReady.SetText("Accepter le défi");
                    this.buttonLeave.SetActive(false);
                    break;
                }
            case LobbyState.GUEST_WAITING_START_GAME:
                {
                    this.buttonReady.SetActive(false);
                    break;
                }
            case LobbyState.HOST_CAN_START_GAME:
                {
                    this.buttonReady.SetText("Commencer");
                    break;
                }
            case LobbyState.HOST_WAITING_SOMEONE:
                {
                    this.buttonReady.SetActive(false);
                    foreach(UIGameProperty ui_prop in this.ui_props)
                    {
                        if (ui_prop.Label.text.Equals("Joueurs"))
                        {
                            Debug.LogWarning("Need I change manualy the name here?");
                            break;
                        }
                    }
                    break;
                }
        }
    }
}
