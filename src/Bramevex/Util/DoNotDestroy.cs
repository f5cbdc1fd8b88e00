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
            // A later copy is removed with its GameObject, once: a destroyed Instance reads as false.
            if (Instance && Instance != this)
            {
                Destroy(Instance.gameObject);
            }
        }
    }
}
