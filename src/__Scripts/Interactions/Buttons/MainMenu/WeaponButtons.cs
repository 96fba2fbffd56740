/*
 * Handles one button in a weapon tree. A right press shows the weapon info panel. Holding a left
 * press on a locked weapon whose previous tier is researched pays for it gradually. OnPointerDown
 * takes copies of the tree's xp, the sines total and both costs, and Update drains these copies
 * each frame and updates the labels. On full payment it deducts the costs from SaveInfo, marks the
 * weapon researched and saves. The hierarchy needs a WeaponTree two levels up and a "Weapon Info"
 * object under the fifth ancestor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class WeaponButtons : MonoBehaviour, IPointerDownHandler
{
    GameObject weaponInfo;
    bool unlocking = false;
    float xp;
    float xpCost;
    int initialXPCost;
    float sines;
    float sineCost;
    int initialSineCost;
    int tree;
    string weaponCode, previousWeaponCode;
    int weaponPos;

    void Start()
    {
        tree = transform.parent.parent.GetComponent<WeaponTree>().tree;
        // The parent's name with "#" replaced by the tree number gives this weapon's code.
        // GameControl.FindWeaponNumber turns that code into the index used for WeaponList and
        // weaponResearch.
        weaponCode = transform.parent.name.Replace("#", tree+"");
        weaponPos = GameControl.FindWeaponNumber(weaponCode);
        // The previous tier's code differs only in the single digit at index 3, which is lowered
        // by one, so a 4 there becomes 3. The code must have a digit at index 3.
        previousWeaponCode = weaponCode.Substring(0, 3) + (int.Parse(weaponCode.Substring(3, 1)) - 1) + weaponCode.Substring(4);
        weaponInfo = transform.parent.parent.parent.parent.parent.Find("Weapon Info").gameObject;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(eventData.button == PointerEventData.InputButton.Left)
        {
            bool previousWeaponUnlocked;
            // A tier of 1 or lower needs no prerequisite.
            if (int.Parse(previousWeaponCode.Substring(3, 1)) <= 1)
            {
                previousWeaponUnlocked = true;
            }
            else if (GameControl.gc.GetComponent<SaveInfo>().weaponResearch[GameControl.FindWeaponNumber(previousWeaponCode)])
            {
                previousWeaponUnlocked = true;
            }
            else
            {
                previousWeaponUnlocked = false;
            }

            // A press on a weapon that is already researched, or whose prerequisite is locked, is
            // ignored.
            if (!GameControl.gc.GetComponent<SaveInfo>().weaponResearch[weaponPos] && previousWeaponUnlocked)
            {
                unlocking = true;
                xp = GameControl.gc.GetComponent<SaveInfo>().treeXP[tree - 1];
                xpCost = GameControl.WeaponList[weaponPos].GetComponent<WeaponBasic>().xpRequired;
                // The rounded costs set the drain rate and are the amounts finally deducted.
                initialXPCost = Mathf.RoundToInt(xpCost);
                
                sines = GameControl.gc.GetComponent<SaveInfo>().sines;
                sineCost = GameControl.WeaponList[weaponPos].GetComponent<WeaponBasic>().sinesRequired;
                initialSineCost = Mathf.RoundToInt(sineCost);
            }
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            weaponInfo.SetActive(true);
            weaponInfo.GetComponent<WeaponInfo>().UpdateWeapon(weaponPos);
        }
    }

    void Update()
    {
        // Releasing the right button hides the panel shown by OnPointerDown.
        if(Input.GetMouseButtonUp(1)) // Right click
        {
            weaponInfo.SetActive(false);
        }

        // Letting go before payment completes cancels the unlock. The save has not been touched,
        // and UpdateWeapons restores the labels.
        if(Input.GetMouseButtonUp(0) && unlocking) // Left click
        {
            unlocking = false;
            transform.parent.parent.GetComponent<WeaponTree>().UpdateWeapons();
        }

        if (unlocking)
        {
            if(xp > 0 && xpCost > 0)
            {
                // Both values drop by the full cost per second, so any price takes about one
                // second to pay. For example, a 500 xp cost at 60 fps drops about 8.3 per frame.
                xp -= initialXPCost * Time.deltaTime;
                xpCost -= initialXPCost * Time.deltaTime;
                transform.parent.parent.Find("Tree XP").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xp) + " xp";
                if (initialSineCost > 0)
                { transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§"; }
                else
                { transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost).ToString(); }
            }
            else if(xp < 0)
            {
                // The tree ran out of xp first, so the label shows the shortfall: 300 xp against a
                // 500 cost leaves 200. With xp now 0 and the cost still above 0, no branch runs
                // again, so this unlock cannot complete.
                xpCost = initialXPCost - GameControl.gc.GetComponent<SaveInfo>().treeXP[tree - 1];
                xp = 0;
                transform.parent.parent.Find("Tree XP").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xp) + " xp";
                if (initialSineCost > 0)
                { transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§"; }
                else
                { transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost).ToString(); }
            }
            else if(xpCost < 0)
            {
                // The cost was covered, so it is pinned to exactly 0, which the completion check
                // needs, and the remaining xp is recomputed from the saved total.
                xpCost = 0;
                xp = GameControl.gc.GetComponent<SaveInfo>().treeXP[tree - 1] - initialXPCost;
                transform.parent.parent.Find("Tree XP").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xp) + " xp";
                if (initialSineCost > 0)
                { transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§"; }
                else
                { transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost).ToString(); }
            }

            // Sines
            if(sines > 0 && sineCost > 0)
            {
                // Sines drain the same way as xp, at the same time.
                sines -= initialSineCost * Time.deltaTime;
                sineCost -= initialSineCost * Time.deltaTime;
                transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§";
            }
            else if (sines < 0)
            {
                sineCost = initialSineCost - GameControl.gc.GetComponent<SaveInfo>().sines;
                sines = 0;
                transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§";
            }
            else if (sineCost < 0)
            {
                sineCost = 0;
                sines = GameControl.gc.GetComponent<SaveInfo>().sines - initialSineCost;
                transform.parent.Find("xp").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(xpCost) + " | " + Mathf.RoundToInt(sineCost) + "§";
            }

            // Exact zeros come only from the clamps above or from a zero cost, so completion needs
            // both saved totals to cover their costs.
            if (xpCost == 0 && sineCost == 0)
            {
                unlocking = false;
                // The saved totals change only here, and only by the rounded initial costs.
                GameControl.gc.GetComponent<SaveInfo>().treeXP[tree - 1] -= initialXPCost;
                GameControl.gc.GetComponent<SaveInfo>().weaponResearch[weaponPos] = true;
                GameControl.gc.GetComponent<SaveInfo>().sines -= initialSineCost;
                GameControl.gc.GetComponent<SaveInfo>().SaveStats();

                transform.parent.parent.GetComponent<WeaponTree>().UpdateWeapons();
            }
        }
    }
}
