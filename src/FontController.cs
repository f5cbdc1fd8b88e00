/*
 * Walks a Transform hierarchy depth-first and sets each Text component found to fontText. When
 * changeSize is on, it also sets the size to fontSize.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontController : MonoBehaviour
{
    public Canvas canvas;

    public Font fontText;
    public GameObject[] prefabs;

    public bool changeSize;

    public int fontSize = 28;

    void Start()
    {
    }

    public void changeFonts(Transform target)
    {
        for (int i = 0; i < target.childCount; i++)
        {
            Text text = target.GetChild(i).GetComponent<Text>();
            if (text)
            {
                text.font = fontText;

                if (changeSize)
                {
                    text.fontSize = fontSize;
                }
            }
            // Recurses into every child, even one without a Text, so grandchildren are reached.
            // The target itself is not changed.
            changeFonts(target.GetChild(i));
        }
    }
}
