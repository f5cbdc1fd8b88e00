using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// This class handles the customization of the number object UI
/// </summary>
namespace Bramevex.UI
{
    /// <summary>
    /// Only holds a Text reference. Start and Update do nothing.
    /// </summary>
    public class UIENumber : MonoBehaviour
    {
        public Text numberText;
        void Start()
        {

        }

        void Update()
        {

        }
    }

}
