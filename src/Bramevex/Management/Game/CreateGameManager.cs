/*
 * Lets the player pick one of two game types with a pair of toggles and exposes the choice
 * statically through the last started instance. Turning one toggle on turns the other off, and jdp
 * starts on. It also reads a grid side from a surface string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.Management.Game
{
    
    public class CreateGameManager : MonoBehaviour
    {

        // CHOSE GAME
        public Toggle toggle_jdp, toggle_farintany;

        /// <summary>
        /// Needs Start to have run, because Instance is null before then. With both toggles off, it
        /// reports FARITANY.
        /// </summary>
        public static Enums.GameType GAME_TYPE => GetSelectedType(Instance);

        private static CreateGameManager Instance;

        // Start is called before the first frame update
        void Start()
        {
            Instance = this;
            toggle_jdp.isOn = true; // by default
            toggle_jdp.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                    toggle_farintany.isOn = false;
            });
            toggle_farintany.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                    toggle_jdp.isOn = false;
            });
                

        }

        public GameObject[] typeBoards;
        public static Enums.GameType GetSelectedType(CreateGameManager instance)
        {
            if (instance.toggle_jdp.isOn)
            {
                return Enums.GameType.JEU_DE_POINT;
            }
            else return Enums.GameType.FARITANY;

        }

        /// <summary>
        /// The side of a square grid: "20x20" gives 20.
        /// </summary>
        public static int getGridSize(string surface)
        {
            return int.Parse(surface.Split('x')[0]);
        }
    }

}
