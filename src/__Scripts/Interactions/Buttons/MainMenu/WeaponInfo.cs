/*
 * Fills the weapon info panel with the image, name, description, damage figures and unlock cost of
 * one weapon from GameControl.WeaponList. WeaponButtons calls UpdateWeapon on a right press, and
 * the Debug fields let the same refresh be started from the Inspector.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class WeaponInfo : MonoBehaviour
{
    /// <summary>
    /// Index of the weapon shown. It starts at -1, so the first call always fills the panel.
    /// </summary>
    public int weapon = -1;

    [Header("Objects")]
    public Image weaponImage;
    public TextMeshProUGUI weaponName;
    public TextMeshProUGUI weaponStats;
    public TextMeshProUGUI weaponDescription;
    public TextMeshProUGUI xpCost;

    [Header("Debug")]
    public int newWeapon = 0;
    public bool updateStats = false;

    int splitDamage;
    int explodeBounces;
    WeaponBasic wepRef;

    public void UpdateWeapon(int newWeapon)
    {
        // Asking for the weapon already shown does nothing.
        if (newWeapon != weapon)
        {
            weapon = newWeapon;
            wepRef = GameControl.WeaponList[weapon].GetComponent<WeaponBasic>();

            if(wepRef.splitNumber > 0)
            {
                // This is integer arithmetic, so half the range is truncated: damage 10, range 5
                // and 3 splits give (10 + 2) * 3 = 36.
                splitDamage = (wepRef.splitObjects[0].GetComponent<WeaponBasic>().damage + (wepRef.splitObjects[0].GetComponent<WeaponBasic>().damageRange / 2)) * wepRef.splitNumber;
            }
            else
            {
                splitDamage = 0;
            }
            
            if(wepRef.explodeOnBounce)
            {
                // An exploding projectile deals its damage once per bounce, plus once more.
                explodeBounces = wepRef.bounceNumber + 1;
            }
            else
            {
                explodeBounces = 1;
            }

            weaponImage.sprite = wepRef.image;
            weaponName.text = wepRef.weaponName;
            weaponDescription.text = wepRef.description;
            // Average damage uses the midpoint of each range. For example, damage 10, range 4, 3
            // projectiles, 1 volley and no explosion, split, damage over time or bounce give 12 *
            // 3 = 36.
            weaponStats.text = "Average Damage: " + (((wepRef.damage +
                                                     (wepRef.damageRange / 2)) *
                                                      wepRef.projectileCount *
                                                      wepRef.volleyCount *
                                                      explodeBounces) +
                                                      splitDamage + 
                                                     (wepRef.DOTDamage +
                                                     (wepRef.DOTRange / 2)) * 
                                                     wepRef.DOTHits +
                                                     (wepRef.bounceDamageBoost * wepRef.bounceNumber)) + 
                                                       "\nDamage Per Projectile: " + wepRef.damage + 
                                                       "-" + ((wepRef.damage) + (wepRef.damageRange) + (wepRef.bounceDamageBoost * wepRef.bounceNumber)) + 
                                                       "\nTotal Projectiles Fired: " + ((wepRef.projectileCount * wepRef.volleyCount));
            // The cost label is optional, so the panel also works without one.
            if (xpCost != null)
            {
                if (wepRef.sinesRequired > 0)
                {
                    xpCost.text = wepRef.xpRequired + "xp " + wepRef.sinesRequired + "§";
                }
                else
                {
                    xpCost.text = wepRef.xpRequired + "xp";
                }
            }
        }
    }

    void Update()
    {
        // Setting updateStats in the Inspector runs UpdateWeapon once with newWeapon. Nothing
        // changes if that weapon is already shown.
        if(updateStats)
        {
            updateStats = false;
            UpdateWeapon(newWeapon);
        }
    }
}
