/*
 * Runs the bet (pari) screen. Two sliders set the local stake and the opponent's stake, each
 * passed through CalculUtil.ceil_n with 10, and the pair is combined with Conf.IAPPpari into a
 * displayed gain. Typing a pseudo fills a dropdown of players through FriendsManager. Sending,
 * accepting and refusing each start a coroutine that calls the PariMatch web service through
 * WebUtil, targeting Room.selectedMatch or Room.selectedPari. The stakes and the chosen player are
 * static, so every instance and caller shares them.
 */
namespace Bramevex.Management.Game
{
	using Bramevex.Core;
	using Bramevex.Management.Net;
	using Bramevex.UI;
	using Bramevex.Util;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections.Generic;
	using System;
	using UnityEngine.EventSystems;
	
	public class PariManager : MonoBehaviour
	{
		[Header("Controls")]
		public Button sendPariBtn;
		public Button pariBtn;
		public Button accept;
		public Button deny;
		
		[Header("Pari info")]
		public GameObject panelInfo;
		public Text mise1, mise2;
		public Text joueur1, joueur2;
		public Text parieur1, parieur2;
		public Text gain;
		
		
		[Header("Pari config")]
		public Slider sliderMise;
		public Slider sliderMise2;
		public Text sliderMiseLabel;
		public Text sliderMiseLabel2;
		public Text labelGain;
		public GameObject dropDownUsers;
		
		[Header("Joueurs")]
		public InputField friendName;
		public Transform playerContainer;
		public UIEPlayer uiePlayer;
		
		/// <summary>
		/// Both slider handlers read these fields, so each recomputed gain uses the latest value of
		/// the other stake; _sendPari also reads them when building its request.
		/// </summary>
		public static int myBet;
		public static int hisBet;
		public static string conf = string.Empty;
		/// <summary>
		/// sendPari dereferences player.id, so this has to be assigned before the send button is
		/// used.
		/// </summary>
		public static Joueur player;

		// Use this for initialization
		void Start()
		{
			sliderMise.onValueChanged.AddListener(onMyBetChange);
			friendName.onEndEdit.AddListener(searchPlayer);
			sliderMise2.onValueChanged.AddListener(onHisBetChange);
			sendPariBtn.onClick.AddListener(sendPari);
			pariBtn.onClick.AddListener(confPari);
			accept.onClick.AddListener(accepter);
			deny.onClick.AddListener(refuser);
			
			//Disabling the dropdown pseudo list by default
			dropDownUsers.SetActive(false);
			
		}
		
		
		public void searchPlayer(string pseudo)
		{
			StartCoroutine(_findUserByPseudo(pseudo));
		}
		
		

		void onMyBetChange(float value)
		{
			// The slider's float is truncated to int before ceil_n; the gain is then recomputed
			// from both static stakes, so the label matches whichever slider moved last.
			myBet = CalculUtil.ceil_n((int)value, 10);
			double amount = CalculUtil.getWinAmount(myBet, hisBet, Conf.IAPPpari);
			sliderMiseLabel.text = myBet + " jetons";
			labelGain.text = amount + " jetons";
		}

		void onHisBetChange(float value)
		{
			hisBet = CalculUtil.ceil_n((int)value, 10);
			double amount = CalculUtil.getWinAmount(myBet, hisBet, Conf.IAPPpari);
			sliderMiseLabel2.text = hisBet + " jetons";
			labelGain.text = amount + " jetons";
		}

		void sendPari()
		{
			StartCoroutine(_sendPari(player.id));
		}

		void confPari()
		{
			FindObjectOfType<MainMenuManager>().toParis();
		}

