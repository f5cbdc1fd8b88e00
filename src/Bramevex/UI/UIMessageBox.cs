using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Bramevex.Util;
/// <summary>
/// This class handles message box
/// </summary>
namespace Bramevex.UI
{
    public class UIMessageBox : MonoBehaviour
    {
        public enum MessageType
        {
            YES,
            YES_NO
        }

        //Use this to create a message box if it doesn't exist or just to access it.
        private static UIMessageBox _inst = null;
        /// <summary>
        /// Created on first use under the first Canvas found and stretched to fill it. A destroyed
        /// instance compares false and is created again.
        /// </summary>
        public static UIMessageBox Instance
        {
            get
            {
                if (!_inst)
                {
                    _inst = Instantiate(Scriptable.Instance.UI_Data.messageBox, FindObjectOfType<Canvas>().transform);
                    _inst.transform.position = Vector3.zero;
                    _inst.GetComponent<UnityEngine.RectTransform>().offsetMax = Vector2.zero;
                    _inst.GetComponent<UnityEngine.RectTransform>().offsetMin = Vector2.zero;
                }
                return _inst;
            }
        }

        //UI components
        public Text header;
        public Text message;
        public Button yes;
        public Button no;
        public MessageType messageType = MessageType.YES_NO;

        //Call this function to display a message box
        /// <summary>
        /// Instantiates the message box UI object
        /// </summary>
        /// <param name="header"></param>
        /// <param name="message"></param>
        /// <param name="type"></param>
        /// <param name="onOk"></param>
        public static void OnMessageBox(string header, string message, MessageType type, UnityAction onOk = null)
        {
            Instance.SetActive(true);
            Instance.message.text = message;
            Instance.header.text = header;

			Instance.yes.SetActive(true);
            Instance.no.SetActive(type == MessageType.YES_NO);

            // Old listeners are cleared so an earlier onOk does not run again. onOk is added
            // before killMessage, so it runs first.
            Instance.yes.onClick.RemoveAllListeners();
            Instance.no.onClick.RemoveAllListeners();
            if (onOk != null)
                Instance.yes.onClick.AddListener(onOk);
            Instance.yes.onClick.AddListener(Instance.killMessage);
            Instance.no.onClick.AddListener(Instance.killMessage);
        }

        private void killMessage()
        {
            // StartCoroutine needs an active object, so an inactive box is left as it is.
            if (gameObject.activeInHierarchy)
                StartCoroutine(waitAnimHide(0.1f));
        }
        private IEnumerator waitAnimHide(float time)
        {
            UIScale scale = GetComponentInChildren<UIScale>();
            // Shrinks to zero over time seconds. The box is then hidden, not destroyed, so
            // Instance reuses it.
            UIScale.Scale(scale, transform.localScale, Vector3.zero, time);
            yield return new WaitForSeconds(time);
            _inst.SetActive(false);
        }

    }
}
