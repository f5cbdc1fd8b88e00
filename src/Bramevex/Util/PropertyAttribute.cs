/*
 * Tags a property with a label, an input kind and a visibility flag, and optionally allowed
 * values, single or multiple mapping and an input field content type. With the three-argument
 * constructor, Values stays null, Map stays SINGLE and ContentType stays Standard, the first
 * members of their enums.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.Util
{
    /// <summary>
    /// Inside Bramevex.Util this name resolves to this class rather than
    /// UnityEngine.PropertyAttribute. Only one may be applied per property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    [Serializable]
    public class PropertyAttribute : Attribute
    {
        public PropertyAttribute(String Label, PropertyType Type, bool Shown)
        {
            this.Label = Label;
            this.Type = Type;
            this.Shown = Shown;
        }

        public PropertyAttribute(String Label, PropertyType Type, bool Shown, PropertyMap Map, InputField.ContentType ContentType, params object[] data)
        {
            this.Label = Label;
            this.Type = Type;
            // The trailing arguments are collected as an array, for example passing 1, 5 gives
            // Values {1, 5}.
            this.Values = data;
            this.Map = Map;
            this.ContentType = ContentType;
            this.Shown = Shown;
        }

        /// <summary>
        /// The setters are private, so every value is fixed by the constructor arguments.
        /// </summary>
        public String Label { get; private set; }
        public PropertyType Type { get; private set; }
        public object[] Values { get; private set; }
        public PropertyMap Map { get; private set; }
        public InputField.ContentType ContentType { get; private set; }

        public bool Shown { get; private set; }

        // 다중맵을 위함
        public enum PropertyMap
        {
            SINGLE, MULTIPLE
        }

        public enum PropertyType
        {
            NONE, INPUT, RADIO, MIN_MAX
        }
    }
}
