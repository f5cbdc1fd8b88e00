// Stands in for the Unity editor's scene building: the UI objects a scene file would hold, made in code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Each helper creates one named object with a RectTransform and the components a scene file
    /// would hold, so Find and show can reach it by that name.
    /// </summary>
    public static class Ui
    {
        public static GameObject Panel(Transform parent, string name, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // Parenting keeps local values (worldPositionStays false); a null parent makes a root
            // object.
            if (parent != null) go.transform.SetParent(parent, false);
            // An inactive panel also hides everything later put under it.
            if (!active) go.SetActive(false);
            return go;
        }

        public static Text Label(Transform parent, string name, string text = "")
        {
            var t = Panel(parent, name).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Button Button(Transform parent, string name, string label, UnityAction onClick = null)
        {
            var go = Panel(parent, name);
            go.AddComponent<Image>();
            var b = go.AddComponent<Button>();
            // A null label leaves the button without a Text child, as row templates need. When
            // present, the label child is always named Text.
            if (label != null) Label(go.transform, "Text", label);
            // The click goes in as a persistent listener, like one set in a scene file.
            if (onClick != null) b.onClick.AddPersistentListener(onClick);
            return b;
        }

        public static Toggle Toggle(Transform parent, string name, bool isOn = false, ToggleGroup group = null)
        {
            var go = Panel(parent, name);
            go.AddComponent<Image>();
            var t = go.AddComponent<Toggle>();
            if (group != null) t.group = group;
            t.isOn = isOn;
            return t;
        }

        public static InputField Input(Transform parent, string name, string text = "")
        {
            var go = Panel(parent, name);
            go.AddComponent<Image>();
            var f = go.AddComponent<InputField>();
            // The field's text is shown through a child named Text.
            f.textComponent = Label(go.transform, "Text");
            f.text = text;
            return f;
        }

        public static Slider Slider(Transform parent, string name, float min, float max)
        {
            var s = Panel(parent, name).AddComponent<Slider>();
            s.minValue = min;
            s.maxValue = max;
            return s;
        }

        public static Dropdown Dropdown(Transform parent, string name, params string[] options)
        {
            var d = Panel(parent, name).AddComponent<Dropdown>();
            // Options keep their order, so the first becomes index 0.
            d.AddOptions(new List<string>(options));
            return d;
        }

        public static Image Image(Transform parent, string name, Color color)
        {
            var i = Panel(parent, name).AddComponent<Image>();
            i.color = color;
            return i;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }

        /// <summary>The Repository asset holding the message-box prefab (under the inactive prefabs holder).</summary>
        public static Bramevex.Repository Repository(Transform prefabs)
        {
            // The box itself is active and relies on an inactive holder to stay hidden. Its frame
            // carries UIScale and holds the title, the text and both buttons.
            var box = Panel(prefabs, "MessageBox").AddComponent<Bramevex.UI.UIMessageBox>();
            Transform frame = Panel(box.transform, "frame").AddComponent<UIScale>().transform;
            box.header = Label(frame, "msgTitle");
            box.message = Label(frame, "msgText");
            box.yes = Button(frame, "msgYes", "OK");
            box.no = Button(frame, "msgNo", "Annuler");
            var blur = box.gameObject.AddComponent<Bramevex.UI.UIBlur>();
            blur.useEffect = true;
            blur.material = new Material();
            // The repository is a fresh ScriptableObject instance that only holds the message box.
            var repository = ScriptableObject.CreateInstance<Bramevex.Repository>();
            repository.messageBox = box;
            return repository;
        }
    }
}
