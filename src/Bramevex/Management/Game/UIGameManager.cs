/*
 * Runs the in-game HUD. Start asks BindingManager to instantiate the game, hooks the zoom and
 * direction buttons to short BoardCamera coroutines, and wires the menu, give-up, leave, sound and
 * effect buttons. The state field picks which panel UpdateUIComponents shows, and Update rewrites
 * the end-of-game countdown while in STATISTIC. Game code calls the internal methods to show the
 * turn, the timer, the winner or a draw, and the player names ordered by DataStore.isHost. Giving
 * up sends game.dot.giveup through WSManager after confirmation.
 */
using Bramevex.Core;
using Bramevex.Management.Game;
using Bramevex.Management.Net;
using Bramevex.UI;
using Bramevex.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Bramevex.Management.Game
{
	public class UIGameManager : MonoBehaviour 
	{
		/// <summary>
		/// PRE_GAME, the default, shows the spectator bet panel; GAME shows the game panel;
		/// STATISTIC shows the spectator statistics panel and the countdown text.
		/// </summary>
		public enum GameState
		{
			GAME,
			STATISTIC,
			PRE_GAME
		}

		public GameObject particleStars;
		public string winnerString;
		public string loserString;

		[Header("Panels")]
		public GameObject panelGame;
		public GameObject panelPlayerStatistic;
		public GameObject panelSpectatorStatistic;
		public GameObject panelSpectatorBet;
		public GameObject panelLostConnection;
		public GameObject panelMenu;
		public GameObject panelController;

		[Header("Elements")]
		public Text labelJ1;
		public Text labelJ2;
		public Text labelP1;
		public Text labelP2;
		public Text labelWaitFor;
		public Text labelWinLose;
		public Text labelTime;
		public Text labelEndGameCounter;
		public Image bgTimer;
		public Animator strokeAnimator;
		public GameObject help_standalone;
		public GameObject help_android;

		[Header("Buttons")]
		public Button btnHome;
		public Button btnGiveup;
		public Button btnGetOut;
		public Button btnSound;
		public Button btnEffect;

		public Button btnPLUS;
		public Button btnMINUS;

		public Toggle btnToggleController;

		public GameObject JoystickContainer;
		public Button btnUp;
		public Button btnDown;
		public Button btnLeft;
		public Button btnRight;

		[Header("Texts")]
		public Text txtSound;
		public Text txtEffect;
		
		public Text gain;

		[Header("Colors")]
		public Color white;
		public Color gray;

		[Header("Colors for game UI")]
		public Color green;
		public Color orange;
		public Color bgGray;
		
		[Header("Configurations")]
		public GameState state = GameState.PRE_GAME;
		
		/// <summary>
		/// Seconds remaining at or below which the timer background turns orange.
		/// </summary>
		public int alertTimerTime = 5;

		/// <summary>
		/// Distance added to the camera position toward the target for each direction button press.
		/// </summary>
		[Space(10), Range(.5f, 3)]
		public float dragAmount = 1.5f;

		private BoardCamera bc;

		void Start () 
		{
			BindingManager.Instance.InstanciateGame();
			
			bc = FindObjectOfType<BoardCamera>();

			// These buttons get EventTrigger PointerClick entries instead of onClick listeners;
			// MINUS passes 2, which FadeZoom negates into negative Zoom deltas, and PLUS the
			// opposite.
			AddListener(btnMINUS, EventTriggerType.PointerClick, (e) => {
				StartCoroutine(FadeZoom(2));
			});

			AddListener(btnPLUS, EventTriggerType.PointerClick, (e) => {
				StartCoroutine(FadeZoom(-2));
			});

			AddListener(btnUp, EventTriggerType.PointerClick, (e) => {
				StartCoroutine(MoveCam(Vector2.up));
			});

			AddListener(btnDown, EventTriggerType.PointerClick, (e) => {
				StartCoroutine(MoveCam(Vector2.down));
			});

			AddListener(btnLeft, EventTriggerType.PointerClick, (e) => {
				StartCoroutine(MoveCam(Vector2.left));
			});

			AddListener(btnRight, EventTriggerType.PointerClick, (e) => {
				StartCoroutine(MoveCam(Vector2.right));
			});

			btnMINUS.gameObject.SetActive(true);
			btnPLUS.gameObject.SetActive(true);

			// Loaded before UpdateUIComponents so the sound and effect label colours reflect
			// stored preferences.
			SettingManager.LoadSetting();

			btnGiveup.onClick.AddListener(giveUp);
			btnGetOut.onClick.AddListener(getOut);
			btnHome.onClick.AddListener(OnHome);
			btnEffect.onClick.AddListener(OnEffect);
			btnSound.onClick.AddListener(OnSound);

			UpdateUIComponents();

			help_android.SetActive(true);
			help_standalone.SetActive(false);

		}

		/// <summary>
		/// Calls Zoom each frame for about 0.2 s with -deltaTime*amount; at 60 fps and amount 2
		/// that is about 12 calls of roughly -0.033, near -0.4 in total.
		/// </summary>
		private System.Collections.IEnumerator FadeZoom(float amount)
		{
			float t = 0;
			while (t < .2f)
			{
				bc.Zoom(-Time.deltaTime * amount);
				yield return new WaitForEndOfFrame();
				t += Time.deltaTime;
			}
		}

		/// <summary>
		/// The target is fixed once as the start position plus direction*dragAmount; each frame
		/// lerps from the current position by t, which stays near 0.2 or below, so the camera eases
		/// toward the target and can stop before reaching it.
		/// </summary>
		private System.Collections.IEnumerator MoveCam(Vector2 direction)
		{
			float t = 0;
			Vector2 pos = (Vector2)bc.Camera.transform.position + direction * dragAmount;
			while (t < .2f)
			{
				bc.SetPosition(Vector2.Lerp(bc.Camera.transform.position, pos, t));
				yield return new WaitForEndOfFrame();
				t += Time.deltaTime;
			}
		}

		/// <summary>
		/// OnHome toggles panelMenu, closing the open menu before the confirmation box appears;
		/// onGiveUp runs only on YES.
		/// </summary>
		void giveUp()
		{
			OnHome();
			UIMessageBox.OnMessageBox("ABANDONNER?", "Si vous abandonnez, votre adversaire récupèrera les gains. Voulez-vous confirmer? Cette action est irreversible!", UIMessageBox.MessageType.YES_NO, onGiveUp);
		}

		void getOut()
		{
			OnHome();
			UIMessageBox.OnMessageBox("Quitter?", "Voulez-vous vraiment revenir au menu principal?", UIMessageBox.MessageType.YES_NO, FindObjectOfType<GameManager>().getOutSpectator);
		}

		/// <summary>
		/// Sends the lobby id as ID_DEFI and the match id as ID_MATCH, serialized as a JSON
		/// WSMessage list inside the message field.
		/// </summary>
		void onGiveUp()
		{
			var msg = new WSObject();
			var messages = new List<WSMessage>();
			messages.Add(new WSMessage("ID_DEFI", DataStore.Lobby.id));
			messages.Add(new WSMessage("ID_MATCH", DataStore.match.id));
			msg.type = "game.dot.giveup";
			msg.message = JsonHelper.ToJson(messages, false);
			WSManager.Instance.sendData(msg);
		}

		void OnHome()
		{
			panelMenu.SetActive(!panelMenu.activeInHierarchy);
		}

		/// <summary>
		/// Adds a new EventTrigger component on every call, so wiring the same button twice gives
		/// it two triggers.
		/// </summary>
		void AddListener(Button button, EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> action)
		{
			EventTrigger trigger = button.gameObject.AddComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = type;
			entry.callback.AddListener((e) => action(e));
			trigger.triggers.Add(entry);
		}

		void OnSound()
		{
			// staticSound flips and stores the flag; the label is then white when sound is on and
			// gray when it is off.
			SettingManager.staticSound(!SettingManager.sound);
			txtSound.color = SettingManager.sound ? white : gray;
			SettingManager.SaveSettings();
		}

		void OnEffect()
		{
			// Resetting localScale to one keeps the stroke at normal size, since disabling the
			// animator would leave it at whatever scale it last had.
			SettingManager.staticEffect(!SettingManager.effect);
			txtEffect.color = SettingManager.effect ? white : gray;
			strokeAnimator.enabled = SettingManager.effect;
			strokeAnimator.transform.localScale = Vector3.one;
			SettingManager.SaveSettings();
		}

		/// <summary>
		/// Runs every frame, but only the STATISTIC state does any work.
		/// </summary>
		void Update()
		{
			UpdateUIElements();
		}

		/// <summary>
		/// The state panels are null-checked, and at most one of them is active for the current
		/// state.
		/// </summary>
		public void UpdateUIComponents()
		{
			bgTimer.color = bgGray;
			
			if (panelGame)
			{
				panelGame.SetActive(state == GameState.GAME);
			}

			if (panelSpectatorBet)
			{
				panelSpectatorBet.SetActive(state == GameState.PRE_GAME);
			}
			
			if (panelSpectatorStatistic)
			{
				panelSpectatorStatistic.SetActive(state == GameState.STATISTIC);
			}

			panelMenu.SetActive(false);
			
			// Players get the give-up button and spectators the leave button, never both.
			btnGiveup.gameObject.SetActive(!DataStore.isSpectator);
			btnGetOut.gameObject.SetActive(DataStore.isSpectator);
			
			txtSound.color = SettingManager.sound ? white : gray;
			txtEffect.color = SettingManager.effect ? white : gray;

			strokeAnimator.enabled = SettingManager.effect;
			strokeAnimator.transform.localScale = Vector3.one;
			
			// The host sees pointgagnant1 on the first label and the guest sees pointgagnant2,
			// matching the name swap in InitializeUI.
			labelP1.text = (DataStore.isHost ? DataStore.Lobby.pointgagnant1 : DataStore.Lobby.pointgagnant2) + " pts à aligner";
			labelP2.text = (DataStore.isHost ? DataStore.Lobby.pointgagnant2 : DataStore.Lobby.pointgagnant1) + " pts à aligner";

			// F2 gives two decimal places, so 12.5 shows as 12.50.
			gain.text = DataStore.Lobby.Win.ToString("F2");
		}

		void UpdateUIElements()
		{
			switch (state)
			{
				case GameState.GAME:
					
					break;
				case GameState.PRE_GAME:
					
					break;
				case GameState.STATISTIC:
					labelEndGameCounter.text = "Retour automatique au menu dans " + BindingManager.Instance.game.endGameTime + " secondes";
					break;
			}
		}

		/// <summary>
		/// Compared with the local player's pseudo so that the local player's turn shows a prompt
		/// instead of a name.
		/// </summary>
		internal void waitFor(string player)
		{
			if (player == DataStore.mySelf.pseudo)
			{
				labelWaitFor.text = ">> à vous de jouer <<";
			}
			else
			{
				labelWaitFor.text = ">> " + player + " <<";
			}
		}

		/// <summary>
		/// The names are swapped when this client is not the host; only the name labels are set.
		/// </summary>
		internal void InitializeUI(string p1, string p2 ,int winnerPoint)
		{
			labelJ1.text = DataStore.isHost ? p1 : p2;
			labelJ2.text = DataStore.isHost ? p2 : p1;
		}

		[Obsolete]
		internal void refreshScores(int winnerPoint)
		{
		}

		/// <summary>
		/// Casting truncates, so 4.7 with alertTimerTime 5 shows "4s" on orange and 12.3 shows
		/// "12s" on green.
		/// </summary>
		internal void formatTime(float time)
		{
			bgTimer.color = time <= alertTimerTime ? orange : green;
			labelTime.text = (int)time + "s";
		}

		/// <summary>
		/// For a player, win 0 picks winnerString and any other value loserString; spectators see
		/// winnerName followed by a fixed suffix.
		/// </summary>
		internal void setWinner(int win, string winnerName = "")
		{
			panelPlayerStatistic.SetActive(true);
			if(DataStore.mySelf.mode == Joueur.Mode.PLAYER)
				labelWaitFor.text = labelWinLose.text = win == 0 ? winnerString : loserString;
			else
				labelWaitFor.text = labelWinLose.text = winnerName + " gagne la partie!";
		}

		/// <summary>
		/// Players see a draw message; spectators see a no-winner message.
		/// </summary>
		internal void setPar()
		{
			panelPlayerStatistic.SetActive(true);
			if(DataStore.mySelf.mode == Joueur.Mode.PLAYER)
				labelWaitFor.text = labelWinLose.text = "Egalité!";
			else
				labelWaitFor.text = labelWinLose.text = "Personne ne gagne la partie!";
		}

		public void BackToMainMenu()
		{
			FindObjectOfType<GameManager>().BackToMainMenu();
		}
	}
}
