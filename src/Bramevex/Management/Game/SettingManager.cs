/*
 * Keeps the user's settings (sound, effects, automatic login, quality and controller scheme) in
 * static fields mirrored to PlayerPrefs under setting.* keys. LoadSetting reads them with
 * defaults, SaveSettings writes them back, and both apply the sound flag by muting
 * SoundManager.AudioSource. Each switch method changes one value, saves, then recolours the paired
 * buttons and applies the quality level. The static variants let other components change sound and
 * effects without an instance, and the component also lists stored players from a
 * semicolon-separated preference.
 */
namespace Bramevex.Management.Game
{
	using Bramevex.UI;
	using Bramevex.Util;
	using UnityEngine;
	using UnityEngine.UI;
	
	public class SettingManager : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Start, so Instance is null until a SettingManager has started, and a later
		/// one replaces it.
		/// </summary>
		private static SettingManager instance;

		public Color yes;
		public Color no;
		public Button sonsOn, sonsOff;
		[Space(10)]
		public Button effetOn, effetOff;
		[Space(10)]
		public Button authOn, authOff;
		[Space(10)]
		public Button qualiteFaible;
		public Button qualiteEleve;
		[Space(10)]
		public Button arrows;
		public Button fingers;
		[Space(10)]
		public Transform settingContainer;
		public UIEPlayerSetting uieplayersetting; 
		
		//Settings
		public static bool sound = true;
		public static bool effect = true;
		public static bool autoAuth = false;
		public static int quality = 0;
		public static string controller = "arrows";

		static UnityEngine.Events.UnityAction ds;

		public static SettingManager Instance
		{
			get { return instance; }
		}
		
		void Start()
		{	
			instance = this;

            // Loading must come first, since saving first would overwrite the stored preferences
            // with the static field values.
            LoadSetting();
            SaveSettings();
            UpdateUIElements();
            FillPlayerSetting();
		}
		
		/// <summary>
		/// On first activation OnEnable runs before Start, and it repeats the load, save and
		/// refresh each time the object is re-enabled; instance is not set here.
		/// </summary>
		public void OnEnable()
		{
			LoadSetting();
			SaveSettings();
			UpdateUIElements();
		}
		
		public void FillPlayerSetting()
		{
			settingContainer.ClearChilds();

			string playersString = PlayerPrefs.GetString("players");
			// Pieces are split on ';' and empty ones are skipped, so "a;b;" yields rows for a and
			// b and an unset key yields none.
			string[] playerData = playersString.Split(new char[]{';'});
            Debug.LogWarning(playersString);
            foreach (string data in playerData)
				if (data != string.Empty && data != null)
				{
					var row = Instantiate(uieplayersetting, settingContainer);
					row.transform.localScale = Vector3.one;
					row.Init(data);
				}
		}
		
		public static void LoadSetting()
		{
			// Booleans are stored as ints with 1 meaning true; sound and effect default on,
			// autoAuth off, quality level 0 and controller "arrows".
			sound = PlayerPrefs.GetInt("setting.sound", 1) == 1;
			effect = PlayerPrefs.GetInt("setting.effect", 1) == 1;
			autoAuth = PlayerPrefs.GetInt("setting.autoAuth", 0) == 1;
			quality = PlayerPrefs.GetInt("setting.quality", 0);
			controller = PlayerPrefs.GetString("setting.controller", "arrows");

			// Requires an AudioSource in the scene, which SoundManager looks up.
			SoundManager.AudioSource.mute = !sound;
		}
		
		public static void SaveSettings()
		{
			PlayerPrefs.SetInt("setting.sound", sound ? 1 : 0);
			PlayerPrefs.SetInt("setting.effect", effect ? 1 : 0);
			PlayerPrefs.SetInt("setting.autoAuth", autoAuth ? 1 : 0);
			PlayerPrefs.SetInt("setting.quality", quality);
			PlayerPrefs.SetString("setting.controller", controller);

			SoundManager.AudioSource.mute = !sound;
		}

		void UpdateUIElements()
		{
			sonsOn.GetComponent<Image>().color = sound ? yes : no;
			sonsOff.GetComponent<Image>().color = sound ? no : yes;
			effetOn.GetComponent<Image>().color = effect ? yes : no;
			effetOff.GetComponent<Image>().color = effect ? no : yes;
			authOn.GetComponent<Image>().color = autoAuth ? yes : no;
			authOff.GetComponent<Image>().color = autoAuth ? no : yes;

			// Level 0 lights the low button and any other level lights the high one; a controller
			// other than "arrows" or "fingers" lights neither button.
			qualiteFaible.GetComponent<Image>().color = quality == 0 ? yes : no;
			qualiteEleve.GetComponent<Image>().color = quality == 0 ? no : yes;

			arrows.GetComponent<Image>().color = controller.Equals("arrows") ? yes : no;
			fingers.GetComponent<Image>().color = controller.Equals("fingers") ? yes : no;

			QualitySettings.SetQualityLevel(quality);
		}
		
		public void OnResetData()
		{
			// Only on YES does the delegate wipe every PlayerPrefs key, settings and the players
			// list included, then quit the application.
			UIMessageBox.OnMessageBox("Information", "Cela n'affectera pas vos données personnelles, seule la mémoire cache de l'application sera éffacée. L'application s'étteindra de suite, continuer quand-même?",
				UIMessageBox.MessageType.YES_NO, delegate {
					PlayerPrefs.DeleteAll();
					PlayerPrefs.Save();
					Application.Quit();
				});
		}
		
		public void switchSound(bool stat)
		{
			sound = stat;
			SaveSettings();
			UpdateUIElements();
		}

		public void switchController(string controller)
		{
			SettingManager.controller = controller;
			SaveSettings();
			UpdateUIElements();
		}

		/// <summary>
		/// Saves without recolouring any buttons, so it works with no SettingManager instance;
		/// UIGameManager calls this and staticEffect.
		/// </summary>
		public static void staticSound(bool stat)
		{
			sound = stat;
			SaveSettings();
		}
		
		public void switchEffect(bool stat)
		{
			effect = stat;
			SaveSettings();
			UpdateUIElements();
		}
		
		public void switchQuality(int stat)
		{
			quality = stat;
			SaveSettings();
			UpdateUIElements();
		}
		
		public void switchAuthentication(bool stat)
		{
			autoAuth = stat;
			SaveSettings();
			UpdateUIElements();
		}
		
		public static void staticEffect(bool stat)
		{
			effect = stat;
			SaveSettings();
		}
	}
}
