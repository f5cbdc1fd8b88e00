/*
 * On start, removes the BindingManager components that FindObjectsOfType returns. DestroyImmediate
 * removes them at once rather than at the end of the frame.
 */
using UnityEngine;

using Bramevex.Management.Game;

namespace Bramevex.Util
{
    public class ClearScene : MonoBehaviour
    {
        void Start()
        {
            BindingManager[] bindingManagers = FindObjectsOfType<BindingManager>();
            for (int i = 0; i < bindingManagers.Length; i++)
            {
                DestroyImmediate(bindingManagers[i]);
            }
        }
    }
}
