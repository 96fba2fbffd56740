/*
 * Writes a default set of PlayerPrefs and returns to the Main Menu scene. Start does this on a
 * first launch, and Update does it whenever the inspector toggle is ticked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// For manually changing stored PlayerPrefs variables
/// </summary>
public class PreferenceSettings : MonoBehaviour
{
    /// <summary>
    /// Tick in the inspector to force a reset; Update clears it at once so the reset runs one time.
    /// </summary>
    public bool forceResetVariables = false;

    public void ResetVariables()
    {
        // Marks the game as launched, so later Starts find 1 and skip the reset.
        PlayerPrefs.SetInt("Launched Before", 1);
        PlayerPrefs.SetString("Inventory Preference", "Press and Click");
        PlayerPrefs.SetFloat("volume", 0);
        PlayerPrefs.SetInt("QualityLevel", 3);
        PlayerPrefs.SetFloat("sensitivity", 5);
        PlayerPrefs.SetFloat("sensitivityScoped", 1);
        PlayerPrefs.SetString("AutoWeaponSelect", "Alphabetical");
        PlayerPrefs.SetString("forwardKey", "W");
        PlayerPrefs.SetString("backwardKey", "S");
        PlayerPrefs.SetString("leftKey", "A");
        PlayerPrefs.SetString("rightKey", "D");
        PlayerPrefs.SetString("inventoryKey", "I");
        PlayerPrefs.SetString("handBrakeKey", "Space");
        // Every reset, including the first-launch one, reloads the Main Menu scene.
        SceneManager.LoadScene("Main Menu");
    }

    private void Start()
    {
        // GetInt returns 0 for a key that was never set, so a first launch resets.
        if (PlayerPrefs.GetInt("Launched Before") == 0)
        {
            ResetVariables();
            Debug.Log("Reset playerPrefs - first launch");
        }
        else
        {
            Debug.Log("Didn't reset playerPrefs - already launched before");
        }
    }

    private void Update()
    {
        if (forceResetVariables)
        {
            // Cleared before the reset, which loads a new scene, so it does not run again.
            forceResetVariables = false;
            ResetVariables();
            Debug.Log("Reset playerPrefs - force reset");
        }
    }
}