		/// <summary>
		/// The pseudoj*choisi fields fill the joueur labels and the pseudoj* fields fill the
		/// parieur labels; the gain is computed locally with the slider formula rather than read
		/// from the bet.
		/// </summary>
		internal void showPariInfo(VuePari pari)
		{
			mise1.text = pari.mise1.ToString();
			mise2.text = pari.mise2.ToString();
			joueur1.text = pari.pseudoj1choisi;
			joueur2.text = pari.pseudoj2choisi;
			parieur1.text = pari.pseudoj1;
			parieur2.text = pari.pseudoj2;
			gain.text = CalculUtil.getWinAmount(pari.mise1, pari.mise2, Conf.IAPPpari).ToString();

			panelInfo.SetActive(true);
		}
		
		internal void accepter()
		{
			StartCoroutine(_acceptPari());
		}
		
		internal void refuser()
		{
			StartCoroutine(_refuserPari());
		}

		#region Coroutines
		/// <summary>
		/// Builds the configure query from the static stakes and the selected match, passing that
		/// match's two player ids as the chosen players; the reply is only printed before
		/// MainMenuManager.toParis switches screens.
		/// </summary>
		IEnumerator _sendPari(string friend)
		{
			Logger.Log("Pari " + friend);
			var webUtil = new WebUtil(this, "PariMatch?action=configurer" + "&mise1=" + myBet + "&mise2=" + hisBet + "&idMatch=" + Room.selectedMatch.id + "&jeu=" + Conf.GameName.GAME_JDP + "&idJoueur2=" + friend + "&idJoueurChoisi1=" + Room.selectedMatch.idjoueur1 + "&idJoueurChoisi2=" + Room.selectedMatch.idjoueur2, true);
			print(webUtil.URL);
			yield return webUtil.coroutine;
			print(webUtil.result.ToString());
			FindObjectOfType<MainMenuManager>().toParis();
		}
		
		/// <summary>
		/// An empty pseudo only hides the dropdown; otherwise it stays hidden while FriendsManager
		/// fills playerContainer with uiePlayer rows, and appears once that nested coroutine
		/// finishes.
		/// </summary>
		IEnumerator _findUserByPseudo(string pseudo)
		{
			//To filter list of returned players from webservice
			if(string.IsNullOrEmpty(pseudo) == true)
			{
				dropDownUsers.SetActive(false);
				yield return 0;
			}
			else
			{
				dropDownUsers.SetActive(false);
				yield return StartCoroutine(FindObjectOfType<FriendsManager>()._getListPlayers(pseudo, playerContainer, uiePlayer));
				dropDownUsers.SetActive(true);
			}
		}
		
		/// <summary>
		/// The reply is parsed as a WSMessage array and its Status entry is read; panelInfo is
		/// hidden only if that succeeds, otherwise the exception is logged and the panel stays
		/// open.
		/// </summary>
		IEnumerator _acceptPari()
		{
			var webUtil = new WebUtil(this, "PariMatch?action=accepter&pari=" + Room.selectedPari.id, true);
			yield return webUtil.coroutine;
			try
			{
				print(webUtil.result);
				WSMessage[] messages = JsonHelper.ToArray<WSMessage>(webUtil.result.ToString(), false);
				string status = messages.getValueMessage("Status");
				print("Accepter pari === " + status);
				panelInfo.SetActive(false);
			}
			catch (Exception e)
			{
				Logger.LogException(e);
			}
		}
		
		/// <summary>
		/// Same flow as _acceptPari with action=refuser, so a parse failure likewise leaves
		/// panelInfo visible.
		/// </summary>
		IEnumerator _refuserPari()
		{
			var webUtil = new WebUtil(this, "PariMatch?action=refuser&pari=" + Room.selectedPari.id, true);
			yield return webUtil.coroutine;
			try
			{
				print(webUtil.result);
				WSMessage[] messages = JsonHelper.ToArray<WSMessage>(webUtil.result.ToString(), false);
				string status = messages.getValueMessage("Status");
				print("Accepter pari === " + status);
				panelInfo.SetActive(false);
			}
			catch (Exception e)
			{
				Logger.LogException(e);
			}
		}
		#endregion
	}
}
