/*
 * Toggles the stored inventory input mode between Press and Click and Hold and Release and shows
 * it on a label. Start flips once when Press and Click is stored, so isToggled is expected to
 * start false; otherwise Start writes nothing.
 */
using TMPro;
using UnityEngine;

public class InventoryPreferenceButtons : MonoBehaviour
{
    [SerializeField] private bool isToggled;
    [SerializeField] GameObject text;

    private void Start()
    {
        if (PlayerPrefs.GetString("Inventory Preference") == "Press and Click")
        { ChangeSetting(); }
    }

    public void ChangeSetting()
    {
        if (isToggled) { isToggled = false; }
        else { isToggled = true; }

        if (isToggled)
        {
            PlayerPrefs.SetString("Inventory Preference", "Press and Click");
            text.GetComponent<TextMeshProUGUI>().SetText("Press and Click");
        }
        else
        {
            PlayerPrefs.SetString("Inventory Preference", "Hold and Release");
            text.GetComponent<TextMeshProUGUI>().SetText("Hold and Release");
        }
    }
}
