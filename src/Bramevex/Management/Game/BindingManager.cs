using Bramevex.Enums;
using UnityEngine;

namespace Bramevex.Management.Game
{
    /// <summary>
    /// Carries the game type picked in the menu into the Game scene, where it creates the game
    /// manager. A removed instance (ClearScene) is replaced on the next access.
    /// </summary>
    public class BindingManager : MonoBehaviour
    {
        private static BindingManager instance;
        private static GameObject holder;
        private static GameType type;

        public static BindingManager Instance
        {
            get
            {
                if (!instance)
                {
                    if (!holder)
                    {
                        holder = new GameObject("BindingManager");
                        DontDestroyOnLoad(holder);
                    }
                    instance = holder.AddComponent<BindingManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Static, so the type survives a new instance.
        /// </summary>
        public GameType gameType
        {
            get { return type; }
            set { type = value; }
        }

        public GameManager game;

        public void InstanciateGame()
        {
            GameObject go = new GameObject("GameManager");
            game = gameType == GameType.JEU_DE_POINT ? go.AddComponent<JDPGameManager>() : go.AddComponent<GameManager>();
        }
    }
}
