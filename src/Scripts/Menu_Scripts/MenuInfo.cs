/*
 * Keeps a menu text in step with the profile by rewriting it every frame from the SaveInfo on
 * GameControl.gc, showing either the sines balance or a stats block. Start caches the text
 * component and SaveInfo, so Update relies on Start having run.
 */
using TMPro;
using UnityEngine;

public class MenuInfo : MonoBehaviour
{
    public ButtonType buttonType;
    TextMeshProUGUI tmpro;
    SaveInfo saveInfo;

    void Start()
    {
        tmpro = GetComponent<TextMeshProUGUI>();
        saveInfo = GameControl.gc.GetComponent<SaveInfo>();
    }

    public void Update()
    {
        if (buttonType is ButtonType.sines)
        {
            tmpro.text = saveInfo.sines + "§";
        }
        else if (buttonType is ButtonType.stats)
        {
            // Counts researched weapons for the Weapons line, which is shown against the full list
            // length.
            int total = 0;
            foreach (bool b in saveInfo.weaponResearch)
            {
                if (b) { total += 1; }
            }
            // The XP line shows progress within the current level: at level 1 with 700 total XP it
            // reads 195 / 515, since levels 1 and 2 start at 505 and 1020.
            tmpro.text = (
                "Level " + saveInfo.level + " (" + saveInfo.totalXP + ")" +
                "\nXP: " + (saveInfo.totalXP - saveInfo.FindXPAtLevel(saveInfo.level)) + 
                " / " + (saveInfo.FindXPAtLevel(saveInfo.level + 1) - saveInfo.FindXPAtLevel(saveInfo.level)) +
                "\nAscension: " + saveInfo.ascension + "" +
                "\n" +
                "\nWeapons: " + total + " / " + saveInfo.weaponResearch.Count +
                "\nTOT Highest: " + saveInfo.towerOfTurretsHighscore +
                "\nTOT Cleared: " + saveInfo.towerOfTurretsFloorsCleared + 
                "\n" +
                "\ncoolness factor: 0");
        }
    }
    public enum ButtonType { sines, stats };
}
