/*
 * Renders one setting from a PropertyAttribute and turns the user's choice into request messages.
 * Initialize shows the single widget group that matches the property's Type: text inputs, radio
 * buttons, min/max steppers, or a read-only label for NONE. It then wires that group's listeners
 * and seeds Value, so a choice exists before the user touches anything. Value holds one string for
 * a SINGLE map and two for MULTIPLE, and every listener, including those of the nested InputRanged
 * steppers, writes into it. GetRequestMessages reads Value and Key, so it only has meaning after
 * Initialize.
 */
using Bramevex.Core;
using Bramevex.Management.Game;
using Bramevex.Management.Net;
using Bramevex.Management.Net.Dispatcher;
using Bramevex.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PropertyAttribute = Bramevex.Util.PropertyAttribute;
using PropertyType = Bramevex.Util.PropertyAttribute.PropertyType;
using PropertyMap = Bramevex.Util.PropertyAttribute.PropertyMap;

namespace Bramevex.UI
{
    public class UIProperty : MonoBehaviour
    {
        public Text label;
        public Text labelReadeOnly;

        public PropertyAttribute property;
        /// <summary>
        /// One string per slot: length 1 for SINGLE and 2 for MULTIPLE, allocated again on every
        /// Initialize.
        /// </summary>
        public string[] Value;
        public string Key;

        [Space]
        public Color on;
        public Color off;

        [Space]
        public GameObject _input;
        public GameObject _radio;
        public GameObject _minmax;

        [Space]
        public InputRanged[] rangedInputs;
        public Button[] radioButtons;
        public InputField[] inputField;
        public Text labelValue;

        /// <summary>
        /// True from Initialize until UnSelect.
        /// </summary>
        public bool Selected { get; private set; }

        public void UnSelect()
        {
            this.Selected = false;
            base.gameObject.SetActive(false);
        }

