using UnityEngine;

namespace Bramevex.Util
{
    public class DoNotDestroy : MonoBehaviour
    {
        private static DoNotDestroy Instance;

        // Use this for initialization
        void Start()
        {
            // Each Start overwrites Instance, so it holds the copy that started last.
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void LateUpdate()
        {
            // Destroy(Instance) removes the component only, not its GameObject.
            if (Instance != this)
            {
                Destroy(Instance);
            }
        }
    }
}
