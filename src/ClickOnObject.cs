using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// Each pointer release paints the SpriteRenderer with the next entry of randomColors, cycling.
/// </summary>
public class ClickOnObject : MonoBehaviour, IPointerUpHandler, IPointerClickHandler
{
    public Color[] randomColors;
    bool BlockedByUI;
    int colorIndex;
    public void OnPointerClick(PointerEventData eventData)
    {
        print("click");
    }
    public void OnPointerUp(PointerEventData eventData)
    {
       ChangeColor(this.transform);

    }

    public void PrintName()
    {
        print(this.name);
    }
    void ChangeColor(Transform obj)
    {
        // randomColors must not be empty. colorIndex wraps to 0 after the last entry, so with 3 colours the
        // order is 0, 1, 2, 0.
        GetComponent<SpriteRenderer>().color = randomColors[colorIndex];
        colorIndex++;

        if (colorIndex >= randomColors.Length)
        {
            colorIndex = 0;
        }
    }
}
