// Stands in for the Unity editor's Sport scene: the sport-bets tabs, the bet and match lists, the
// detail panels and the calendar, made in code.
using Bramevex.Management.Sport;
using Bramevex.UI;
using Bramevex.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the Sport scene in code; Program registers Build under the name "Sport".
    /// </summary>
    public static class SportScene
    {
        /// <summary>
        /// The index ties each main tab to its "SUB_" panel and to panels[i] below: 0 PARI, 1
        /// MATCH, 2 ACTUALITE, 3 ACTIVITE, 4 PARAMETRE.
        /// </summary>
        static readonly string[] Tabs = { "PARI", "MATCH", "ACTUALITE", "ACTIVITE", "PARAMETRE" };
        /// <summary>
        /// On marks the selected tab and Off the others; the title gradient also uses On.
        /// </summary>
        static readonly Color On = new Color32(0x33, 0x99, 0xFF, 255), Off = new Color32(0xCC, 0xCC, 0xCC, 255);

        public static void Build()
        {
            // Prefabs are active objects under an inactive holder: their copies come out active.
            Transform prefabs = Ui.Panel(null, "Prefabs", false).transform;
            // The canvas starts inactive and is switched on only at the end, so every field below
            // is wired before its components come to life.
            var root = Ui.Panel(null, "Canvas", false);
            root.AddComponent<Canvas>();
            var c = root.transform;

            // Managers first: their Start sets the Instance statics that the tabs' Start reads.
            var sport = Ui.Add<SportManager>(Ui.Panel(c, "SportManager"));
            var ui = Ui.Add<UISportManager>(Ui.Panel(c, "UISportManager"));
            Ui.Button(c, "btnBack", "Retour", sport.ToMainMenu);
            var title = Ui.Label(c, "title", "Paris sportifs");
            var gradient = title.gameObject.AddComponent<UITextGradient>();
            gradient.m_angle = 90;
            gradient.m_color1 = On;
            title.gameObject.AddComponent<SetDirty>().m_graphic = title;

            // The main tabs only switch the sub tab "SUB_" + name, whose buttons stay hidden
            // (UIOnglet reads their colours at Start).
            var sub = Ui.Add<UIOnglet>(Ui.Panel(c, "SubTabs"));
            var subButtons = Ui.Panel(sub.transform, "SubTabButtons", false).transform;
            var main = Ui.Add<UIOngletSportMain>(Ui.Panel(c, "Tabs"));
            // The main tab set gets the sub tab set it switches, and both onglet arrays get one
            // entry per tab name.
            main.subTab = sub;
            main.executeOnStart = true;
            main.onglets = new UIOnglet.Onglet[Tabs.Length];
            sub.onglets = new UIOnglet.Onglet[Tabs.Length];
            var panels = new Transform[Tabs.Length];
            for (int i = 0; i < Tabs.Length; i++)
            {
                // For i 1 this makes the main button "MATCH", the inactive panel "SUB_MATCH" and a
                // hidden sub button of the same name. Only panel 0 starts active, which matches
                // the first tab's On colour.
                main.onglets[i] = new UIOnglet.Onglet { _name = Tabs[i], button = Tab(main.transform, Tabs[i], i) };
                var panel = Ui.Panel(sub.transform, "SUB_" + Tabs[i], i == 0);
                sub.onglets[i] = new UIOnglet.Onglet { _name = panel.name, button = Tab(subButtons, panel.name, i), panel = panel };
                panels[i] = panel.transform;
            }

            // PARI: the bet list.
            Ui.Button(panels[0], "btnFilterPari", "Filtrer", ui.OnFilterPari);
            ui.containerPari = Ui.Panel(panels[0], "containerPari").transform;
            // Row templates are label-less buttons under the inactive Prefabs holder, so they
            // never show. Row fills the fields shared with match rows, and the two players' fields
            // are added after it.
            var pari = Ui.Add<UIPSPari>(Ui.Button(prefabs, "elm_pari", null).gameObject);
            Row(pari);
            pari.J1_name = Ui.Label(pari.transform, "J1_name");
            pari.J1_mise = Ui.Label(pari.transform, "J1_mise");
            pari.J1_img = Ui.Image(pari.transform, "J1_img", Color.gray);
            pari.J2_name = Ui.Label(pari.transform, "J2_name");
            pari.J2_mise = Ui.Label(pari.transform, "J2_mise");
            pari.J2_img = Ui.Image(pari.transform, "J2_img", Color.gray);
            ui.elm_pari = pari;

            // MATCH: filters, calendar, the match list.
            ui.dd_pays = Ui.Dropdown(panels[1], "dd_pays", "Tous les pays", "Madagascar", "France");
            ui.dd_division = Ui.Dropdown(panels[1], "dd_division", "Toutes divisions", "Division 1", "Division 2");
            ui.dd_etat = Ui.Dropdown(panels[1], "dd_etat", "Tous", "En cours", "Terminé", "A venir");
            ui.txt_date = Ui.Label(panels[1], "txt_date");
            var calendar = Ui.Add<Calendar>(Ui.Panel(panels[1], "Calendar"));
            // Seven day items, each a clickable image whose click goes to its own OnDateItemClick.
            // Each label is named Text, so show prints just the day number.
            for (int day = 1; day <= 7; day++)
            {
                var item = Ui.Add<CalendarDateItem>(Ui.Panel(calendar.transform, "day_" + day));
                item.gameObject.AddComponent<Image>();
                item.gameObject.AddComponent<Button>().onClick.AddPersistentListener(item.OnDateItemClick);
                Ui.Label(item.transform, "Text", day.ToString());
            }
            Ui.Button(panels[1], "btnFilterMatch", "Filtrer", ui.OnFilterMatch);
            ui.containerMatch = Ui.Panel(panels[1], "containerMatch").transform;
            ui.elm_match = Ui.Add<UIPSMatch>(Ui.Button(prefabs, "elm_match", null).gameObject);
            Row(ui.elm_match);

            // The news tab only gets a container; the activity and settings tabs hold fixed
            // labels.
            ui.containerActualite = Ui.Panel(panels[2], "containerActualite").transform;
            Ui.Label(panels[3], "activite", "Vos activités");
            Ui.Label(panels[4], "parametre", "Paramètres des paris sportifs");

            // Detail panels, hidden by UISportManager.Start.
            var matchPanel = ui.panelMatchDetails = Ui.Panel(c, "panelMatchDetails");
            var details = Ui.Add<UIMatchDetails>(matchPanel);
            details.icoA = Ui.Image(matchPanel.transform, "icoA", Color.gray);
            details.teamA = Ui.Label(matchPanel.transform, "teamA");
            details.score = Ui.Label(matchPanel.transform, "score");
            details.teamB = Ui.Label(matchPanel.transform, "teamB");
            details.icoB = Ui.Image(matchPanel.transform, "icoB", Color.gray);
            details.date = Ui.Label(matchPanel.transform, "date");
            details.hour = Ui.Label(matchPanel.transform, "hour");
            details.stat = Ui.Label(matchPanel.transform, "stat");
            details.Localisation = Ui.Label(matchPanel.transform, "Localisation");
            details.butContainer = Ui.Panel(matchPanel.transform, "butContainer").transform;
            // The goal row template also sits under the inactive Prefabs holder, beside the other
            // row templates.
            details.element = Ui.Add<UIButElement>(Ui.Panel(prefabs, "elm_but"));
            details.element.time = Ui.Label(details.element.transform, "time");
            details.element.player = Ui.Label(details.element.transform, "player");
            details.element.icon = Ui.Image(details.element.transform, "icon", Color.gray);
            Close(matchPanel, "btnCloseMatch");

            // The bet editor has only a title and an input; the A and B bet buttons below open it.
            var edit = ui.panelEditPariDetails = Ui.Panel(c, "panelEditPariDetails");
            Ui.Label(edit.transform, "editTitle", "Votre mise");
            Ui.Input(edit.transform, "editMise");
            Close(edit, "btnCloseEdit");

            // Unlike the other detail panels, this one starts inactive.
            var pariPanel = ui.panelPariDetails = Ui.Panel(c, "panelPariDetails", false);
            var pd = Ui.Add<UIPariDetails>(pariPanel);
            pd.nameA = Ui.Label(pariPanel.transform, "nameA");
            pd.miseA = Ui.Label(pariPanel.transform, "miseA");
            pd.btnA = Ui.Button(pariPanel.transform, "btnA", "Parier A", () => edit.SetActive(true));
            pd.nameB = Ui.Label(pariPanel.transform, "nameB");
            pd.miseB = Ui.Label(pariPanel.transform, "miseB");
            pd.btnB = Ui.Button(pariPanel.transform, "btnB", "Parier B", () => edit.SetActive(true));
            pd.toggleMore = Ui.Button(pariPanel.transform, "btnMore", "Plus");
            pd.panelMore = Ui.Panel(pariPanel.transform, "panelMore");
            Ui.Label(pd.panelMore.transform, "moreText", "Détails du pari");
            Close(pariPanel, "btnClosePari");

            // Activating the canvas last wakes the whole scene at once; the Prefabs holder stays
            // inactive.
            root.SetActive(true);
        }

        /// <summary>
        /// The label equals the name, so show lists e.g. Button PARI "PARI". Index 0 gets On and
        /// all others get Off.
        /// </summary>
        static Button Tab(Transform parent, string name, int index)
        {
            var b = Ui.Button(parent, name, name);
            b.GetComponent<Image>().color = index == 0 ? On : Off;
            return b;
        }

        /// <summary>The texts and images of a match row (UIPSMatch, also the base of UIPSPari).</summary>
        static void Row(UIPSMatch row)
        {
            var t = row.transform;
            row.img_home = Ui.Image(t, "img_home", Color.gray);
            row.label_home_name = Ui.Label(t, "label_home_name");
            row.score = Ui.Label(t, "score");
            row.label_visitor_name = Ui.Label(t, "label_visitor_name");
            row.img_visitor = Ui.Image(t, "img_visitor", Color.gray);
            row.label_date = Ui.Label(t, "label_date");
            row.label_hour = Ui.Label(t, "label_hour");
        }

        /// <summary>
        /// Each panel gets its own close-button name so click paths stay unique; the button hides
        /// only that panel.
        /// </summary>
        static void Close(GameObject panel, string name)
        {
            Ui.Button(panel.transform, name, "Fermer", () => panel.SetActive(false));
        }
    }
}
