// Stands in for the Unity editor's Game scene: the match screen (UIGameManager and its panels), the
// board with its squares and the board camera, made in code.
using Bramevex;
using Bramevex.Management.Game;
using Bramevex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class GameScene
    {
        public static void Build()
        {
            // n is read from BoardManager's static boardSize, so the board, camera framing and
            // camera limit below all scale with that one value.
            int n = BoardManager.boardSize;
            // Midpoint of the indices 0 to n - 1, taken as a float so an even n lands between two
            // squares: for n = 10, centre = 4.5; for n = 9, centre = 4.
            float centre = (n - 1) / 2f;

            // The board: a tappable background under the squares (sq_X_Y), dots (dot_X_Y) and the line.
            var background = new GameObject("Background");
            // z = 1 keeps the background further from the camera at z = -10 than anything at z =
            // 0, so it draws behind the board pieces.
            background.transform.position = new Vector3(centre, centre, 1);
            // Scaling by n in x and y makes the background as wide and tall as the board's n index
            // positions.
            background.transform.localScale = new Vector3(n, n, 1);
            background.AddComponent<SpriteRenderer>().color = new Color(0.93f, 0.9f, 0.82f);
            // The colour list ends with the background's starting colour, so that colour stays one
            // of the choices.
            background.AddComponent<ClickOnObject>().randomColors = new[] { new Color(0.85f, 0.92f, 0.85f), new Color(0.85f, 0.88f, 0.95f), new Color(0.93f, 0.9f, 0.82f) };

            // Board pieces are created as prefabs and handed to BoardManager, which keeps them in
            // its fields.
            var board = new GameObject("Board").AddComponent<BoardManager>();
            board.squarePrefab = Prefab("Square", new Color(1f, 0.98f, 0.92f), typeof(Square));
            board.dotPrefab = Prefab("Dot", Color.white);
            // Dots are half the size of a square on each axis.
            board.dotPrefab.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            // Passing null for the colour leaves the line without a SpriteRenderer, so the
            // LineRenderer is its only visible part.
            board.linePrefab = Prefab("Line", null, typeof(LineRenderer), typeof(LineBoard));
            var line = board.linePrefab.GetComponent<LineRenderer>();
            // Two points give one straight segment.
            line.positionCount = 2;
            line.startWidth = line.endWidth = 0.2f;

            var cameraObject = new GameObject("Main Camera");
            cameraObject.transform.position = new Vector3(0, 0, -10); // BoardCamera centres it on the board
            var camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            // An orthographic size is half the visible height, so n / 2 + 1 shows the board plus
            // one unit above and below: for n = 10 the view is 12 units tall.
            camera.orthographicSize = n / 2f + 1;
            cameraObject.AddComponent<AudioSource>();
            // maxSize = n + 2 is exactly twice the starting orthographic size of n / 2 + 1.
            cameraObject.AddComponent<BoardCamera>().maxSize = n + 2;

            // The message box prefab lives in the repository, as in the menu.
            var repository = Ui.Repository(Ui.Panel(null, "Prefabs", false).transform);
            // The message box's yes and no buttons get the same click sound as the scene's own
            // buttons.
            Sound(repository.messageBox.yes);
            Sound(repository.messageBox.no);
            // Scriptable receives the repository, so the message box prefab can be reached through
            // it.
            new GameObject("Scriptable").AddComponent<Scriptable>().UI_Data = repository;

            var canvas = Ui.Panel(null, "Canvas");
            canvas.AddComponent<Canvas>();
            var c = canvas.transform;
            // Every panel and widget below is stored in a UIGameManager field, so it works on
            // these objects and not on lookups by name.
            var ui = Ui.Add<UIGameManager>(Ui.Panel(c, "GameUI"));
            ui.state = UIGameManager.GameState.GAME;
            ui.winnerString = "Vous avez gagné!";
            ui.loserString = "Vous avez perdu!";
            ui.white = Color.white;
            ui.gray = new Color(0.5f, 0.5f, 0.5f);
            ui.green = new Color(0.2f, 0.7f, 0.3f);
            ui.orange = new Color(1f, 0.6f, 0f);
            ui.bgGray = new Color(0.3f, 0.3f, 0.3f);

            // The assignment sets ui.panelGame and also gives the transform that parents the match
            // widgets.
            var game = (ui.panelGame = Ui.Panel(c, "PanelGame")).transform;
            ui.labelJ1 = Ui.Label(game, "J1");
            ui.labelP1 = Ui.Label(game, "P1");
            ui.labelJ2 = Ui.Label(game, "J2");
            ui.labelP2 = Ui.Label(game, "P2");
            ui.gain = Ui.Label(game, "Gain");
            ui.labelWaitFor = Ui.Label(game, "WaitFor");
            ui.strokeAnimator = ui.labelWaitFor.gameObject.AddComponent<Animator>();
            // The timer background starts with the same bgGray that the manager holds.
            ui.bgTimer = Ui.Image(game, "Timer", ui.bgGray);
            ui.labelTime = Ui.Label(ui.bgTimer.transform, "Time");
            ui.btnHome = Sound(Ui.Button(game, "btnHome", "Menu"));
            // Both help texts are built, and the manager holds each as a GameObject.
            ui.help_android = Ui.Label(game, "HelpAndroid", "Touchez une case pour placer un point; pincez pour zoomer, glissez pour déplacer la vue").gameObject;
            ui.help_standalone = Ui.Label(game, "HelpStandalone", "Cliquez sur une case pour placer un point; molette pour zoomer").gameObject;

            var controller = (ui.panelController = Ui.Panel(game, "Controller")).transform;
            ui.btnPLUS = Ui.Button(controller, "btnPLUS", "+");
            ui.btnMINUS = Ui.Button(controller, "btnMINUS", "-");
            ui.JoystickContainer = Ui.Panel(controller, "Joystick");
            ui.btnToggleController = Ui.Toggle(controller, "btnToggleController", true);
            // The toggle's value becomes the joystick panel's active state, so unchecking it hides
            // the four direction buttons.
            ui.btnToggleController.onValueChanged.AddPersistentListener(ui.JoystickContainer.SetActive);
            var joystick = ui.JoystickContainer.transform;
            ui.btnUp = Ui.Button(joystick, "btnUp", "^");
            ui.btnDown = Ui.Button(joystick, "btnDown", "v");
            ui.btnLeft = Ui.Button(joystick, "btnLeft", "<");
            ui.btnRight = Ui.Button(joystick, "btnRight", ">");

            var profiler = Ui.Add<KProfiler>(Ui.Panel(game, "Profiler"));
            profiler.fps = Ui.Label(profiler.transform, "Fps");
            profiler.ping = Ui.Label(profiler.transform, "Ping");

            // The pause menu that btnHome toggles: give up (player) or leave (spectator), sound, effects.
            var menu = (ui.panelMenu = Ui.Panel(c, "PanelMenu")).transform;
            ui.btnGiveup = Sound(Ui.Button(menu, "btnGiveup", "Abandonner"));
            ui.btnGetOut = Sound(Ui.Button(menu, "btnGetOut", "Quitter"));
            ui.btnSound = Sound(Ui.Button(menu, "btnSound", "Son"));
            ui.txtSound = ui.btnSound.GetComponentInChildren<Text>();
            ui.btnEffect = Sound(Ui.Button(menu, "btnEffect", "Effets"));
            ui.txtEffect = ui.btnEffect.GetComponentInChildren<Text>();

            // The result panel starts hidden and holds the win or lose text and the end-of-game
            // counter.
            var result = (ui.panelPlayerStatistic = Ui.Panel(c, "PanelResult", false)).transform;
            ui.labelWinLose = Ui.Label(result, "WinLose");
            ui.labelEndGameCounter = Ui.Label(result, "EndGameCounter");
            // The back button calls ui.BackToMainMenu directly and isn't kept in a field.
            Sound(Ui.Button(result, "btnBackToMenu", "Retour au menu", ui.BackToMainMenu));

            // The spectator and connection panels start hidden, each with one fixed label.
            ui.panelSpectatorStatistic = Ui.Panel(c, "PanelSpectatorStatistic", false);
            Ui.Label(ui.panelSpectatorStatistic.transform, "Label", "Fin du match");
            ui.panelSpectatorBet = Ui.Panel(c, "PanelSpectatorBet", false);
            Ui.Label(ui.panelSpectatorBet.transform, "Label", "Le match va commencer");
            ui.panelLostConnection = Ui.Panel(c, "PanelLostConnection", false);
            Ui.Label(ui.panelLostConnection.transform, "Label", "Connexion perdue, reconnexion en cours...");
        }

        /// <summary>An inactive board prefab with a SpriteRenderer of the given colour (none when null).</summary>
        static GameObject Prefab(string name, Color? color, params System.Type[] components)
        {
            // One plain GameObject per prefab.
            var go = new GameObject(name);
            // It is made inactive before any component is added, so Unity runs no Awake or Update
            // on the prefab itself; only active copies run their scripts.
            go.SetActive(false);
            // A null colour means no SpriteRenderer at all, not a transparent one.
            if (color.HasValue) go.AddComponent<SpriteRenderer>().color = color.Value;
            // Components are added in the given order, after the optional SpriteRenderer.
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        /// <summary>Adds the click sound that the scene's buttons play on press.</summary>
        static Button Sound(Button button)
        {
            // Each call adds a new UISoundButton, so calling this twice on one button gives it
            // two.
            button.gameObject.AddComponent<UISoundButton>().sound = new SoundManager.Sound { key = "click" };
            return button;
        }
    }
}
