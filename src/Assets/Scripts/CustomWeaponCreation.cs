/*
 * Builds a custom weapon from a three-page UI of sliders, toggles and dropdowns, and converts it
 * to and from a text code. UpdateWeapon copies every control into its matching public field and
 * applies a few rules across controls. ExportWeapon joins those fields into a '|'-separated code
 * shown in weaponCodeBox. ImportWeapon parses such a code back onto the controls only, so the
 * fields change when UpdateWeapon next reads the controls. NextPage, PreviousPage and CheckButtons
 * switch which page panel is visible.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CustomWeaponCreation : MonoBehaviour
{
    public GameObject nextPageButton;
    public GameObject previousPageButton;
    /// <summary>
    /// Shows the label in the form "page / 3", rewritten on every page change.
    /// </summary>
    public TextMeshProUGUI pageNumberObject;

    /// <summary>
    /// Only one of the three panels is active at a time, chosen by page in Start and CheckButtons.
    /// </summary>
    public GameObject page1;
    public GameObject page2;
    public GameObject page3;

    /// <summary>
    /// Holds the weapon code: ExportWeapon writes it, and ImportWeapon reads it when called with
    /// null.
    /// </summary>
    public GameObject weaponCodeBox;
    /// <summary>
    /// Each of these objects must carry the component its field is read from: a Slider for numbers,
    /// a Toggle for flags, and a TMP_Dropdown for instantiateObject and debuff. GetComponent
    /// returns null when that component is missing.
    /// </summary>
    public GameObject damageInput;
    public GameObject damageRangeInput, speedInput, explosionSizeInput, explosionSizeVarianceInput, explosionPowerInput;
    public GameObject recoilInput, volleysInput, volleyDelayInput, projectilesInput, spreadInput;
    public GameObject onHitInstantiateInput, onExplodeInstantiateInput, instantiateObjectInput, onHitSplitInput, onExplodeSplitInput;
    public GameObject onHitBounceInput, explodeOnBounceInput, bounceNumberInput, bounceDamageBoostInput;
    public GameObject onApexInput, onApexStopInput, onApexExplodeInput, onApexShootInput, onApexSplitInput;
    public GameObject guidedInput, trackingInput, trackingRangeInput;
    public GameObject gravityModInput;
    public GameObject accelerationInput, ignoresGroundInput, ignoresArmorInput, proximityExplodeInput;
    public GameObject teleportDistanceInput;
    public GameObject teleportMinYInput, teleportMaxYInput, nearbyDistanceInput, nearbyLimitInput;
    public GameObject debuffInput, debuffStrengthInput, debuffDurationInput;
    public GameObject DOTHitsInput, DOTDamageInput, DOTDelayInput;
    public GameObject teleportSelfToHitInput, hitWithoutYInput, hitWithoutYSpeedInput, hitStickInput, hitStickTonkInput;
    public GameObject lifeTimeInput, startLifeTimeOnHitInput, startLifeTimeOnStickInput, explodeOnExpireInput;

    /// <summary>
    /// page counts from 1 and decides both the panel shown and the label text.
    /// </summary>
    [Header("Information (Read Only)")]
    public int page = 1;

    [Header("Variables")]
    //Main Variables
    public float damage = 10, damageRange = 0;
    /// <summary>
    /// These defaults hold until UpdateWeapon first runs; after that, each field mirrors its
    /// control.
    /// </summary>
    public float speed = 100, explosionSize = 1, explosionSizeVariance = 0, explosionPower = 1;
    public float recoil = 2, volleys = 1, volleyDelay = 0, projectiles = 1, spread = 0, gravityMod = 1;

    //Damage Variables
    public bool onHitInstantiate, onExplodeInstantiate;
    /// <summary>
    /// Dropdown option index kept as a float so it can go through the numeric part of the code;
    /// ImportWeapon casts it back to int.
    /// </summary>
    public float instantiateObject;
    public bool onHitSplit, onExplodeSplit;
    public float splitNumber, splitObject;
    public bool onHitBounce, explodeOnBounce;
    public float bounceNumber, bounceDamageBoost;
    public bool onApex, onApexStop, onApexExplode, onApexShoot, onApexSplit;
    public bool guided, tracking;
    public float trackingRange, acceleration;
    public bool ignoresGround, ignoresArmor, proximityExplode;
    public float teleportDistance, teleportMin, teleportMax, nearbyDistance, nearbyLimit;
    public bool inflictDebuff;
    /// <summary>
    /// debuff is also a dropdown index stored as a float, like instantiateObject.
    /// </summary>
    public float debuff, debuffStrength, debuffDuration;
    public bool damageOverTime;
    public float DOTHits, DOTDamage, DOTDelay;
    public bool teleportSelfToHit, hitWithoutY;
    public float hitWithoutYSpeed;
    public bool hitStick, hitStickTonk;
    public float lifeTime;
    public bool startLifeTimeOnHit, startLifeTimeOnStick, explodeOnExpire;

    /// <summary>
    /// Scratch values for ImportWeapon: the last number parsed and the last flag parsed.
    /// </summary>
    private float convertedVar;
    private bool boolVar;

    //Private
    private string currentVar = "";

    /// <summary>
    /// Reads every control into its field. ExportWeapon uses only the fields, so this must run
    /// after controls change and before exporting.
    /// </summary>
    public void UpdateWeapon()
    {
        // Lowers the teleport minimum slider to the maximum when it is higher, e.g. min 8 and max
        // 5 leave both at 5, so teleportMin read below never exceeds teleportMax.
        if(teleportMinYInput.GetComponent<Slider>().value > teleportMaxYInput.GetComponent<Slider>().value)
        {
            teleportMinYInput.GetComponent<Slider>().value = teleportMaxYInput.GetComponent<Slider>().value;
        }

        // Bouncing and exploding on bounce exclude each other: when both are on, explodeOnBounce
        // wins and onHitBounce is switched off.
        if(explodeOnBounceInput.GetComponent<Toggle>().isOn == true)
        {
            onHitBounceInput.GetComponent<Toggle>().isOn = false;
        }
        else if (onHitBounceInput.GetComponent<Toggle>().isOn == true)
        {
            explodeOnBounceInput.GetComponent<Toggle>().isOn = false;
        }

        // The same rule applies to sticking: when both are on, hitStickTonk wins and hitStick is
        // switched off.
        if(hitStickTonkInput.GetComponent<Toggle>().isOn == true)
        {
            hitStickInput.GetComponent<Toggle>().isOn = false;
        }
        else if(hitStickInput.GetComponent<Toggle>().isOn == true)
        {
            hitStickTonkInput.GetComponent<Toggle>().isOn = false;
        }

        // The reads come after the rules above, so the fields receive the corrected toggle states.
        damage = damageInput.GetComponent<Slider>().value;
        damageRange = damageRangeInput.GetComponent<Slider>().value;
        speed = speedInput.GetComponent<Slider>().value;
        explosionSize = explosionSizeInput.GetComponent<Slider>().value;
        explosionSizeVariance = explosionSizeVarianceInput.GetComponent<Slider>().value;
        explosionPower = explosionPowerInput.GetComponent<Slider>().value;
        recoil = recoilInput.GetComponent<Slider>().value;
        volleys = volleysInput.GetComponent<Slider>().value;
        volleyDelay = volleyDelayInput.GetComponent<Slider>().value;
        projectiles = projectilesInput.GetComponent<Slider>().value;
        spread = spreadInput.GetComponent<Slider>().value;

        onHitInstantiate = onHitInstantiateInput.GetComponent<Toggle>().isOn;
        onExplodeInstantiate = onExplodeInstantiateInput.GetComponent<Toggle>().isOn;
        // A dropdown's value is the index of the selected option.
        instantiateObject = instantiateObjectInput.GetComponent<TMP_Dropdown>().value;
        onHitSplit = onHitSplitInput.GetComponent<Toggle>().isOn;
        onExplodeSplit = onExplodeSplitInput.GetComponent<Toggle>().isOn;
        onHitBounce = onHitBounceInput.GetComponent<Toggle>().isOn;
        explodeOnBounce = explodeOnBounceInput.GetComponent<Toggle>().isOn;
        bounceNumber = bounceNumberInput.GetComponent<Slider>().value;
        bounceDamageBoost = bounceDamageBoostInput.GetComponent<Slider>().value;
        onApex = onApexInput.GetComponent<Toggle>().isOn;
        onApexStop = onApexStopInput.GetComponent<Toggle>().isOn;
        onApexExplode = onApexExplodeInput.GetComponent<Toggle>().isOn;
        onApexShoot = onApexShootInput.GetComponent<Toggle>().isOn;
        onApexSplit = onApexSplitInput.GetComponent<Toggle>().isOn;
        guided = guidedInput.GetComponent<Toggle>().isOn;
        tracking = trackingInput.GetComponent<Toggle>().isOn;
        trackingRange = trackingRangeInput.GetComponent<Slider>().value;
        gravityMod = gravityModInput.GetComponent<Slider>().value;
        acceleration = accelerationInput.GetComponent<Slider>().value;
        ignoresGround = ignoresGroundInput.GetComponent<Toggle>().isOn;
        ignoresArmor = ignoresArmorInput.GetComponent<Toggle>().isOn;
        proximityExplode = proximityExplodeInput.GetComponent<Toggle>().isOn;
        teleportDistance = teleportDistanceInput.GetComponent<Slider>().value;
        teleportMin = teleportMinYInput.GetComponent<Slider>().value;
        teleportMax = teleportMaxYInput.GetComponent<Slider>().value;
        nearbyDistance = nearbyDistanceInput.GetComponent<Slider>().value;
        nearbyLimit = nearbyLimitInput.GetComponent<Slider>().value;
        debuff = debuffInput.GetComponent<TMP_Dropdown>().value;
        debuffStrength = debuffStrengthInput.GetComponent<Slider>().value;
        debuffDuration = debuffDurationInput.GetComponent<Slider>().value;
        DOTHits = DOTHitsInput.GetComponent<Slider>().value;
        DOTDamage = DOTDamageInput.GetComponent<Slider>().value;
        DOTDelay = DOTDelayInput.GetComponent<Slider>().value;
        teleportSelfToHit = teleportSelfToHitInput.GetComponent<Toggle>().isOn;
        hitWithoutY = hitWithoutYInput.GetComponent<Toggle>().isOn;
        hitWithoutYSpeed = hitWithoutYSpeedInput.GetComponent<Slider>().value;
        hitStick = hitStickInput.GetComponent<Toggle>().isOn;
        hitStickTonk = hitStickTonkInput.GetComponent<Toggle>().isOn;
        lifeTime = lifeTimeInput.GetComponent<Slider>().value;
        startLifeTimeOnHit = startLifeTimeOnHitInput.GetComponent<Toggle>().isOn;
        startLifeTimeOnStick = startLifeTimeOnStickInput.GetComponent<Toggle>().isOn;
        explodeOnExpire = explodeOnExpireInput.GetComponent<Toggle>().isOn;
    }

    /// <summary>
    /// Writes 53 values in a fixed order, each followed by '|', including the last one. Numbers use
    /// the default float text, and flags become True or False. Each value's position is its number
    /// in ImportWeapon, so adding or moving a value here needs the same change there. With the
    /// field defaults the code begins 10|0|100|1|0|1|2|1|0|1|0|False|.
    /// </summary>
    public void ExportWeapon()
    {
        Debug.Log("Attempting to export weapon...");
        string weaponCode = damage + "|" + damageRange + "|" + speed + "|" + explosionSize + "|" + explosionSizeVariance + "|" + 
            explosionPower + "|" + recoil + "|" + volleys + "|" + volleyDelay + "|" + projectiles + "|" + 
            spread + "|" + onHitInstantiate.ToString() + "|" + onExplodeInstantiate.ToString() + "|" + instantiateObject + 
            "|" + onHitSplit.ToString() + "|" + onExplodeSplit.ToString() + "|" + onHitBounce.ToString() + "|" + 
            explodeOnBounce.ToString() + "|" + bounceNumber + "|" + bounceDamageBoost + "|" + onApex.ToString() + 
            "|" + onApexStop.ToString() + "|" + onApexExplode.ToString() + "|" + onApexShoot.ToString() + "|" + 
            onApexSplit.ToString() + "|" + guided.ToString() + "|" + tracking.ToString() + "|" + trackingRange + "|" +
            gravityMod + "|" + acceleration + "|" + ignoresGround.ToString() + "|" + ignoresArmor.ToString() + "|" +
            proximityExplode.ToString() + "|" + teleportDistance + "|" + teleportMin + "|" + teleportMax + "|" + 
            nearbyDistance + "|" + nearbyLimit + "|" + debuff + "|" + debuffStrength + "|" + debuffDuration + "|" + 
            DOTHits + "|" + DOTDamage + "|" + DOTDelay + "|" + teleportSelfToHit.ToString() + "|" + hitWithoutY.ToString() + 
            "|" + hitWithoutYSpeed + "|" + hitStick.ToString() + "|" + hitStickTonk.ToString() + "|" + lifeTime + "|" +
            startLifeTimeOnHit.ToString() + "|" + startLifeTimeOnStick.ToString() + "|" + explodeOnExpire.ToString() + "|";
        Debug.Log("Weapon Code: " + weaponCode);
        // Putting the code in the box lets ImportWeapon(null) read it back.
        weaponCodeBox.GetComponent<TMP_InputField>().text = weaponCode;
    }

    /// <summary>
    /// Parses a code of '|'-terminated values, numbering them from 1 in the order ExportWeapon
    /// writes them, and sets the matching control for each. Characters after the last '|' are
    /// dropped, because a value is handled only when its '|' arrives.
    /// </summary>
    public void ImportWeapon(string code)
    {
        // A non-null argument is used as given and only logged; null falls back to the text in the
        // box.
        if(code == null)
            code = weaponCodeBox.GetComponent<TMP_InputField>().text;
        else
        {
            Debug.Log("ImportWeapon(code) string 'code' already exists, using that:\n" + code);
        }

        Debug.Log("Attempting to import weapon " + code + "...");
        // Position of the value being collected, counted from 1. It advances after every '|', even
        // when a value fails, so one bad value does not shift the ones after it.
        int variableNumber = 1;
        string variable = "";

        // Builds each value one character at a time until a '|' closes it.
        foreach (char character in code)
        {
            // Turned into a one-character string to compare against the separator.
            string characterString = character.ToString();

            if (characterString != "|")
                variable += characterString;
            else
            {
                // Numbers are tried first. Any value float.Parse rejects, such as True, False or
                // an empty value, ends up in the catch block.
                try
                {
                    convertedVar = float.Parse(variable);
                    // The numeric positions are 1 to 11, 14, 19, 20, 28 to 30, 34 to 44, 47 and
                    // 50; a number anywhere else is logged and ignored. Example: '10|0|True|' sets
                    // damage to 10 and damage range to 0, then True at position 3 fails to parse
                    // and is logged from the catch block, since 3 is not a flag position. Sliders
                    // clamp values to their own range, and the dropdown casts truncate, e.g. 2.7
                    // gives option 2.
                    if(variableNumber == 1)
                        damageInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 2)
                        damageRangeInput.GetComponent<Slider>().value = convertedVar;
                    else if(variableNumber == 3)
                        speedInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 4)
                        explosionSizeInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 5)
                        explosionSizeVarianceInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 6)
                        explosionPowerInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 7)
                        recoilInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 8)
                        volleysInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 9)
                        volleyDelayInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 10)
                        projectilesInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 11)
                        spreadInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 14)
                        instantiateObjectInput.GetComponent<TMP_Dropdown>().value = (int) convertedVar;
                    else if (variableNumber == 19)
                        bounceNumberInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 20)
                        bounceDamageBoostInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 28)
                        trackingRangeInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 29)
                        gravityModInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 30)
                        accelerationInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 34)
                        teleportDistanceInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 35)
                        teleportMinYInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 36)
                        teleportMaxYInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 37)
                        nearbyDistanceInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 38)
                        nearbyLimitInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 39)
                        debuffInput.GetComponent<TMP_Dropdown>().value = (int) convertedVar;
                    else if (variableNumber == 40)
                        debuffStrengthInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 41)
                        debuffDurationInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 42)
                        DOTHitsInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 43)
                        DOTDamageInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 44)
                        DOTDelayInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 47)
                        hitWithoutYSpeedInput.GetComponent<Slider>().value = convertedVar;
                    else if (variableNumber == 50)
                        lifeTimeInput.GetComponent<Slider>().value = convertedVar;
                    else
                        Debug.LogError("Unable to apply variable " + variableNumber + " to an integer value (" + convertedVar + ")");
                }
                catch
                {
                    // Only the exact text True or False counts as a flag; anything else, such as
                    // lowercase true, goes to the error log below.
                    if (variable == "True" || variable == "False")
                        boolVar = bool.Parse(variable);

                    // The flag positions are 12, 13, 15 to 18, 21 to 27, 31 to 33, 45, 46, 48, 49
                    // and 51 to 53.
                    if (variable != "True" && variable != "False")
                        Debug.LogError("Unable to apply variable " + variableNumber + " to a non integer value (" + variable + ")");
                    else if (variableNumber == 12)
                        onHitInstantiateInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 13)
                        onExplodeInstantiateInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 15)
                        onHitSplitInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 16)
                        onExplodeSplitInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 17)
                        onHitBounceInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 18)
                        explodeOnBounceInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 21)
                        onApexInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 22)
                        onApexStopInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 23)
                        onApexExplodeInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 24)
                        onApexShootInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 25)
                        onApexSplitInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 26)
                        guidedInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 27)
                        trackingInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 31)
                        ignoresGroundInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 32)
                        ignoresArmorInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 33)
                        proximityExplodeInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 45)
                        teleportSelfToHitInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 46)
                        hitWithoutYInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 48)
                        hitStickInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 49)
                        hitStickTonkInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 51)
                        startLifeTimeOnHitInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 52)
                        startLifeTimeOnStickInput.GetComponent<Toggle>().isOn = boolVar;
                    else if (variableNumber == 53)
                        explodeOnExpireInput.GetComponent<Toggle>().isOn = boolVar;
                    else
                        Debug.LogError("Unable to apply variable " + variableNumber + " to a non integer value (" + variable + ")");
                }
                // Runs after every '|', whether the value succeeded or failed, so the next value
                // starts empty at the next position.
                variableNumber++;
                variable = "";
            }
        }
    }

    /// <summary>
    /// Moves forward one page and updates the label; CheckButtons then refreshes the buttons and
    /// panels.
    /// </summary>
    public void NextPage()
    {
        if(page <= 3)
        {
            page += 1;
            pageNumberObject.text = page + " / 3";
        }

        CheckButtons();
    }

    /// <summary>
    /// Moves back one page and updates the label; CheckButtons then refreshes the buttons and
    /// panels.
    /// </summary>
    public void PreviousPage()
    {
        if(page >= 1)
        {
            page -= 1;
            pageNumberObject.text = page + " / 3";
        }

        CheckButtons();
    }

    //Private
    private void CheckButtons()
    {
        // Turns off the previous button on page 1 and the next button on page 3, so pressing these
        // buttons cannot step past either end.
        if (page == 1)
            previousPageButton.GetComponent<Button>().interactable = false;
        else
            previousPageButton.GetComponent<Button>().interactable = true;

        if (page == 3)
            nextPageButton.GetComponent<Button>().interactable = false;
        else
            nextPageButton.GetComponent<Button>().interactable = true;

        // Shows the panel for the current page and hides the other two; for any other page value,
        // the panels keep their current state.
        if(page == 1)
        {
            page1.SetActive(true);
            page2.SetActive(false);
            page3.SetActive(false);
        }
        else if(page == 2)
        {
            page1.SetActive(false);
            page2.SetActive(true);
            page3.SetActive(false);
        }
        else if(page == 3)
        {
            page1.SetActive(false);
            page2.SetActive(false);
            page3.SetActive(true);
        }
    }

    /// <summary>
    /// Starts on page 1 with the previous button disabled; the next button keeps its Inspector
    /// state until CheckButtons first runs.
    /// </summary>
    void Start()
    {
        //Pages
        pageNumberObject.text = page + " / 3";
        page1.SetActive(true);
        page2.SetActive(false);
        page3.SetActive(false);

        //Buttons
        previousPageButton.GetComponent<Button>().interactable = false;
    }
}
