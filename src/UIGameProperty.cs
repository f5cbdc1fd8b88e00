/*
 * Shows a label with either one text value or a pair of texts. It switches the parent objects so
 * that only one layout is visible.
 */
using Bramevex.Management.Game;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// This class handles the customization of the game property UI object
/// </summary>
public class UIGameProperty : MonoBehaviour
{
    public Text Label;
    public Text[] elements;
    public void Initialize(string Label, object value)
    {
        this.Label.text = Label;
        string str = value as string;
        // Any non-string value is cast to string[], which needs at least two entries. Other types
        // give null and then throw. elements needs three entries.
        if (str == null)
        {
            string[] array = value as string[];
            this.elements[1].text = array[0];
            this.elements[2].text = array[1];
            this.elements[0].transform.parent.gameObject.SetActive(false);
            this.elements[1].transform.parent.gameObject.SetActive(true);
            this.elements[2].transform.parent.gameObject.SetActive(true);
        }
        else
        {
            this.elements[0].text = str;
            this.elements[0].transform.parent.gameObject.SetActive(true);
            this.elements[1].transform.parent.gameObject.SetActive(false);
            this.elements[2].transform.parent.gameObject.SetActive(false);
        }
    }
}
