using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.UI
{
    /// <summary>
    /// Create a tab panel in the UI with the script UIOnglet
    /// </summary>
    public class UIOnglet : MonoBehaviour
    {
        /// <summary>
        /// A sub panel composed by: <br />
        /// key => the key to target the sub panel (Onglet._name)<br />
        /// button (if exist) => To toggle and activate the sub panel<br />
        /// panel (if exist) => the sub panel<br />
        /// </summary>
        [System.Serializable]
        public class Onglet
        {
            /// <summary>
            /// Tab indexes of the room lists (UIOngletServer): 0 is the public rooms.
            /// </summary>
            public const int ENCOURS = 0, COURS = 1, ATTENTE = 2, ENPARI = 3;

            /// <summary>
            /// Key used by the indexer and by targetSubTab.
            /// </summary>
            public string _name; //key
            public UnityEngine.UI.Button button;
            public GameObject panel;
            [System.NonSerialized]
            Onglet[] refs; // to find the index of this onglet.
            UIOnglet parent; //the current instance
            System.Action<Onglet> methode; //a notification
            Color ON, OFF;

            /// <summary>
            /// Position of this tab in refs, or -1 if it is absent. It needs init to have run,
            /// since refs is set there.
            /// </summary>
            public static implicit operator int(Onglet ong)
            {
                for (int i = 0; i < (ong.refs.Length); i++)
                    if (ong == ong.refs[i])
                        return i;
                return -1;
            }

            /// <summary>
            /// Called once per tab from Start. Every call adds another click listener.
            /// </summary>
            internal void init(UIOnglet parent, Onglet[] refs, System.Action<Onglet> methode, Color ON, Color OFF)
            {
                this.parent = parent;
                this.methode = methode;
                this.refs = refs;
                if (button) button.onClick.AddListener(onClick);
                this.ON = ON;
                this.OFF = OFF;
            }
            void onClick()
            {
                // The first click runs in linear mode and sets every tab: only this one is ON and
                // its panel shown. Later clicks touch only lastTarget and this tab.
                if (parent.linear)
                {
                    Onglet selected = null;
                    foreach (Onglet w in refs)
                    {
                        if (w.panel)
                            w.panel.SetActive(w == this);
                        // In linear mode every tab needs a button, since its Image is read.
                        w.button.GetComponent<Image>().color = w == this ? ON : OFF;
                        if (w.button.GetComponent<UIButton>())
                            w.button.GetComponent<UIButton>().setOn(w == this);

                        if (w == this)
                        {
                            selected = this;
                            methode(this);
                        }
                    }
                    // refs holds this tab, so selected is set by the loop above.
                    if (selected.panel)
                        selected.panel.SetActive(true);

                    parent.lastTarget = this;
                    parent.linear = false;
                }
                else
                {
                    if (parent.lastTarget != null)
                    {
                        // Only the previous target is switched off. Other tabs keep their state.
                        parent.lastTarget.button.GetComponent<Image>().color = OFF;
                        if (parent.lastTarget.button.GetComponent<UIButton>())
                            parent.lastTarget.button.GetComponent<UIButton>().setOn(false);
                        if (parent.lastTarget.panel)
                            parent.lastTarget.panel.SetActive(false);
                    }
                    button.GetComponent<Image>().color = ON;
                    if (button.GetComponent<UIButton>())
                        button.GetComponent<UIButton>().setOn(true);
                    if (panel)
                        panel.SetActive(true);
                    parent.lastTarget = this;
                    methode(this);
                }
            }
        }

        /// <summary>
        /// ON and OFF are taken at Start from the colors of the first two buttons, so in the editor
        /// tab 0 must look on and tab 1 off.
        /// </summary>
        [HideInInspector]
        public Color ON;
        [HideInInspector]
        public Color OFF;
        public bool executeOnStart;
        public Onglet[] onglets;
        /// <summary>
        /// Starts at tab 0, so the first non-linear click switches tab 0 off.
        /// </summary>
        Onglet lastTarget;

        /// <summary>
        /// Get directly the onglet by its name
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Onglet this[string key]
        {
            get
            {
                foreach (Onglet w in onglets)
                    if (w._name == key)
                        return w;
                return null;
            }
        }

        /// <summary>
        /// Force to execute an onglet
        /// </summary>
        /// <param name="index"></param>
        public void Execute(int index)
        {
            //if there is a the tab has a button just invoke it thru Unity
            if (onglets[index].button)
			{
                // Invoke runs the same onClick path as a user click.
                onglets[index].button.onClick.Invoke();
				if(onglets[index].button.GetComponent<UIButton>())
					onglets[index].button.GetComponent<UIButton>().setOn(true);
			}
            else //invoke the subtab actions
                targetSubTab(onglets[index]._name);
        }

        /// <summary>
        /// Avoid to execute directly an onglet
        /// </summary>
        public bool linear = true;

        public void Start()
        {
			// With fewer than two tabs, ON and OFF keep their defaults.
			if(onglets.Length > 1)
			{
				ON = onglets[0].button.GetComponent<Image>().color;
				OFF = onglets[1].button.GetComponent<Image>().color;
			}
            foreach (Onglet onglet in onglets)
                onglet.init(this, onglets, OnTabChange, ON, OFF);
            if (onglets.Length > 0)
                lastTarget = onglets[0];
            if (executeOnStart)
                Execute(0);
        }

        //when a tab has been clicked.
        public virtual void OnTabChange(Onglet sender)
        {
            //need to be inheret from it
        }

        /// <summary>
        /// Show only the sub panel of the given key
        /// </summary>
        public void targetSubTab(string key)
        {
            //put all the subpanels to false
            foreach (Onglet w in onglets)
                if (w.panel)
                    w.panel.SetActive(false);

            //enable only the desired panel
            Onglet target = this[key];
            // An unknown key leaves every panel hidden.
            if (target != null)
                if (target.panel)
                    target.panel.SetActive(true);
        }
    }

}
