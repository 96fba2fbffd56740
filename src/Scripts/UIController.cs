/*
 * Drives the displays of the tank it is attached to. For the player tank, it updates the HUD every
 * frame and handles pausing. For any other tank, it keeps the health and armor bars above that
 * tank facing the camera. Start hides the player's own overhead bars and chooses the pause menu
 * for the current game mode. PauseGame and ResumeGame toggle tank.paused, the cursor lock and that
 * menu.
 */
using UnityEngine;
using TMPro;

public class UIController : MonoBehaviour
{
    public Initialization tank;

    /// <summary>
    /// Set only in Start, and only for the player tank in the FiringRange or TowerOfTurrets modes.
    /// </summary>
    private GameObject pauseMenu;

    public void ResumeGame()
    {
        tank.paused = false;
        pauseMenu.SetActive(false);
        Cursor.lockState = CursorLockMode.Locked;
    }

    public void PauseGame()
    {
        tank.paused = true;
        // Pausing also leaves the scope, closes the inventory and resets the Shooting power to
        // zero.
        tank.GetComponent<CameraControl>().ScopeOut();
        pauseMenu.gameObject.SetActive(true);
        GetComponent<Inventory>().CloseInventory();
        Cursor.lockState = CursorLockMode.None;
        GetComponent<Shooting>().power = 0;
    }

    void Awake()
    {
    }

    void Start()
    {
        // Replaces whatever was assigned in the inspector with this object's own Initialization.
        tank = GetComponent<Initialization>();

        if (tank.isPlayer)
        {
            tank.healthDisplayBorder.SetActive(false);
            tank.healthDisplayBackground.SetActive(false);
            tank.healthDisplayBar.SetActive(false);
            tank.healthDisplayText.SetActive(false);

            tank.armorDisplayBorder.SetActive(false);
            tank.armorDisplayBackground.SetActive(false);
            tank.armorDisplayBar.SetActive(false);
            tank.armorDisplayText.SetActive(false);

            tank.usernameDisplay.SetActive(false);

            if (GameControl.gameMode == GameControl.GameModes.FiringRange)
            {
                pauseMenu = transform.Find("Escape Menu").Find("Pause Menu (Firing Range)").gameObject;
            }
            else if (GameControl.gameMode == GameControl.GameModes.TowerOfTurrets)
            {
                pauseMenu = transform.Find("Escape Menu").Find("Pause Menu (Tower Of Turrets)").gameObject;
            }
        }
    }

