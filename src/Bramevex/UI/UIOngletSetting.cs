/*
 * Settings tab group whose OnTabChange override does nothing.
 */
using UnityEngine;

namespace Bramevex.UI
{
    public class UIOngletSetting : UIOnglet
    {
        public override void OnTabChange(UIOnglet.Onglet sender)
        {
            
        }
    }
}
