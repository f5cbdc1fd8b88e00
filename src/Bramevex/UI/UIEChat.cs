/*
 * Shows one chat message. Init keeps the sender name and text in properties and copies them to the
 * two labels; Refresh does the same from a ChatManager.SMS.
 */
using Bramevex.Management.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Bramevex.UI
{
    public class UIEChat : MonoBehaviour
    {

        public Text message;
        public Text labelPseudo;

        public string Message { get; set; }
        public string Name { get; set; }


        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void Init(string name, string m)
        {
            Message = m;
            Name = name;
            message.text = Message;
            labelPseudo.text = Name;
        }
        /// <summary>
        /// SMS fields map to Init in name-then-message order.
        /// </summary>
        public void Refresh(ChatManager.SMS sms)
        {
            Init(sms.Name, sms.Message);
        }
    }
}