    void Update()
    {
        //This is the script for the player tank. It controls the HUD
        if (tank.isPlayer)
        {
            //Health
            tank.healthText.GetComponent<TextMeshProUGUI>().text = tank.healthCurrent + "/" + tank.healthMax;
            // Adding 0.0f forces float division. The bar slides left by the missing share: at half
            // health x is -142.25, and at full health it is 0.
            tank.healthBar.transform.localPosition = new Vector3(-284.5f + Mathf.Clamp(284.5f * ((tank.healthCurrent + 0.0f) / (tank.healthMax + 0.0f)), 0, 284.5f), 0, 0);

            //Armor
            tank.armorText.GetComponent<TextMeshProUGUI>().text = tank.armor + " ~ " + Mathf.RoundToInt(tank.armorBlock * 100) + "%";

            // The armor bar is hidden when either the armor amount or the block fraction is zero.
            if (tank.armor == 0 || tank.armorBlock == 0)
            {
                tank.armorBar.GetComponent<UnityEngine.UI.Image>().enabled = false;
            }
            else
            {
                tank.armorBar.GetComponent<UnityEngine.UI.Image>().enabled = true;
            }

            //Speedometer
            tank.speedText.GetComponent<TextMeshProUGUI>().text = System.Math.Round(tank.velocity) + " / " + System.Math.Ceiling(tank.maxSpeed) + "tm";
            // At half speed the bar sits at y -190.5 and the limit marker at 190.5. The clamps
            // hold both within the 381-unit range.
            tank.speedometerBar.transform.localPosition = new Vector3(0, Mathf.Clamp(-381 + 381 * (tank.velocity / tank.maxSpeed), -381, 0), 0);
            tank.speedometerLimit.transform.localPosition = new Vector3(0, Mathf.Clamp(381 + -381 * (tank.velocity / tank.maxSpeed), 0, 381), 0);

            //Power Bar
            if (!tank.isCurrentlyShooting)
            {
                // These fills are not updated while a shot is in progress, so both bars hold their
                // last value until it ends.
                tank.powerBar.GetComponent<UnityEngine.UI.Image>().fillAmount = tank.power;
                tank.aimPowerBar.GetComponent<UnityEngine.UI.Image>().fillAmount = tank.power;
            }

            //Weapon and Ammo Display
            tank.weaponImage.GetComponent<UnityEngine.UI.Image>().sprite = GameControl.WeaponList[GetComponent<Shooting>().weapon].GetComponent<WeaponBasic>().image;
            tank.weaponName.GetComponent<TextMeshProUGUI>().text = GameControl.WeaponList[GetComponent<Shooting>().weapon].GetComponent<WeaponBasic>().weaponName;

            // A count of -1 or lower shows a blank in place of "xN".
            if (GetComponent<Inventory>().WeaponCount[GetComponent<Shooting>().weapon] > -1)
            {
                tank.weaponAmount.GetComponent<TextMeshProUGUI>().text = "x" + GetComponent<Inventory>().WeaponCount[GetComponent<Shooting>().weapon];
            }
            else
            {
                tank.weaponAmount.GetComponent<TextMeshProUGUI>().text = " ";
            }

            //Reloading Bars
            if (tank.reloadTime > 0)
            {
                // The fill rises as reloadTime falls: with reloadTime 1.5 and reloadSpeed 2, the
                // fill is 0.25.
                float value = 1 - (tank.reloadTime / tank.reloadSpeed);
                tank.reloadBar.GetComponent<UnityEngine.UI.Image>().fillAmount = value;
                tank.aimReloadBar.GetComponent<UnityEngine.UI.Image>().fillAmount = value;
            }
            else
            {
                tank.reloadBar.GetComponent<UnityEngine.UI.Image>().fillAmount = 1;
                tank.aimReloadBar.GetComponent<UnityEngine.UI.Image>().fillAmount = 1;
            }

            //Pausing Menu
            if (Input.GetKeyDown(KeyCode.Escape) && !tank.paused)
            {
                PauseGame();
            }

            if (tank.paused)
            {
                if (GameControl.gameMode == GameControl.GameModes.TowerOfTurrets)
                {
                    // Refreshed every frame while paused, reading the floor and earnings from the
                    // components on GameControl.gc.
                    pauseMenu.transform.Find("Stats").GetComponent<TextMeshProUGUI>().text = "Floor: " + GameControl.gc.GetComponent<TowerOfTurretsControl>().floor + "\nXP: +" + GameControl.gc.GetComponent<SaveInfo>().xpEarned + "\nSines: +" + GameControl.gc.GetComponent<SaveInfo>().sinesEarned + "§";
                }
            }
        }
        //This is every other tank. It controls the health and armor bars showing above tanks.
        else
        {
            // Resetting the rotation before LookAt makes the overhead bars face the main camera
            // each frame.
            tank.displayParent.transform.rotation = Quaternion.Euler(0, 0, 0);
            tank.displayParent.transform.LookAt(Camera.main.transform);

            if (!tank.isDead)
            {
                //Health
                tank.healthDisplayText.GetComponent<TextMeshPro>().text = tank.healthCurrent + "/" + tank.healthMax;
                // The overhead bar moves right as health drops: at half health x is 2.5, and at
                // full health it is 0.
                tank.healthDisplayBar.transform.localPosition = new Vector3(5 - Mathf.Clamp(5 * ((tank.healthCurrent + 0.0f) / (tank.healthMax + 0.0f)), 0, 5), 0, 0);

                //Armor
                tank.armorDisplayText.GetComponent<TextMeshPro>().text = tank.armor + " ~ " + Mathf.RoundToInt(tank.armorBlock * 100) + "%";

                if (tank.armor == 0 || tank.armorBlock == 0)
                {
                    tank.armorDisplayBar.GetComponent<SpriteRenderer>().enabled = false;
                }
                else
                {
                    tank.armorDisplayBar.GetComponent<SpriteRenderer>().enabled = true;
                }
            }
        }
    }
}
