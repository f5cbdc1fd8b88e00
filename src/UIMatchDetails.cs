/*
 * Match details panel holding team, score, date, status, location and entry references. Init calls
 * ClearChilds on butContainer, and element is the row template for its entries.
 */
using Bramevex.Core;
using Bramevex.UI;
using Bramevex.Util;
using UnityEngine;
using UnityEngine.UI;

public class UIMatchDetails : MonoBehaviour
{
    public Image icoA, icoB;
    public Text teamA, teamB;
    public Text score;
    public Text date,hour;
    public Text stat;

    public Text Localisation;

    public Transform butContainer;

    [Space(15)]
    public UIButElement element;
    public void Init()
    {
        butContainer.ClearChilds();

    }

}
