// Stands in for the MainMenu scene file: creates the menu's objects, fills the scripts' inspector
// fields and binds the buttons (persistent listeners) as the Unity editor would.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bramevex;
using Bramevex.Core;
using Bramevex.Enums;
using Bramevex.Management;
using Bramevex.Management.Game;
using Bramevex.Management.Net;
using Bramevex.Management.Net.Dispatcher;
using Bramevex.UI;
using Bramevex.UI.Window;
using Bramevex.Util;
using BrunoMikoski.TextJuicer;
using OptimizedScrollRect;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the whole main menu, with its managers, panels, row prefabs and button bindings, in a
    /// single Build call.
    /// </summary>
    public static class MenuScene
    {
        /// <summary>
        /// On and Off tint the selected and the unselected tab (tab 0 starts On), and are handed to
        /// UIProperty and FriendsManager for the same choice.
        /// </summary>
        static readonly Color On = new Color32(0x33, 0x99, 0xFF, 255), Off = new Color32(0xCC, 0xCC, 0xCC, 255);
        /// <summary>
        /// Yes and No go to SettingManager; Yes also colours the loading bar and the token
        /// history's green.
        /// </summary>
        static readonly Color Yes = new Color32(0x85, 0xAF, 0x33, 255), No = new Color32(0xE8, 0xE8, 0xE8, 255);

        /// <summary>
        /// Each component gets its own new panel child named name, so a row or manager is always
        /// one GameObject under parent.
        /// </summary>
        static T Add<T>(Transform parent, string name) where T : Component
        {
            return Ui.Panel(parent, name).AddComponent<T>();
        }

        public static void Build()
        {
            // A WSManager is created only when WSManager.Instance isn't already set, so running
            // Build again doesn't make a second one.
            if (!WSManager.Instance) new GameObject("WSManager", typeof(DoNotDestroy)).AddComponent<WSManager>();
            // Prefabs are active objects under an inactive holder: their copies come out active.
            Transform prefabs = Ui.Panel(null, "Prefabs", false).transform;
            // The root starts inactive, so no component under it gets Awake or OnEnable while its
            // fields are still empty; activation waits for the last line of Build.
            GameObject root = Ui.Panel(null, "Canvas", false);
            root.AddComponent<Canvas>();
            Transform c = root.transform;

            // Managers, in the order their Start must run (Instance statics read by the next ones).
            var scriptable = Add<Scriptable>(c, "Scriptable");
            // The sound manager needs its own AudioSource on the same object.
            var sound = Add<SoundManager>(c, "Sound");
            sound.gameObject.AddComponent<AudioSource>();
            // An empty list, not null, for the sound table.
            sound.sounds = new List<SoundManager.Sound>();
            Add<MainMenuDispatcher>(c, "Dispatcher");
            var chat = Add<ChatManager>(c, "Chat");
            var tabs = Add<UIOngletServer>(c, "ServerTabs");
            var menu = Add<MainMenuManager>(c, "Menu");
            // CreateGameManager shares the menu's GameObject, not a panel of its own.
            var create = menu.gameObject.AddComponent<CreateGameManager>();
            var login = Add<LoginManager>(c, "Login");
            var friends = Add<FriendsManager>(c, "Friends");
            var pari = Add<PariManager>(c, "Pari");
            var jeton = Add<JetonManager>(c, "Jeton");
            var challenge = Add<ChallengeManager>(c, "Challenge");
            var notif = Add<LobbyNotificationManager>(c, "Notifications");
            Add<BackgroundNotificationManager>(c, "BackgroundNotifications");
            Add<ClearScene>(c, "ClearScene");

            // Message box prefab held by the Repository.
            scriptable.UI_Data = Ui.Repository(prefabs);

            // Header with the grouped buttons.
            Transform header = Ui.Panel(c, "header").transform;
            menu.header = header.gameObject;
            menu.profilHeader = Ui.Label(header, "headerPseudo");
            menu.coinHeaders = new[] { Ui.Label(header, "headerCoins") };
            Ui.Button(header, "btnProfil", "Profil", menu.toProfil);
            Ui.Button(header, "btnSettings", "Paramètres", menu.toSettings);
            Ui.Button(header, "btnHelp", "Aide", menu.toHelp);
            // The lambda reads menu.panelJeton when clicked, not now; BuildJeton assigns it
            // further down, and the click only works because of that.
            Ui.Button(header, "btnTokens", "Jetons", () => menu.panelJeton.SetActive(true));
            // The back button is kept twice: as a GameObject in menu.btnBack and as the "back"
            // entry of the button group.
            var back = Ui.Button(header, "btnBack", "Retour", menu.Back);
            menu.btnBack = back.gameObject;
            menu.groupedButtons = header.gameObject.AddComponent<UIButtonGroup>();
            // Entries are looked up by the names given here; the refresh button has no listener of
            // its own.
            menu.groupedButtons.nButtons = new List<UIButtonGroup.NamedButton>
            {
                Named("back", back),
                Named("refresh", Ui.Button(header, "btnRefresh", "Actualiser")),
                Named("create", Ui.Button(header, "btnCreate", "Créer une partie", menu.showGameList)),
                Named("disconnect", Ui.Button(header, "btnDisconnect", "Déconnexion", login.DisconnectQuit)),
            };
            menu.coin_scene = Ui.Panel(c, "coinScene");

            BuildAccount(c, menu, login);

            // Room list with its four tabs (public rooms, in progress, challenges, bets).
            Transform servers = Ui.Panel(c, "panelServers", false).transform;
            menu.panelServers = servers.gameObject;
            Transform tabRow = Ui.Panel(servers, "tabs").transform;
            // tabNames and tabLabels are read at the same index, so both must have four entries to
            // match the loop and the onglets array.
            string[] tabNames = { "tabPublic", "tabInProgress", "tabChallenges", "tabBets" };
            string[] tabLabels = { "Salles publiques", "En cours", "Défis", "Paris" };
            tabs.onglets = new UIOnglet.Onglet[4];
            for (int i = 0; i < 4; i++)
            {
                var b = Ui.Button(tabRow, tabNames[i], tabLabels[i]);
                // Only the first tab, public rooms, starts tinted as selected.
                b.GetComponent<Image>().color = i == 0 ? On : Off;
                tabs.onglets[i] = new UIOnglet.Onglet { _name = tabNames[i], button = b };
            }
            menu.ongletServer = tabs;
            // The challenge count badge starts at "0" and hidden.
            menu.myChallenge = Add<UIENumber>(tabRow, "nbDefi");
            menu.myChallenge.numberText = Ui.Label(menu.myChallenge.transform, "count", "0");
            menu.myChallenge.gameObject.SetActive(false);
            menu.emptyServerMessage = Ui.Label(servers, "noRoom", "Aucune salle disponible").gameObject;
            menu.serversContainer = Ui.Panel(servers, "rooms").transform;
            // Room rows are built under the prefabs holder, so they stay templates and never show
            // in the canvas.
            menu.roomPublic = Row<UIRoomPublic>(prefabs, "roomPublic");
            menu.roomDefi = Row<UIRoomDefi>(prefabs, "roomDefi");
            menu.roomPari = Row<UIRoomPari>(prefabs, "roomPari");
            menu.roomInProgress = Row<UIRoomEnCours>(prefabs, "roomInProgress");
            menu.uiEmpty = Add<UIEmptyElement>(prefabs, "empty");
            menu.uiEmpty.label = Ui.Label(menu.uiEmpty.transform, "Text");

            // Actions on a selected match in progress.
            Transform action = Ui.Panel(c, "panelServerAction", false).transform;
            menu.panelServerAction = action.gameObject;
            Ui.Button(action, "btnWatch", "Regarder", menu.joinRoomAsSpectator);
            // The bet button goes to PariManager and gets no listener here.
            pari.pariBtn = Ui.Button(action, "btnBet", "Parier");
            Ui.Button(action, "btnCloseAction", "Fermer", () => menu.showServerActions(false));

            // Lobby window.
            Transform lobby = Ui.Panel(c, "panelLobby", false).transform;
            menu.panelLobby = lobby.gameObject;
            var window = lobby.gameObject.AddComponent<UIWindowLobbyV2>();
            menu.windowLobby = window;
            window.LabelPricePool = Ui.Label(lobby, "pricePool");
            // Six lobby property widgets, prop0 to prop5, each hidden by GameProperty.
            window.ui_props = Enumerable.Range(0, 6).Select(i => GameProperty(lobby, "prop" + i)).ToArray();
            window.buttonReady = Ui.Button(lobby, "btnReady", "Prêt", menu.ready);
            window.buttonLeave = Ui.Button(lobby, "btnLeave", "Quitter", menu.annulerMatch);

            // Profile.
            Transform profil = Ui.Panel(c, "panelProfil", false).transform;
            menu.panelProfil = profil.gameObject;
            var wp = profil.gameObject.AddComponent<UIWindowProfil>();
            menu.windowProfil = wp;
            wp.id = Ui.Label(profil, "profId");
            wp.nom = Ui.Label(profil, "profNom");
            wp.prenom = Ui.Label(profil, "profPrenom");
            wp.pseudo = Ui.Label(profil, "profPseudo");
            wp.mail = Ui.Label(profil, "profMail");
            wp.telephone = Ui.Label(profil, "profTel");
            wp.naissance = Ui.Label(profil, "profNaissance");

            // The settings panel is the SettingManager's own GameObject, so showing the panel also
            // enables the manager.
            menu.settingManager = BuildSettings(c, prefabs);
            menu.panelSettings = menu.settingManager.gameObject;
            menu.panelHelp = Ui.Panel(c, "panelHelp", false);
            Ui.Label(menu.panelHelp.transform, "helpText", "Alignez vos points avant votre adversaire pour gagner les mises.");
            menu.panelConfiguration = Ui.Panel(c, "panelConfiguration", false);

            // Game list and creation form.
            Transform games = Ui.Panel(c, "panelGames", false).transform;
            menu.panelGames = games.gameObject;
            create.toggle_jdp = Ui.Toggle(games, "tglJdp");
            create.toggle_farintany = Ui.Toggle(games, "tglFaritany");
            // An empty array rather than null for the board types.
            create.typeBoards = new GameObject[0];
            Transform form = Ui.Panel(c, "panelCreateJDP", false).transform;
            menu.panelCreateJDP = form.gameObject;
            // Seven form rows, row0 to row6, are built hidden and aren't kept in any field.
            for (int i = 0; i < 7; i++) Property(form, "row" + i);
            var btnJdp = Ui.Button(games, "btnJdp", "Jeu de point", menu.showCreationPanel);
            // A second listener on the same button hides the game list as the creation panel is
            // asked for.
            btnJdp.onClick.AddPersistentListener(() => games.gameObject.SetActive(false));
            Ui.Button(games, "btnCloseGames", "Fermer", () => games.gameObject.SetActive(false));
            menu.btn_create_game = Ui.Button(form, "btnCreateGame", "Créer");
            menu.modif = Ui.Button(form, "btnModif", "Modifier");
            Ui.Button(form, "btnCloseCreate", "Fermer", () => form.gameObject.SetActive(false));

            // The rest of the panels are built by helpers that fill both MainMenuManager and their
            // own manager.
            BuildFriends(c, prefabs, menu, friends);
            BuildParis(c, prefabs, menu, pari);
            BuildJeton(c, prefabs, menu, jeton);
            BuildChat(c, prefabs, chat);
            BuildChallenge(c, challenge);

            // Notifications.
            Transform notifs = Ui.Panel(c, "panelNotification", false).transform;
            menu.panelNotification = notifs.gameObject;
            notif.container = Ui.Panel(notifs, "notifRows").transform;
            // The notification row template lives under the prefabs holder, with its text and its
            // read button.
            notif.element = Add<UINotification>(prefabs, "notifRow");
            notif.element.message = Ui.Label(notif.element.transform, "notifText");
            notif.element.ok = Ui.Button(notif.element.transform, "btnRead", "Lu");
            Ui.Button(notifs, "btnCloseNotifs", "Fermer", menu.showNotifications);

            // Footer: panels opened from the room list.
            Transform footer = Ui.Panel(c, "footer").transform;
            menu.footerLeft = footer.gameObject;
            var btnFriends = Ui.Button(footer, "btnFriends", "Amis", menu.toFriends);
            // Opening the friends panel from the footer also asks FriendsManager for the friend
            // list.
            btnFriends.onClick.AddPersistentListener(friends.GetFriends);
            Ui.Button(footer, "btnParis", "Paris", menu.toParis);
            Ui.Button(footer, "btnNotifs", "Notifications", menu.showNotifications);
            // The red notification badge starts hidden.
            notif.n_ico = Ui.Image(footer, "notifBadge", Color.red).gameObject;
            notif.n_ico.SetActive(false);
            Ui.Button(footer, "btnSport", "Paris sportifs", menu.ToPariSportif);
            var btnChat = Ui.Button(footer, "btnChat", "Chat", () => chat.panelChat.SetActive(true));
            // After the chat panel is shown, its content is refreshed.
            btnChat.onClick.AddPersistentListener(chat.RefreshChat);
            window.buttonToLobby = Ui.Button(footer, "btnToLobby", "Retourner au lobby", menu.toLobby);
            window.buttonTchatLobby = Ui.Button(footer, "btnLobbyChat", "Chat du lobby", () =>
            {
                // Opening the panel selects tab 0 (UIOngletChat.OnEnable): pick the room tab after.
                chat.panelChat.SetActive(true);
                // Index 2 is "tabChatRoom" in BuildChat's names, the room tab.
                chat.panelChat.GetComponentInChildren<UIOngletChat>().Execute(2);
                // The state is set after the tab switch, and RefreshChat then runs with it.
                chat.State = ChatState.ROOM;
                chat.RefreshChat();
            });

            // Overlays last, so they lie on top.
            menu.panelInProgress = Ui.Panel(c, "inProgress", false);
            // The waiting overlay is a black Image carrying the UIAlpha component.
            menu.panelInProgress.AddComponent<Image>().color = new Color(0, 0, 0);
            menu.panelInProgress.AddComponent<UIAlpha>().targetAlpha = 180;
            Ui.Label(menu.panelInProgress.transform, "inProgressText", "Veuillez patienter...");
            var loading = Add<LoadingAsync>(c, "loading");
            // The loading overlay starts hidden, and it is its own targetActive.
            loading.gameObject.SetActive(false);
            menu.loading = loading;
            loading.targetActive = loading.gameObject;
            loading.progress = Ui.Image(loading.transform, "progress", Yes);
            // The progress bar starts empty.
            loading.progress.fillAmount = 0;
            loading.jtext = Ui.Label(loading.transform, "loadingText", "Chargement").gameObject.AddComponent<JuicedText>();
            var icon = Ui.Image(loading.transform, "icon", Color.white).gameObject;
            icon.AddComponent<Rotate>();
            // Four 16 × 16 sprites, loading0 to loading3, are made at runtime for the animated
            // icon, so it needs no image files.
            icon.AddComponent<UIAnimateSprite>().sprites = Enumerable.Range(0, 4).Select(k =>
            {
                Sprite s = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), Vector2.zero);
                s.name = "loading" + k;
                return s;
            }).ToArray();

            // loginManager is the last field filled before activation.
            menu.loginManager = login;
            // Activating the root starts every component below it in one go, in the hierarchy
            // order the managers were added in.
            root.SetActive(true);
        }

        static UIButtonGroup.NamedButton Named(string name, Button b)
        {
            return new UIButtonGroup.NamedButton { name = name, button = b };
        }

        /// <summary>
        /// The account panel holds the login form, which starts shown, and the registration form,
        /// which starts hidden.
        /// </summary>
        static void BuildAccount(Transform c, MainMenuManager menu, LoginManager login)
        {
            Transform account = Ui.Panel(c, "panelAccount").transform;
            menu.panelAccount = account.gameObject;

            Transform pl = Ui.Panel(account, "panelLogin").transform;
            login.panelLogin = pl.gameObject;
            login.loginEmail = Ui.Input(pl, "loginEmail");
            // When editing of the email ends, the typed text is passed to login.changePass.
            login.loginEmail.onEndEdit.AddPersistentListener(login.changePass);
            login.loginMdp = Ui.Input(pl, "loginPwd");
            // The password fields use masked input.
            login.loginMdp.contentType = InputField.ContentType.Password;
            login.toggleRememberMe = Ui.Toggle(pl, "rememberMe");
            Ui.Button(pl, "btnLogin", "Connexion", login.LoginInit);
            Ui.Button(pl, "btnLoginSocket", "Connexion (socket)", login.LoginSocket);
            Ui.Button(pl, "btnToRegister", "Créer un compte", login.ToRegistration);

            Transform pr = Ui.Panel(account, "panelRegistration", false).transform;
            login.panelRegistration = pr.gameObject;
            login.regNom = Ui.Input(pr, "regNom");
            login.regPrenom = Ui.Input(pr, "regPrenom");
            login.regPseudo = Ui.Input(pr, "regPseudo");
            login.regEmail = Ui.Input(pr, "regEmail");
            login.regMdp = Ui.Input(pr, "regPwd");
            login.regMdp.contentType = InputField.ContentType.Password;
            login.regMdp2 = Ui.Input(pr, "regPwd2");
            login.regMdp2.contentType = InputField.ContentType.Password;
            login.regTel1 = Ui.Input(pr, "regTel1");
            login.regTel2 = Ui.Input(pr, "regTel2");
            login.regAdresse = Ui.Input(pr, "regAdresse");
            login.regPays = Ui.Input(pr, "regPays");
            login.regIdVille = Ui.Input(pr, "regVille");
            login.regBirthDay = Ui.Input(pr, "regBirthDay");
            // The sex choice is a ToggleGroup with M on and F off; both toggles get the group, so
            // they act as one choice.
            login.regSexe = Ui.Panel(pr, "regSexe").AddComponent<ToggleGroup>();
            Ui.Toggle(login.regSexe.transform, "M", true, login.regSexe);
            Ui.Toggle(login.regSexe.transform, "F", false, login.regSexe);
            login.acceptCondition = Ui.Toggle(pr, "acceptCondition");
            // Registration starts from login.SignupInit; the other button switches back to the
            // login form.
            Ui.Button(pr, "btnRegister", "S'inscrire", login.SignupInit);
            Ui.Button(pr, "btnToLogin", "J'ai déjà un compte", login.ToLogin);
        }

        /// <summary>
        /// Builds the hidden settings panel with its own SettingManager, fills its fields and
        /// returns it.
        /// </summary>
        static SettingManager BuildSettings(Transform c, Transform prefabs)
        {
            Transform p = Ui.Panel(c, "panelSettings", false).transform;
            var s = p.gameObject.AddComponent<SettingManager>();
            s.yes = Yes;
            s.no = No;
            // Buttons come in on/off pairs, each calling the same switch method with the opposite
            // value.
            s.sonsOn = Ui.Button(p, "sonsOn", "Son activé", () => s.switchSound(true));
            s.sonsOff = Ui.Button(p, "sonsOff", "Son coupé", () => s.switchSound(false));
            s.effetOn = Ui.Button(p, "effetOn", "Effets activés", () => s.switchEffect(true));
            s.effetOff = Ui.Button(p, "effetOff", "Effets coupés", () => s.switchEffect(false));
            s.authOn = Ui.Button(p, "authOn", "Connexion auto", () => s.switchAuthentication(true));
            s.authOff = Ui.Button(p, "authOff", "Pas de connexion auto", () => s.switchAuthentication(false));
            // Quality uses 0 for the low button and 1 for the high one; the controller choice is
            // passed as the strings "arrows" and "fingers".
            s.qualiteFaible = Ui.Button(p, "qualiteFaible", "Qualité faible", () => s.switchQuality(0));
            s.qualiteEleve = Ui.Button(p, "qualiteEleve", "Qualité élevée", () => s.switchQuality(1));
            s.arrows = Ui.Button(p, "arrows", "Flèches", () => s.switchController("arrows"));
            s.fingers = Ui.Button(p, "fingers", "Doigts", () => s.switchController("fingers"));
            Ui.Button(p, "btnReset", "Effacer les données", s.OnResetData);
            s.settingContainer = Ui.Panel(p, "accounts").transform;
            // The account row template sits under prefabs and holds a mail label and a delete
            // button.
            s.uieplayersetting = Add<UIEPlayerSetting>(prefabs, "account");
            s.uieplayersetting.mailText = Ui.Label(s.uieplayersetting.transform, "accountMail");
            s.uieplayersetting.deleteButton = Ui.Button(s.uieplayersetting.transform, "btnDeleteAccount", "Supprimer");
            return s;
        }

        /// <summary>
        /// Builds a room row template of type T, with the four labels that every Room uses.
        /// </summary>
        static T Row<T>(Transform prefabs, string name) where T : Room
        {
            var go = Ui.Panel(prefabs, name);
            // The Image gives the row's Button something to receive clicks on.
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            var r = go.AddComponent<T>();
            r.defi = new DefiInfo(); // a serialized field: never null in a Unity prefab
            r.player = Ui.Label(go.transform, "player");
            r.mise = Ui.Label(go.transform, "mise");
            r.gameType = Ui.Label(go.transform, "gameType");
            r.time = Ui.Label(go.transform, "time");
            return r;
        }

        static UIGameProperty GameProperty(Transform parent, string name)
        {
            var p = Add<UIGameProperty>(parent, name);
            p.Label = Ui.Label(p.transform, "label");
            // Three value labels, each inside its own v0 to v2 panel.
            p.elements = Enumerable.Range(0, 3).Select(k => Ui.Label(Ui.Panel(p.transform, "v" + k).transform, "value")).ToArray();
            // Lobby properties start hidden.
            p.gameObject.SetActive(false);
            return p;
        }

        /// <summary>One reusable creation-form row: input, radio and min/max widgets.</summary>
        static UIProperty Property(Transform parent, string name)
        {
            // Each row holds all three kinds of widget (input, radio, min/max), each in its own
            // group panel.
            var p = Add<UIProperty>(parent, name);
            Transform t = p.transform;
            p.on = On;
            p.off = Off;
            p.label = Ui.Label(t, "label");
            p.labelReadeOnly = Ui.Label(t, "readonly");
            p.labelValue = Ui.Label(t, "value");
            p._input = Ui.Panel(t, "input");
            p.inputField = Enumerable.Range(0, 3).Select(k => Ui.Input(p._input.transform, "in" + k, "10")).ToArray();
            p._radio = Ui.Panel(t, "radio");
            // Five radio buttons with empty labels.
            p.radioButtons = Enumerable.Range(0, 5).Select(k => Ui.Button(p._radio.transform, "r" + k, "")).ToArray();
            p._minmax = Ui.Panel(t, "minmax");
            // Three min/max rows, each with minus, value and plus, in that order.
            p.rangedInputs = Enumerable.Range(0, 3).Select(k =>
            {
                Transform m = Ui.Panel(p._minmax.transform, "mm" + k).transform;
                return new UIProperty.InputRanged
                {
                    main = m.gameObject,
                    Decrease = Ui.Button(m, "minus", "-"),
                    Label = Ui.Label(m, "value"),
                    Increase = Ui.Button(m, "plus", "+"),
                };
            }).ToArray();
            // Rows start hidden, like the lobby properties.
            p.gameObject.SetActive(false);
            return p;
        }

        /// <summary>
        /// Fills the friends panel with three tabs, three lists and three row templates, and keeps
        /// them in FriendsManager.
        /// </summary>
        static void BuildFriends(Transform c, Transform prefabs, MainMenuManager menu, FriendsManager f)
        {
            Transform p = Ui.Panel(c, "panelFriends", false).transform;
            menu.panelFriends = p.gameObject;
            f.ON = On;
            f.OFF = Off;
            // Each tab button switches to its list, and the friends and requests tabs also fetch
            // their data.
            f.btnFriends = Ui.Button(p, "tabFriends", "Amis", f.toPanelfriendsresearch);
            f.btnFriends.onClick.AddPersistentListener(f.GetFriends);
            f.btnFriendsRequest = Ui.Button(p, "tabRequests", "Demandes", f.toPanelFriendsRequestes);
            f.btnFriendsRequest.onClick.AddPersistentListener(f.GetFriendRequest);
            f.btnPlayer = Ui.Button(p, "tabPlayers", "Joueurs", f.toPanelPlayerresearch);
            Ui.Button(p, "btnCloseFriends", "Fermer", menu.toFriends);

            // The friends list is the one visible at first; requests and player search start
            // hidden.
            Transform list = Ui.Panel(p, "friendsList").transform;
            f.Panelfriendsresearch = list.gameObject;
            f.friendName = Ui.Input(list, "friendFilter");
            f.friendsContainer = Ui.Panel(list, "friendRows").transform;
            Transform req = Ui.Panel(p, "requestsList", false).transform;
            f.PanelFriendsRequestes = req.gameObject;
            f.requestContainer = Ui.Panel(req, "requestRows").transform;
            Transform search = Ui.Panel(p, "playersSearch", false).transform;
            f.PanelPlayerresearch = search.gameObject;
            f.playerName = Ui.Input(search, "playerSearch");
            // The player search runs on every change of the text, not only when editing ends.
            f.playerName.onValueChanged.AddPersistentListener(f.searchPlayer);
            f.identifiant = Ui.Input(search, "identifiant");
            // The identifiant input exists but starts hidden.
            f.identifiant.gameObject.SetActive(false);
            f.playersContainer = Ui.Panel(search, "playerRows").transform;

            f.uieFriend = Add<UIEFriend>(prefabs, "friendRow");
            f.uieFriend.labelPseudo = Ui.Label(f.uieFriend.transform, "pseudo");
            f.uieFriend.buttonDefier = Ui.Button(f.uieFriend.transform, "btnDefier", "Défier");
            f.uieFriend.buttonChat = Ui.Button(f.uieFriend.transform, "btnChatFriend", "Discuter");

            f.uiePlayer = Add<UIEPlayer>(prefabs, "playerRow");
            f.uiePlayer.labelPseudo = Ui.Label(f.uiePlayer.transform, "pseudo");
            f.uiePlayer.button = Ui.Button(f.uiePlayer.transform, "btnAddFriend", "Ajouter");
            // bouton is the add button's GameObject, so the button and the hidden "sent" text can
            // be swapped.
            f.uiePlayer.bouton = f.uiePlayer.button.gameObject;
            f.uiePlayer.sendText = Ui.Label(f.uiePlayer.transform, "sent", "Demande envoyée").gameObject;
            f.uiePlayer.sendText.SetActive(false);

            f.uieRequest = Add<UIEFriendRequest>(prefabs, "requestRow");
            Transform r = f.uieRequest.transform;
            f.uieRequest.labelPseudo = Ui.Label(r, "pseudo");
            f.uieRequest.bouton = Ui.Panel(r, "buttons");
            f.uieRequest.acceptBtn = Ui.Button(f.uieRequest.bouton.transform, "btnAcceptFriend", "Accepter");
            f.uieRequest.refuseBtn = Ui.Button(f.uieRequest.bouton.transform, "btnRefuseFriend", "Refuser");
            f.uieRequest.acceptText = Ui.Label(r, "accepted", "Acceptée").gameObject;
            f.uieRequest.refuseText = Ui.Label(r, "refused", "Refusée").gameObject;
            // A request row shows its accept and refuse buttons at first; both result texts start
            // hidden.
            f.uieRequest.acceptText.SetActive(false);
            f.uieRequest.refuseText.SetActive(false);
        }

        /// <summary>
        /// Fills the bet panel and the bet info panel for PariManager; both start hidden.
        /// </summary>
        static void BuildParis(Transform c, Transform prefabs, MainMenuManager menu, PariManager p)
        {
            Transform t = Ui.Panel(c, "panelParis", false).transform;
            menu.panelParis = t.gameObject;
            p.sliderMise = Ui.Slider(t, "miseSlider", 10, 1000);
            p.sliderMiseLabel = Ui.Label(t, "miseLabel");
            p.sliderMise2 = Ui.Slider(t, "miseSlider2", 10, 1000);
            p.sliderMiseLabel2 = Ui.Label(t, "miseLabel2");
            p.labelGain = Ui.Label(t, "gainLabel");
            p.friendName = Ui.Input(t, "betFriend");
            // The users panel is also the container that player rows go into.
            p.dropDownUsers = Ui.Panel(t, "betUsers");
            p.playerContainer = p.dropDownUsers.transform;
            p.sendPariBtn = Ui.Button(t, "btnSendBet", "Envoyer le pari");
            Ui.Button(t, "btnCloseParis", "Fermer", menu.toParis);

            // The bet player row is its own template, apart from the friends one, and uses the
            // friend field for its choose button.
            p.uiePlayer = Add<UIEPlayer>(prefabs, "betPlayerRow");
            p.uiePlayer.labelPseudo = Ui.Label(p.uiePlayer.transform, "pseudo");
            p.uiePlayer.friend = Ui.Button(p.uiePlayer.transform, "btnChoose", "Choisir");

            Transform info = Ui.Panel(c, "betInfo", false).transform;
            p.panelInfo = info.gameObject;
            p.joueur1 = Ui.Label(info, "betJoueur1");
            p.joueur2 = Ui.Label(info, "betJoueur2");
            p.mise1 = Ui.Label(info, "betMise1");
            p.mise2 = Ui.Label(info, "betMise2");
            p.parieur1 = Ui.Label(info, "betParieur1");
            p.parieur2 = Ui.Label(info, "betParieur2");
            p.gain = Ui.Label(info, "betGain");
            p.accept = Ui.Button(info, "btnAcceptBet", "Accepter");
            p.deny = Ui.Button(info, "btnRefuseBet", "Refuser");
            Ui.Button(info, "btnCloseBet", "Fermer", () => info.gameObject.SetActive(false));
        }

        static void BuildJeton(Transform c, Transform prefabs, MainMenuManager menu, JetonManager j)
        {
            // The token panel, with the purchase widgets and the history, starts hidden.
            Transform t = Ui.Panel(c, "panelJeton", false).transform;
            menu.panelJeton = t.gameObject;
            // The token panel's widgets: it starts (reads the price) when the panel first opens.
            var iap = t.gameObject.AddComponent<IAPManager>();
            Ui.Button(t, "btnHistory", "Historique", j.toHistorique);
            Ui.Button(t, "btnShop", "Boutique en ligne", menu.toJeton);
            Ui.Button(t, "btnCloseJeton", "Fermer", () => t.gameObject.SetActive(false));

            iap.labelCoin = Ui.Label(t, "iapCoins");
            iap.btnDecreaseCoin = Ui.Button(t, "coinMinus", "-");
            iap.btnIncreaseCoin = Ui.Button(t, "coinPlus", "+");
            iap.labelAr = Ui.Label(t, "iapAr");
            iap.btnDecreaseAr = Ui.Button(t, "arMinus", "-");
            iap.btnIncreaseAr = Ui.Button(t, "arPlus", "+");
            iap.textPassword = Ui.Input(t, "iapPwd");
            iap.textPassword.contentType = InputField.ContentType.Password;
            iap.btnPurchase = Ui.Button(t, "btnBuy", "Acheter");
            iap.btnSell = Ui.Button(t, "btnSell", "Vendre");
            // The purchase error panel starts hidden, with its message label inside.
            iap.error = Ui.Panel(t, "iapError", false);
            iap.errorMessage = Ui.Label(iap.error.transform, "iapMessage");

            Transform h = Ui.Panel(t, "history", false).transform;
            j.historiquePanel = h.gameObject;
            Ui.Label(h, "historyTitle", "Historique des jetons");
            j.loaderUI = Ui.Label(h, "historyLoading", "Chargement...").gameObject;
            // The history uses a DynamicScrollRect whose content is the historyRows panel.
            j.scrollView = Add<DynamicScrollRect>(h, "historyScroll");
            j.scrollView.content = Ui.Panel(j.scrollView.transform, "historyRows").GetComponent<RectTransform>();
            j.green = Yes;
            j.white = Color.white;
            var row = Ui.Panel(prefabs, "mvtRow");
            row.AddComponent<Image>();
            // The five labels are named with double underscores and are added before UIEMvtJeton,
            // so they already exist on the row when the component is added.
            foreach (var n in new[] { "__date__", "__heure__", "__operation__", "__credit__", "__situation__" })
                Ui.Label(row.transform, n);
            row.AddComponent<UIEMvtJeton>();
            j.uieMvtJeton = row;
        }

        /// <summary>
        /// Fills the chat panel for ChatManager, with three tabs, the line list, the input and a
        /// line template.
        /// </summary>
        static void BuildChat(Transform c, Transform prefabs, ChatManager chat)
        {
            Transform t = Ui.Panel(c, "panelChat", false).transform;
            chat.panelChat = t.gameObject;
            var tabs = Add<UIOngletChat>(t, "chatTabs");
            string[] names = { "tabChatPublic", "tabChatFriend", "tabChatRoom" };
            string[] labels = { "Public", "Ami", "Salle" };
            // Tab order sets the indices: 0 public, 1 friend, 2 room; the lobby chat button relies
            // on 2.
            tabs.onglets = names.Select((n, i) =>
            {
                var b = Ui.Button(tabs.transform, n, labels[i]);
                // As with the room tabs, only tab 0 starts tinted as selected.
                b.GetComponent<Image>().color = i == 0 ? On : Off;
                return new UIOnglet.Onglet { _name = n, button = b };
            }).ToArray();
            chat.labelFriend = Ui.Label(t, "chatFriend");
            chat.container = Ui.Panel(t, "chatLines").transform;
            chat.input = Ui.Input(t, "chatInput");
            chat.buttonSend = Ui.Button(t, "btnSend", "Envoyer");
            Ui.Button(t, "btnCloseChat", "Fermer", () => t.gameObject.SetActive(false));
            chat.element = Add<UIEChat>(prefabs, "chatLine");
            chat.element.labelPseudo = Ui.Label(chat.element.transform, "pseudo");
            chat.element.message = Ui.Label(chat.element.transform, "message");
        }

        /// <summary>
        /// Fills the challenge info panel, which starts hidden, for ChallengeManager.
        /// </summary>
        static void BuildChallenge(Transform c, ChallengeManager ch)
        {
            Transform t = Ui.Panel(c, "challengeInfo", false).transform;
            ch.panel = t.gameObject;
            ch.labelPseudo = Ui.Label(t, "defiPseudo");
            ch.labelMise = Ui.Label(t, "defiMise");
            ch.labelGrid = Ui.Label(t, "defiGrid");
            ch.labelTime = Ui.Label(t, "defiTime");
            ch.labelPoint = Ui.Label(t, "defiPoints");
            // The accept button gets no listener here; the close button only hides the panel.
            ch.buttonAccept = Ui.Button(t, "btnAcceptDefi", "Accepter le défi");
            Ui.Button(t, "btnCloseDefi", "Fermer", () => t.gameObject.SetActive(false));
        }
    }
}
