/*
 * Row that SetText fills with one message in its label.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIEmptyElement : MonoBehaviour
{

    public Text label;

    internal void SetText(string v)
    {
        label.text = v;
    }
}
