/*
 * Lays out one weapon tree. Start collects the weapons whose name contains "[" followed by the
 * tree number, sorts them by name and titles the tree after the first one. UpdateWeapons writes
 * the tree's xp and each weapon's cost or researched marker onto the matching button.
 * WeaponButtons calls UpdateWeapons after an unlock and after a cancelled hold.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class WeaponTree : MonoBehaviour
{
    public int tree = 1;
    /// <summary>
    /// Buttons are matched to weapons by index after sorting, so they must be in the same order and
    /// there must be at least as many buttons as weapons.
    /// </summary>
    public List<GameObject> weaponButtons;
    [SerializeField] List<GameObject> weapons;

    public TextMeshProUGUI treeName;
    public TextMeshProUGUI treeXP;

    WeaponBasic wep;

    void Start()
    {
        foreach(GameObject weapon in GameControl.WeaponList)
        {
            if(weapon.name.Contains("[" + tree))
            {
                // Matches are appended after any entries already set in the Inspector.
                weapons.Add(weapon);
            }
        }

        weapons = weapons.OrderBy(x => x.name).ToList();
        // Needs at least one matching weapon.
        treeName.text = weapons[0].GetComponent<WeaponBasic>().weaponName;

        UpdateWeapons();
    }

    public void UpdateWeapons()
    {
        treeXP.text = GameControl.gc.GetComponent<SaveInfo>().treeXP[tree - 1] + " xp";

        for (int i = 0; i < weapons.Count; i++)
        {
            wep = weapons[i].GetComponent<WeaponBasic>();
            if (GameControl.gc.GetComponent<SaveInfo>().weaponResearch[GameControl.FindWeaponNumber(wep.transform.name)] && wep.xpRequired > 0)
            {
                // A researched weapon with an xp cost shows the marker instead of a price. A
                // weapon with no xp or sines cost keeps its label unchanged.
                weaponButtons[i].transform.Find("xp").GetComponent<TextMeshProUGUI>().text = "|\nV";
            }
            else if (wep.xpRequired > 0 && wep.sinesRequired <= 0)
            {
                weaponButtons[i].transform.Find("xp").GetComponent<TextMeshProUGUI>().text = wep.xpRequired + "";
            }
            else if(wep.sinesRequired > 0)
            {
                weaponButtons[i].transform.Find("xp").GetComponent<TextMeshProUGUI>().text = wep.xpRequired + " | " + wep.sinesRequired + "§";
            }

            // Copies the button's sprite onto the weapon's WeaponBasic, which is where WeaponInfo
            // later reads its image.
            wep.image = weaponButtons[i].transform.Find("Image").GetComponent<UnityEngine.UI.Image>().sprite;
        }

    }
}
