/*
 * Plays effects through one AudioSource found lazily in the scene and cached statically. Keyed
 * clips come from the sounds list of the last instance to run Awake; playback follows
 * SettingManager.sound unless force is set.
 */
namespace Bramevex.Management.Game
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	public class SoundManager : MonoBehaviour
	{
		static AudioSource _as = null;
		static SoundManager instance;
		
		[Serializable]
		public class Sound
		{
			public string key;
			public AudioClip clip;
		}

		public Sound mainClip;
		public List<Sound> sounds;
		
		static AudioSource audioSource 
		{
			get
			{
				if (_as == null)
					_as = FindObjectOfType<AudioSource>();
				return _as;
			}
		}

		public static void playSound(string key)
		{
			foreach (Sound s in instance.sounds)
			{
				// Stops at the first matching key; nothing plays if the key is missing, no
				// AudioSource exists or sound is off.
				if (s.key == key && audioSource && SettingManager.sound)
				{
					audioSource.PlayOneShot(s.clip);
					break;
				}			
			}
		}

		public static AudioSource AudioSource { get { return audioSource; } }

		public static void playSound(AudioClip clip, bool force = false)
		{
			if (SettingManager.sound)
			{
				audioSource.PlayOneShot(clip);
			}
			else if (force)
			{
				audioSource.PlayOneShot(clip);
			}
		}
		
		void Awake()
		{
			instance = this;
		}
	}
}
