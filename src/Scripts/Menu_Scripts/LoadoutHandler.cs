/*
 * Drives the tank loadout menu, where five dropdowns each pick one of three parts. Each part owns
 * three consecutive slots in a 15-entry list (turret 0-2, barrel 3-5, armor 6-8, tracks 9-11,
 * girders 12-14) matching SaveInfo's loadout and loadoutsUnlocked. UpdatePrices prices locked
 * options, then rebuilds the selection from the dropdowns and totals locked picks, or on the first
 * pass sets the dropdowns from the save. It then rebuilds the preview tank and shows its stats
 * against the prefab. Finally it offers a purchase or saves a free selection at once;
 * PurchaseLoadout unlocks and pays.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class LoadoutHandler : MonoBehaviour
{
    /// <summary>
    /// Inspector toggle: Update clears it and reruns UpdatePrices as a non-initial pass.
    /// </summary>
    public bool forceUpdate;
    [Header("Objects")]
    public TMP_Dropdown turretDD;
    public TMP_Dropdown barrelDD, armorDD, tracksDD, girdersDD;
    public TextMeshProUGUI purchaseText, leftText, centerText, rightText;
    public List<bool> loadout;
    /// <summary>
    /// Price per loadout slot, indexed like the loadout list; the default slots 0, 3, 6, 9 and 12
    /// cost 0.
    /// </summary>
    public List<int> costs = new List<int>()
    { 0, 50, 75, 0, 55, 70, 0, 60, 60, 0, 50, 85, 0, 55, 30 };
    /// <summary>
    /// Sum of costs for selected slots that are still locked, rebuilt on every UpdatePrices call.
    /// </summary>
    public int currentPrice;

    public GameObject displayTank;

    private SaveInfo save;
    /// <summary>
    /// True until the first pass copies the saved loadout into the dropdowns; while it is set,
    /// UpdatePrices reads the save rather than the dropdowns.
    /// </summary>
    bool loading = true;

    /// <summary>
    /// Start must have fetched save first. Pass true only for the opening call, which restores the
    /// dropdowns from the save and neither hides the purchase button nor writes the file.
    /// </summary>
    public void UpdatePrices (bool initialStart = false)
    {
        #region DropdownInfo
        // Option indices 1 and 2 map to the part's second and third slots: unlocked options show
        // the bare name and locked ones append their price.
        if (save.loadoutsUnlocked[1]) { turretDD.options[1].text = "Open"; }
        else { turretDD.options[1].text = "Open (" + costs[1] + "§)"; }
        if (save.loadoutsUnlocked[2]) { turretDD.options[2].text = "None"; }
        else { turretDD.options[2].text = "None (" + costs[2] + "§)"; }

        if (save.loadoutsUnlocked[4]) { barrelDD.options[1].text = "Smooth"; }
        else { barrelDD.options[1].text = "Smooth (" + costs[4] + "§)"; }
        if (save.loadoutsUnlocked[5]) { barrelDD.options[2].text = "Suppressed"; }
        else { barrelDD.options[2].text = "Suppressed (" + costs[5] + "§)"; }

        if (save.loadoutsUnlocked[7]) { armorDD.options[1].text = "Light"; }
        else { armorDD.options[1].text = "Light (" + costs[7] + "§)"; }
        if (save.loadoutsUnlocked[8]) { armorDD.options[2].text = "Heavy"; }
        else { armorDD.options[2].text = "Heavy (" + costs[8] + "§)"; }

        if (save.loadoutsUnlocked[10]) { tracksDD.options[1].text = "Metal"; }
        else { tracksDD.options[1].text = "Metal (" + costs[10] + "§)"; }
        if (save.loadoutsUnlocked[11]) { tracksDD.options[2].text = "Wheels"; }
        else { tracksDD.options[2].text = "Wheels (" + costs[11] + "§)"; }

        if (save.loadoutsUnlocked[13]) { girdersDD.options[1].text = "Side Skirts"; }
        else { girdersDD.options[1].text = "Side Skirts (" + costs[13] + "§)"; }
        if (save.loadoutsUnlocked[14]) { girdersDD.options[2].text = "None"; }
        else { girdersDD.options[2].text = "None (" + costs[14] + "§)"; }
        #endregion

        #region LoadoutVerification
        // Reset first so the total covers only this pass; on the restore pass it stays 0.
        currentPrice = 0;
        if (!initialStart && !loading)
        {
            // Copy before editing: after Start, loadout is the same list object as save.loadout,
            // so editing it in place would change the saved selection before any purchase or free
            // save.
            loadout = new List<bool>(loadout);
            #region TurretCheck
            // Locked checks come before the plain ones so a locked pick adds its cost, while an
            // unlocked or default pick sets the same flags for free. For values 0 to 2, each block
            // leaves one flag of its three set.
            if (turretDD.value == 0)
            {
                loadout[0] = true; loadout[1] = false; loadout[2] = false;
            }
            else if (turretDD.value == 1 && !save.loadoutsUnlocked[1])
            {
                currentPrice += costs[1];
                loadout[0] = false; loadout[1] = true; loadout[2] = false;
            }
            else if (turretDD.value == 2 && !save.loadoutsUnlocked[2])
            {
                currentPrice += costs[2];
                loadout[0] = false; loadout[1] = false; loadout[2] = true;
            }
            else if (turretDD.value == 1)
            {
                loadout[0] = false; loadout[1] = true; loadout[2] = false;
            }
            else if (turretDD.value == 2)
            {
                loadout[0] = false; loadout[1] = false; loadout[2] = true;
            }
            #endregion

            #region BarrelCheck
            if (barrelDD.value == 0)
            {
                loadout[3] = true; loadout[4] = false; loadout[5] = false;
            }
            else if (barrelDD.value == 1 && !save.loadoutsUnlocked[4])
            {
                // For example, barrel option 1 while slot 4 is locked adds 55 to the price.
                currentPrice += costs[4];
                loadout[3] = false; loadout[4] = true; loadout[5] = false;
            }
            else if (barrelDD.value == 2 && !save.loadoutsUnlocked[5])
            {
                currentPrice += costs[5];
                loadout[3] = false; loadout[4] = false; loadout[5] = true;
            }
            else if (barrelDD.value == 1)
            {
                loadout[3] = false; loadout[4] = true; loadout[5] = false;
            }
            else if (barrelDD.value == 2)
            {
                loadout[3] = false; loadout[4] = false; loadout[5] = true;
            }
            #endregion
            
            #region ArmorCheck
            if (armorDD.value == 0)
            {
                loadout[6] = true; loadout[7] = false; loadout[8] = false;
            }
            else if (armorDD.value == 1 && !save.loadoutsUnlocked[7])
            {
                currentPrice += costs[7];
                loadout[6] = false; loadout[7] = true; loadout[8] = false;
            }
            else if (armorDD.value == 2 && !save.loadoutsUnlocked[8])
            {
                currentPrice += costs[8];
                loadout[6] = false; loadout[7] = false; loadout[8] = true;
            }
            else if (armorDD.value == 1)
            {
                loadout[6] = false; loadout[7] = true; loadout[8] = false;
            }
            else if (armorDD.value == 2)
            {
                loadout[6] = false; loadout[7] = false; loadout[8] = true;
            }
            #endregion

            #region TrackCheck
            if (tracksDD.value == 0)
            {
                loadout[9] = true; loadout[10] = false; loadout[11] = false;
            }
            else if (tracksDD.value == 1 && !save.loadoutsUnlocked[10])
            {
                currentPrice += costs[10];
                loadout[9] = false; loadout[10] = true; loadout[11] = false;
            }
            else if (tracksDD.value == 2 && !save.loadoutsUnlocked[11])
            {
                currentPrice += costs[11];
                loadout[9] = false; loadout[10] = false; loadout[11] = true;
            }
            else if (tracksDD.value == 1)
            {
                loadout[9] = false; loadout[10] = true; loadout[11] = false;
            }
            else if (tracksDD.value == 2)
            {
                loadout[9] = false; loadout[10] = false; loadout[11] = true;
            }
            #endregion

            #region GirderCheck
            if (girdersDD.value == 0)
            {
                loadout[12] = true; loadout[13] = false; loadout[14] = false;
            }
            else if (girdersDD.value == 1 && !save.loadoutsUnlocked[13])
            {
                currentPrice += costs[13];
                loadout[12] = false; loadout[13] = true; loadout[14] = false;
            }
            else if (girdersDD.value == 2 && !save.loadoutsUnlocked[14])
            {
                currentPrice += costs[14];
                loadout[12] = false; loadout[13] = false; loadout[14] = true;
            }
            else if (girdersDD.value == 1)
            {
                loadout[12] = false; loadout[13] = true; loadout[14] = false;
            }
            else if (girdersDD.value == 2)
            {
                loadout[12] = false; loadout[13] = false; loadout[14] = true;
            }
            #endregion
        }
        else
        {
            // Restore pass: adopt the saved list itself and move each dropdown to the first set
            // flag of its group. A group with no flag set leaves its dropdown unchanged.
            loadout = save.loadout;
            #region TurretCheck
            if (save.loadout[0]) { turretDD.value = 0; }
            else if (save.loadout[1]) { turretDD.value = 1; }
            else if (save.loadout[2]) { turretDD.value = 2; }
            #endregion

            #region BarrelCheck
            if (save.loadout[3]) { barrelDD.value = 0; }
            else if (save.loadout[4]) { barrelDD.value = 1; }
            else if (save.loadout[5]) { barrelDD.value = 2; }
            #endregion

            #region ArmorCheck
            if (save.loadout[6]) { armorDD.value = 0; }
            else if (save.loadout[7]) { armorDD.value = 1; }
            else if (save.loadout[8]) { armorDD.value = 2; }
            #endregion

            #region TrackCheck
            if (save.loadout[9]) { tracksDD.value = 0; }
            else if (save.loadout[10]) { tracksDD.value = 1; }
            else if (save.loadout[11]) { tracksDD.value = 2; }
            #endregion

            #region GirderCheck
            if (save.loadout[12]) { girdersDD.value = 0; }
            else if (save.loadout[13]) { girdersDD.value = 1; }
            else if (save.loadout[14]) { girdersDD.value = 2; }
            #endregion

            // From here on UpdatePrices reads the dropdowns, so later calls track the player's
            // changes.
            loading = false;
        }
        #endregion

        #region DisplayTank
        // Dropdown indices are cast straight to the part enums, so option order must match the
        // enums' numeric values.
        Initialization.TrackParts tracks = (Initialization.TrackParts)tracksDD.value;
        Initialization.GirderParts girders = (Initialization.GirderParts)girdersDD.value;
        Initialization.ArmorParts armor = (Initialization.ArmorParts)armorDD.value;
        Initialization.TurretParts turret = (Initialization.TurretParts)turretDD.value;
        Initialization.BarrelParts barrel = (Initialization.BarrelParts)barrelDD.value;

        // SetStats is called on t only after all five part fields are assigned.
        GameControl.SetLoadout(displayTank, tracks, girders, armor, turret, barrel);
        Initialization t = displayTank.GetComponent<Initialization>();
        t.tracks = tracks;
        t.girders = girders;
        t.armorLevel = armor;
        t.turret = turret;
        t.barrel = barrel;

        GameControl.SetStats(t);

        // The prefab's Initialization is the baseline that every difference is measured against.
        Initialization defaultTank = GameControl.gc.tonkPrefab.GetComponent<Initialization>();
        // Percent change rounded to one decimal: health 120 against 100 gives 0.2, then 200, then
        // 20.0.
        float healthInc = Mathf.RoundToInt((((t.healthMax - defaultTank.healthMax) / ((float)defaultTank.healthMax))*1000))/10f;
        float accInc = t.accuracy - defaultTank.accuracy;
        // Armor is shown as the tank's own block fraction in percent, not as a difference from the
        // prefab.
        float armorInc = (t.armorBlock)*100;
        // Damage modifier difference as a percent to one decimal, so a gap of 0.15 gives 15.0.
        // Speed, reload and accuracy are raw differences, and speed and reload are rounded to one
        // decimal.
        float dmgInc = Mathf.RoundToInt((t.damageMod - defaultTank.damageMod)*1000)/10f;
        float speedInc = Mathf.RoundToInt((t.maxSpeed - defaultTank.maxSpeed)*10)/10f;
        float reloadInc = Mathf.RoundToInt((t.reloadSpeed - defaultTank.reloadSpeed)*10)/10f;

        #region Signs
        string healthIncText;
        // Positive values get an explicit plus sign; negatives already print their minus and zero
        // prints as 0.
        if (healthInc > 0) { healthIncText = "+" + healthInc; }
        else { healthIncText = healthInc.ToString(); }
        string accIncText;
        if (accInc > 0) { accIncText = "+" + accInc; }
        else { accIncText = accInc.ToString(); }
        string armorIncText;
        if (armorInc > 0) { armorIncText = "+" + armorInc; }
        else { armorIncText = armorInc.ToString(); }
        string dmgIncText;
        if (dmgInc > 0) { dmgIncText = "+" + dmgInc; }
        else { dmgIncText = dmgInc.ToString(); }
        string speedIncText;
        if (speedInc > 0) { speedIncText = "+" + speedInc; }
        else { speedIncText = speedInc.ToString(); }
        string reloadIncText;
        if (reloadInc > 0) { reloadIncText = "+" + reloadInc; }
        else { reloadIncText = reloadInc.ToString(); }
        #endregion

        leftText.text = "Health: " + healthIncText + "%" + "\nAccuracy: " + accIncText + "°";
        centerText.text = "ArmorB: " + armorIncText + "%" + "\nDmg: " + dmgIncText + "%";
        rightText.text = "Speed: " + speedIncText + "\nReload: " + reloadIncText;

        // A nonzero price shows the purchase button, which is disabled while the player has fewer
        // sines than the price.
        if (currentPrice > 0)
        {
            purchaseText.transform.parent.gameObject.SetActive(true);
            purchaseText.text = ("Purchase: " + currentPrice + "§");
            if (currentPrice > save.sines)
            { purchaseText.transform.parent.GetComponent<UnityEngine.UI.Button>().interactable = false; }
            else { purchaseText.transform.parent.GetComponent<UnityEngine.UI.Button>().interactable = true; }
        }
        else
        {
            // With nothing to pay, the selection is committed at once: the button is hidden and
            // the loadout saved, except on the opening pass.
            if (!initialStart)
            {
                purchaseText.transform.parent.gameObject.SetActive(false);
                save.loadout = loadout;
                save.SaveStats();
            }
        }
        #endregion
    }

    void Start()
    {
        // save must be set here before any UpdatePrices call reads it.
        save = GameControl.gc.GetComponent<SaveInfo>();
        loadout = save.loadout;
        // Opening pass: restores the dropdowns from the save without charging or saving.
        UpdatePrices(true);
    }

    public void PurchaseLoadout()
	{
        // Guards calls that bypass the disabled button; if the player can't pay, only a warning is
        // logged.
        if (save.sines >= currentPrice)
        {
            // Unlock each selected slot that is still locked.
            for (int i = 0; i < loadout.Count; i++)
            {
                if (loadout[i] && !save.loadoutsUnlocked[i])
                {
                    save.loadoutsUnlocked[i] = true;
                }
            }
            // save.loadout now shares this list object until the next UpdatePrices copies it.
            save.sines -= currentPrice;
            save.loadout = loadout;
            save.SaveStats();

            // With the parts now unlocked, the rerun prices them at 0, relabels the options, hides
            // the button and saves again.
            UpdatePrices(false);
        }
        else { Debug.LogWarning("Somehow purchased without being able to."); }
    }

    void Update()
    {
        if (forceUpdate)
        {
            forceUpdate = false;
            UpdatePrices();
        }

        // Yaw advances 15 degrees per second at a fixed 15 degree pitch, and the position is
        // pinned each frame at (0, 3, 7).
        displayTank.transform.rotation = Quaternion.Euler(15, displayTank.transform.eulerAngles.y + 15 * Time.deltaTime, 0);
        displayTank.transform.position = new Vector3(0, 3, 7);
    }
}
