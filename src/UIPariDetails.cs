/*
 * Bet details panel. toggleMore shows or hides panelMore, and each enable starts with panelMore
 * hidden. Init stores the bet.
 */
using Bramevex.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIPariDetails : MonoBehaviour
{
    public Button btnA, btnB;
    public Text nameA, nameB, miseA, miseB;

    public Button toggleMore;

    public GameObject panelMore;

    PSPari pari;

    // Start is called before the first frame update
    void Start()
    {
        toggleMore.onClick.AddListener(()=> {
            // Reads activeInHierarchy, so the toggle follows the panel's state as shown in the
            // scene.
            panelMore.SetActive(!panelMore.activeInHierarchy);
                });
    }

    public void Init(PSPari pari)
    {
        this.pari = pari;
    }
    private void OnEnable()
    {
        // Resets the extra panel each time the details open.
        panelMore.SetActive(false);
    }


}
