/*
 * Plays the configured sound when the attached Button is pressed, by hooking an EventTrigger entry
 * rather than the Button's onClick.
 */
using Bramevex.Core;
using Bramevex.Enums;
using Bramevex.Management.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Bramevex.UI
{
    /// <summary>
    /// RequireComponent guarantees the Button that Start looks up.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class UISoundButton : MonoBehaviour
    {
        public SoundManager.Sound sound;
        private Button button;

        public int _index;

        void Start()
        {
            this.button = base.GetComponent<Button>();
            EventTrigger trigger = base.GetComponent<EventTrigger>();
            // The sound entry is added to the object's EventTrigger, which is added if missing.
            if (trigger == null)
            {
                trigger = this.button.gameObject.AddComponent<EventTrigger>();
            }
            EventTrigger.Entry entry = new EventTrigger.Entry();
            // PointerDown fires when the press starts, so the sound plays even if the pointer is
            // released off the button and no click follows.
            entry.eventID = EventTriggerType.PointerDown;
            entry.callback.AddListener((BaseEventData e) => { OnClick(); });
            trigger.triggers.Add(entry);
        }

        void OnClick()
        {
            SoundManager.playSound(this.sound.clip, false);
        }
    }
}
