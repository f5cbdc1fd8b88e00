using UnityEngine;

using Bramevex.Management.Game;

namespace Bramevex.Util
{
    public class ClearScene : MonoBehaviour
    {
        void Start()
        {
            // DestroyImmediate removes only the BindingManager components, not their GameObjects,
            // and does so before later Start calls in this frame.
            BindingManager[] gobs = FindObjectsOfType<BindingManager>();
            for (int i = 0; i < gobs.Length; i++)
            {
                DestroyImmediate(gobs[i]);
            }
        }
    }
}