        public void Initialize(string Key, PropertyAttribute property, object instance_value)
        {
            this.Selected = true;
            this.property = property;
            this.Key = Key;
            this.name = this.Key;
            // Exactly one widget group, or the read-only label for NONE, is switched on; Shown can
            // still hide the whole row just after.
            this._input.SetActive(property.Type == PropertyType.INPUT);
            this._minmax.SetActive(property.Type == PropertyType.MIN_MAX);
            this._radio.SetActive(property.Type == PropertyType.RADIO);
            this.labelReadeOnly.SetActive(property.Type == PropertyType.NONE);
            this.label.text = property.Label;
            this.SetActive(this.property.Shown);

            switch (property.Type)
            {
                case PropertyType.INPUT:
                    // Listeners from an earlier Initialize are removed from all three fields, so
                    // reusing the row does not stack handlers that write into a replaced Value
                    // array.
                    this.inputField[0].onEndEdit.RemoveAllListeners();
                    this.inputField[1].onEndEdit.RemoveAllListeners();
                    this.inputField[2].onEndEdit.RemoveAllListeners();

                    switch (property.Map)
                    {
                        case PropertyMap.MULTIPLE:
                            // MULTIPLE hides field 0 and uses fields 1 and 2: field 1 writes
                            // Value[0] and field 2 writes Value[1].
                            this.Value = new string[2];
                            this.inputField[0].SetActive(false);
                            this.inputField[1].SetActive(true);
                            this.inputField[2].SetActive(true);
                            this.inputField[1].contentType = property.ContentType;
                            this.inputField[2].contentType = property.ContentType;
                            this.inputField[1].onEndEdit.AddListener((string val) => OnInputValueChange(inputField[1],0));
                            this.inputField[2].onEndEdit.AddListener((string val) => OnInputValueChange(inputField[2],1));
                            // Seeds Value from the text the fields already hold, so Value matches
                            // the fields before any edit.
                            this.OnInputValueChange(inputField[1],0);
                            this.OnInputValueChange(inputField[2],1);
                            break;
                        case PropertyMap.SINGLE:
                            this.Value = new string[1];
                            this.inputField[0].SetActive(true);
                            this.inputField[1].SetActive(false);
                            this.inputField[2].SetActive(false);
                            this.inputField[0].contentType = property.ContentType;
                            // With no index, OnInputValueChange writes to Value[0].
                            this.inputField[0].onEndEdit.AddListener((string val) => OnInputValueChange(inputField[0]));
                            OnInputValueChange(inputField[0]);
                            break;
                    }
                    break;
                case PropertyType.RADIO:
                    this.Value = new string[1];

                    // Every button is reset to the off colour, hidden and stripped of listeners
                    // before the needed ones are brought back.
                    for (int i = 0; i < this.radioButtons.Length; i++)
                    {
                        Button btn = this.radioButtons[i];
                        btn.GetComponent<Image>().color = this.off;
                        btn.SetActive(false);
                        btn.onClick.RemoveAllListeners();
                    }

                    // Only the first property.Values.Length buttons are used, so radioButtons must
                    // have at least that many; each one shows its value's text.
                    for (int i = 0; i < property.Values.Length; i++)
                    {
                        Button btn = this.radioButtons[i];
                        btn.SetActive(true);
                        btn.GetComponentInChildren<Text>().text = property.Values[i].ToString();
                        
                        // btn is declared inside the loop body, so each delegate captures its own
                        // button.
                        btn.onClick.AddListener(delegate () {
                            this.OnRadioButton(btn);
                        });
                    }
                    // The first option starts selected, which also puts its text into Value[0].
                    this.OnRadioButton(this.radioButtons[0]);
                    break;
                case PropertyType.MIN_MAX:
                    // InitializeMinMax adds listeners rather than replacing them, so the old ones
                    // are removed first to keep one step per click.
                    foreach (InputRanged rangedInput in this.rangedInputs) {
                        rangedInput.Increase.onClick.RemoveAllListeners();
                        rangedInput.Decrease.onClick.RemoveAllListeners();
                    }

                    switch (property.Map) {
                        case PropertyMap.SINGLE:
                            this.Value = new string[1];
                            this.rangedInputs[0].SetActive(true);
                            this.rangedInputs[1].SetActive(false);
                            this.rangedInputs[2].SetActive(false);
                            // Values is read as step, min, max, in that order.
                            this.rangedInputs[0].InitializeMinMax(this, (int)property.Values[0], (int)property.Values[1], (int)property.Values[2]);
                            // One Decrease click in code pushes the stepper into range and stores
                            // its first value. On a fresh stepper with step 5, min 10, max 50,
                            // Value 0 becomes -5, is clamped to 10, and "10" is written to
                            // Value[0].
                            this.rangedInputs[0].Decrease.onClick.Invoke();
                            break;
                        case PropertyMap.MULTIPLE:
                            this.Value = new string[2];
                            this.rangedInputs[0].SetActive(false);
                            this.rangedInputs[1].SetActive(true);
                            this.rangedInputs[2].SetActive(true);
                            // Index 1 and 2 make these steppers write Value[0] and Value[1].
                            this.rangedInputs[1].InitializeMinMax(this, (int)property.Values[0], (int)property.Values[1], (int)property.Values[2], 1);
                            this.rangedInputs[2].InitializeMinMax(this, (int)property.Values[0], (int)property.Values[1], (int)property.Values[2], 2);
                            this.rangedInputs[1].Decrease.onClick.Invoke();
                            this.rangedInputs[2].Decrease.onClick.Invoke();
                            break;
                    }
                    break;
                case PropertyType.NONE:
                    switch (property.Map)
                    {
                        case PropertyMap.SINGLE:
                            // manage instance values
                            this.Value = new string[1];
                            // instance_value wins over the default; the default is cast directly,
                            // so Values[0] must be a string.
                            if (instance_value != null)
                            {
                                this.Value[0] = instance_value.ToString();
                            }
                            else
                            {
                                this.Value[0] = (string)property.Values[0];
                            }
                            break;
                        case PropertyMap.MULTIPLE:
                            this.Value = new string[2];
                            this.Value[0] = property.Values[0].ToString();
                            this.Value[1] = property.Values[0].ToString();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Index -1 is the SINGLE case and maps to Value[0]; otherwise index is the slot itself, 0
        /// or 1.
        /// </summary>
        private void OnInputValueChange(InputField input, int index = -1)
        {
            if (index == -1)
            {
                Value[0] = input.text;
            }
            else {
                Value[index] = input.text;
            }
        }

        private void OnRadioButton(Button btn)
        {
            // Buttons are matched by GameObject name, so they need distinct names for only the
            // clicked one to light up; Value[0] takes the clicked button's label, which Initialize
            // set from property.Values.
            for (int i = 0; i < this.property.Values.Length; i++)
            {
                this.radioButtons[i].GetComponent<Image>().color = this.radioButtons[i].name.Equals(btn.name) ? this.on : this.off;
                Value[0] = btn.GetComponentInChildren<Text>().text;
            }
        }

        public IEnumerable<WSMessage> GetRequestMessages()
        {
            // The capacity matches the one or two messages added below.
            var wsm = new List<WSMessage>(this.property.Map == PropertyMap.SINGLE ? 1 : 2);
            switch (this.property.Map)
            {
                case PropertyMap.SINGLE:
                    wsm.Add(new WSMessage(this.Key, this.Value[0]));
                    break;
                case PropertyMap.MULTIPLE:
                    // Key + 1 is string concatenation, so a key "mise" yields messages keyed
                    // "mise1" and "mise2".
                    wsm.Add(new WSMessage(this.Key + 1, this.Value[0]));
                    wsm.Add(new WSMessage(this.Key + 2, this.Value[1]));
                    break;
            }
            return wsm;
        }

        /// <summary>
        /// A stepper that moves an integer by step within [min, max] and mirrors it into its Label
        /// and into the owning UIProperty's Value.
        /// </summary>
        [Serializable]
        public class InputRanged {
            private UIProperty owner;
            public GameObject main;
            public Button Increase;
            public Button Decrease;
            public Text Label;
            /// <summary>
            /// Not reset by InitializeMinMax, so a reused stepper steps on from its last value
            /// rather than from 0.
            /// </summary>
            public int Value { get; set; }
            private int step, min, max;

            /// <summary>
            /// Index 1 or 2 is for MULTIPLE and selects owner.Value[index - 1]; the default -1 goes
            /// with SINGLE, whose branch ignores it.
            /// </summary>
            public void InitializeMinMax(UIProperty _owner, int _step, int _min, int _max, int index = -1) {
                this.owner = _owner;
                this.step = _step;
                this.min = _min;
                this.max = _max;
                this.AddListener('-', delegate () { 
                    this.Value -= this.step;
                    // With step 3 and min 0, pressing from 1 gives -2, which is clamped to 0.
                    this.Value = Mathf.Clamp(this.Value, this.min, this.max);
                    Label.text = this.Value.ToString();
                    // The map is read from the owner at click time, not when the stepper is
                    // initialized.
                    switch (this.owner.property.Map)
                    {
                        case PropertyMap.SINGLE:
                            this.owner.Value[0] = this.Value.ToString();
                            break;
                        case PropertyMap.MULTIPLE:
                            this.owner.Value[index - 1] = this.Value.ToString();
                            break;
                    }
                });
                this.AddListener('+', delegate () {
                    this.Value += this.step;
                    // With step 3 and max 10, pressing from 9 gives 12, which is clamped to 10.
                    this.Value = Mathf.Clamp(this.Value, this.min, this.max);
                    Label.text = this.Value.ToString();
                    switch (this.owner.property.Map)
                    {
                        case PropertyMap.SINGLE:
                            this.owner.Value[0] = this.Value.ToString();
                            break;
                        case PropertyMap.MULTIPLE:
                            this.owner.Value[index - 1] = this.Value.ToString();
                            break;
                    }
                });
            }
            public void SetActive(bool active) {
                this.main.SetActive(active);
            }
            /// <summary>
            /// Only '-' and '+' are recognised; any other character adds no listener.
            /// </summary>
            public void AddListener(char c, UnityAction callBack)
            {
                switch (c)
                {
                    case '-':
                        this.Decrease.onClick.AddListener(callBack);
                        break;
                    case '+':
                        this.Increase.onClick.AddListener(callBack);
                        break;
                }
            }
        }
    }
}
