/*
 * Drives the main menu's buttons and settings panel. In the main menu scene, Start fills the
 * resolution dropdown, restores saved volume, quality and sensitivity values into their controls,
 * and builds one weapon tree panel per tree xp entry. The Set methods each write a control's value
 * to its engine setting and to PlayerPrefs, which is where Start reads the values back on a later
 * launch. The scene methods load a level, set the static game mode and the cursor lock, and
 * returning to the menu adds earned xp and sines to the save before saving.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using UnityEngine.Audio;

public class UIControl : MonoBehaviour
{
    public MenuPosition menuPosition;
    public enum MenuPosition
    {
       mainMenu,
       singlePlayer,
       multiPlayer,
       settings,
       inventory,
       trees,
       exiting
    }

    public AudioMixer audioMixer;

    public TMP_Dropdown resolutionDropdown;
    public TMP_Dropdown graphicsDropdown;
    public Slider volumeSlider;
    public Slider sensitivitySlider;
    public Slider sensitivityScopedSlider;
    public TextMeshProUGUI volumeNumber;
    public TextMeshProUGUI sensitivityNumber;
    public TextMeshProUGUI sensitivityScopedNumber;

    public GameObject weaponTree;
    public GameObject treeParent;
    
    /// <summary>
    /// Filled only in Start on the main menu, in the same order as the dropdown options, so
    /// SetResolution can index it with the dropdown value.
    /// </summary>
    Resolution[] resolutions;

    void Start()
    {
        // All setup below needs the menu's widgets, so it is skipped in every other scene.
        if (SceneManager.GetActiveScene().name == "Main Menu")
        {
            resolutions = Screen.resolutions;
            resolutionDropdown.ClearOptions();

            List<string> options = new List<string>();

            int currentResolutionIndex = 0;
            for (int i = 0; i < resolutions.Length; i++)
            {
                    string option = resolutions[i].width + " x " + resolutions[i].height;
                    options.Add(option);
    
                    // If no entry equals the current resolution, index 0 stays selected.
                    if(resolutions[i].Equals(Screen.currentResolution))
                    {
                        currentResolutionIndex = i;
                    }
            }

            resolutionDropdown.AddOptions(options);
            resolutionDropdown.value = currentResolutionIndex;
            resolutionDropdown.RefreshShownValue();

            // PlayerPrefs returns 0 for keys never saved, so on a first launch these controls
            // start at 0.
            volumeSlider.value = PlayerPrefs.GetFloat("volume");
            graphicsDropdown.value = PlayerPrefs.GetInt("QualityLevel");
            sensitivityScopedNumber.transform.parent.GetComponent<Slider>().value = PlayerPrefs.GetFloat("sensitivityScoped");
            sensitivityNumber.transform.parent.GetComponent<Slider>().value = PlayerPrefs.GetFloat("sensitivity");

            // Trees are numbered from 1 to match the treeXP[tree - 1] lookups elsewhere. Each is
            // placed 145 units right of the last, so trees 1, 2 and 3 sit at x -110, 35 and 180.
            for(int i = 1; i <= GameControl.gc.GetComponent<SaveInfo>().treeXP.Count; i++)
            {
                GameObject obj = Instantiate(weaponTree, treeParent.transform);
                obj.transform.localPosition = new Vector3(-110 + (145 * (i - 1)), 37, 0);
                // This is set right after Instantiate and before the new tree's Start runs on a
                // later frame, so Start and its buttons see the right number.
                obj.GetComponent<WeaponTree>().tree = i;
            }
        }
    }

    public void FiringRange()
    {
        // LoadScene finishes on a later frame, so the statics set after it are in place when the
        // new scene starts.
        SceneManager.LoadScene("Firing Range");
        GameControl.gameMode = GameControl.GameModes.FiringRange;
        Cursor.lockState = CursorLockMode.Locked;
    }

    public void TowerOfTurrets()
    {
        SceneManager.LoadScene("Tower Of Turrets");
        GameControl.gameMode = GameControl.GameModes.TowerOfTurrets;
        Cursor.lockState = CursorLockMode.Locked;
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void MainMenu()
    {
        SceneManager.LoadScene("Main Menu");
        GameControl.gameMode = GameControl.GameModes.MainMenu;
        // The tank list is emptied so entries from the finished match do not carry over into the
        // menu.
        GameControl.tankList = new List<Initialization>();
        Cursor.lockState = CursorLockMode.None;
        // Earned xp and sines are added to the saved totals, and SaveStats then writes them.
        GameControl.gc.GetComponent<SaveInfo>().totalXP += GameControl.gc.GetComponent<SaveInfo>().xpEarned;
        GameControl.gc.GetComponent<SaveInfo>().sines += GameControl.gc.GetComponent<SaveInfo>().sinesEarned;
        GameControl.gc.GetComponent<SaveInfo>().SaveStats();
    }

    public void SetVolume()
    {
        float value = volumeSlider.value;
        audioMixer.SetFloat("volume", value);
        PlayerPrefs.SetFloat("volume", value);

        // Shows the mixer value as a percentage: -80 gives 0%, -40 gives 50% and 0 gives 100%.
        volumeNumber.SetText(Mathf.Round((value * 1.25f) + 100) + "%");
    }

    public void SetQuality()
    {
        int value = graphicsDropdown.value;
        // The dropdown index is used directly as the quality level index, so its options must be
        // in the same order as the project's quality levels.
        QualitySettings.SetQualityLevel(value);
        PlayerPrefs.SetInt("QualityLevel", value);
    }

    public void SetResolution()
    {
        int value = resolutionDropdown.value;
        Resolution res = resolutions[value];
        // Always switches to fullscreen window mode at the chosen size.
        Screen.SetResolution(res.width, res.height, FullScreenMode.FullScreenWindow);
        PlayerPrefs.SetInt("ResolutionLevel", value);
    }

    public void SetSensitivity(Slider sensitivity)
    {
        // The value is rounded to two decimals before saving, so 1.237 is stored as 1.24, and the
        // label shows the stored value.
        PlayerPrefs.SetFloat("sensitivity", (float)Math.Round(sensitivity.value, 2));
        sensitivityNumber.SetText(PlayerPrefs.GetFloat("sensitivity") + "");
        sensitivityScopedNumber.SetText(PlayerPrefs.GetFloat("sensitivityScoped") + " / " + PlayerPrefs.GetFloat("sensitivity"));
        // The scoped slider is capped at the normal sensitivity and its value is pulled down to
        // that cap, so scoped never exceeds normal. For example, a scoped value of 1.5 becomes
        // 1.24.
        sensitivityScopedNumber.transform.parent.GetComponent<Slider>().maxValue = PlayerPrefs.GetFloat("sensitivity");

        if (sensitivityScopedNumber.transform.parent.GetComponent<Slider>().value > PlayerPrefs.GetFloat("sensitivity"))
        {
            sensitivityScopedNumber.transform.parent.GetComponent<Slider>().value = PlayerPrefs.GetFloat("sensitivity");
        }
    }

    public void SetSensitivityScoped(Slider sensitivityScoped)
    {
        // Uses the same two-decimal rounding and the same "scoped / normal" label as
        // SetSensitivity.
        PlayerPrefs.SetFloat("sensitivityScoped", (float)Math.Round(sensitivityScoped.value, 2));
        sensitivityScopedNumber.SetText(PlayerPrefs.GetFloat("sensitivityScoped") + " / " + PlayerPrefs.GetFloat("sensitivity"));
    }

    public void PressAndClick()
    {
        // Both inventory methods store one of two strings under the same key, so the last one
        // clicked is the one kept.
        PlayerPrefs.SetString("Inventory Preference", "Press and Click");
    }

    public void HoldAndRelease()
    {
        PlayerPrefs.SetString("Inventory Preference", "Hold and Release");
    }
}
