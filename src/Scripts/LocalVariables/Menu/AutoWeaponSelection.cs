/*
 * Toggles the stored auto weapon selection between Random and Alphabetical and mirrors the choice
 * on a label. Start reapplies a stored Random by flipping once, which assumes isToggled starts
 * false.
 */
using TMPro;
using UnityEngine;

public class AutoWeaponSelection : MonoBehaviour
{
    [SerializeField] private bool isToggled;
    [SerializeField] GameObject text;

    private void Start()
    {
        if (PlayerPrefs.GetString("AutoWeaponSelect") == "Random")
        {
            ChangeSetting();
        }
    }

    public void ChangeSetting()
    {
        if (isToggled) { isToggled = false; }
        else { isToggled = true; }

        if (isToggled)
        {
            PlayerPrefs.SetString("AutoWeaponSelect", "Random");
            text.GetComponent<TextMeshProUGUI>().SetText("Random");
        }
        else
        {
            PlayerPrefs.SetString("AutoWeaponSelect", "Alphabetical");
            text.GetComponent<TextMeshProUGUI>().SetText("Alphabetical");
        }
    }
}
