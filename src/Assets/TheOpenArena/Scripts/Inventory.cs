/*
 * Keeps this tank's weapon counts, indexed like GameControl.WeaponList, and the inventory screen
 * that shows them. Start sizes the counts and gives the first resupply. Update reads the inventory
 * key in one of two modes (toggle then click, or hold then release over a weapon). The chosen
 * weapon arrives through hoverSelection or clickSelection, which InventoryWeapon entries set, and
 * is copied into Shooting.weapon. UpdateInventory rebuilds the weapon grid from the counts. Each
 * frame the tank's shotsUntilResupply counter is checked, and a resupply runs once it reaches
 * zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    /// <summary>
    /// Set by other code to ask for a grid rebuild; Update clears it and rebuilds once.
    /// </summary>
    public bool ReloadInventory = false;

    /// <summary>
    /// Count per weapon index; 0 hides the weapon from the grid, and -1 still lists it but with a
    /// blank count.
    /// </summary>
    public int[] WeaponCount;
    public bool open = false;

    public GameObject inventoryScreen;

    /// <summary>
    /// -1 means no weapon is selected; the entries' hover and click handlers write weapon indices
    /// here.
    /// </summary>
    public int hoverSelection = -1;
    public int clickSelection = -1;

    public int rows = 0;

    [SerializeField] GameObject inventoryWeaponPrefab;
    [SerializeField] GameObject inventoryDividerPrefab;

    private Initialization tank;

    /// <summary>
    /// Sets Shooting.power to 0 so a charge doesn't carry across the menu, frees the cursor and
    /// rebuilds the grid so the counts are current.
    /// </summary>
    public void OpenInventory() 
    {
        open = true;
        tank.inventoryOpen = true;
        inventoryScreen.SetActive(true);
        Cursor.lockState = CursorLockMode.None;

        gameObject.GetComponent<Shooting>().power = 0;
        UpdateInventory();
    }

    /// <summary>
    /// Also hides the Weapon Info popup but leaves the cursor unlocked; the callers in Update lock
    /// it again.
    /// </summary>
    public void CloseInventory() 
    {
        open = false;
        tank.inventoryOpen = false;
        inventoryScreen.SetActive(false);
        transform.Find("Inventory").Find("Weapon Info").gameObject.SetActive(false);
    }

    public void UpdateInventory()
    {
        GameObject weaponList = inventoryScreen.transform.Find("Background").Find("Item List").gameObject;

        // Destroy takes effect at the end of the frame, so the old entries can be walked here
        // while they are marked for removal.
        foreach (Transform child in weaponList.transform)
        {
            Destroy(child.gameObject);
        }

        List<GameObject> weaponObjList = new();

        for (int i = 0; i < GameControl.WeaponList.GetLength(0); i++) 
        {
            if (WeaponCount[i] != 0)
            {
                GameObject weaponObj = Instantiate(inventoryWeaponPrefab, weaponList.transform);
                InventoryWeapon weapon = weaponObj.GetComponent<InventoryWeapon>();
        
                weapon.weaponNumber = i;
                weapon.weaponCount  = WeaponCount[i];
                weapon.weaponImage  = GameControl.WeaponList[i].GetComponent<WeaponBasic>().image;
                weapon.weaponName   = GameControl.WeaponList[i].GetComponent<WeaponBasic>().weaponName;
                weaponObjList.Add(weaponObj);
            }
        }

        // Entries fill rows of ten; entry k goes to row k/10, column k%10. With 13 entries, row 0
        // sits at y -92.5 and row 1 at y -185, and entry 12 gets x -335.7 + 75*2 = -185.7.
        for (int i = 0; i < weaponObjList.Count; i += 10)
        {
            GameObject row = Instantiate(inventoryDividerPrefab, weaponList.transform);
            for (int j = 0; j < 10; j++)
            {
                if ((i + j) < weaponObjList.Count) 
                {
                    weaponObjList[i + j].transform.localPosition = new Vector3(-335.7f + 75*j, 46f, 0);
                    weaponObjList[i + j].transform.SetParent(row.transform);
                }
            }
            row.transform.localPosition = new Vector3(0, -92.5f * (i/10 + 1), 0);
        }
    }

    public void ResupplyWeapons(int amountResupplied, int specificResupply = -1) 
    {
        // AI tanks get -1 in every slot and skip the mode rules below.
        if (gameObject.GetComponent<AIHandler>() != null && gameObject.GetComponent<AIHandler>().isAI)
        {
            for (int i = 0; i < WeaponCount.GetLength(0); i++) 
            {
                WeaponCount[i] = -1;
            }
            return;
        }

        // The firing range resets every slot to startingWeapons and ignores amountResupplied;
        // modes other than these two leave the counts as they are.
        if (GameControl.gameMode == GameControl.GameModes.FiringRange)
        {
            for (int i = 0; i < WeaponCount.GetLength(0); i++) 
            {
                WeaponCount[i] = GameControl.startingWeapons;
            }
        } else if (GameControl.gameMode == GameControl.GameModes.TowerOfTurrets)
        {
            tank.shotsUntilResupply = GameControl.shotsPerResupply;
            // Random picks of weapons that aren't researched are thrown away, so the loop only
            // ends after amountResupplied picks have landed on researched weapons.
            while (amountResupplied > 0)
            {
                int weaponChoice = Random.Range(0, WeaponCount.GetLength(0));
                if (GameControl.gc.GetComponent<SaveInfo>().weaponResearch[weaponChoice])
                {
                    WeaponCount[weaponChoice]++;
                    amountResupplied--;
                }
            }
        }
        
        

    }

    void Start()
    {
        // Initialize tank
        tank = gameObject.GetComponent<Initialization>();
        
        if (gameObject.GetComponent<AIHandler>() != null && gameObject.GetComponent<AIHandler>().isAI)
        {
            // Initialize weapon inventory
            WeaponCount = new int[GameControl.AIWeaponList.Length];
            return;
        }
        // Initialize weapon inventory
        WeaponCount = new int[GameControl.WeaponList.Length];
        ResupplyWeapons(GameControl.startingWeapons);
    }

    void Update()
    {
        // In this mode the key toggles the screen, and a click picks the weapon. Opening is
        // blocked while paused or shooting, but closing always works.
        if (PlayerPrefs.GetString("Inventory Preference") == "Press and Click" && tank.isPlayer)
        {
            if (Input.GetKeyDown(GameControl.gc.inventory)) 
            {
                if (open) 
                {
                    CloseInventory();
                    Cursor.lockState = CursorLockMode.Locked;
                }
                else if (!tank.paused && !tank.isCurrentlyShooting)
                {
                    gameObject.GetComponent<CameraControl>().ScopeOut();
                    OpenInventory();
                }
                        
            }
         
            if (clickSelection != -1 && open)
            {
                gameObject.GetComponent<Shooting>().weapon = clickSelection;
                clickSelection = -1;
                CloseInventory();
                Cursor.lockState = CursorLockMode.Locked;
            }
        } else if (!tank.paused && tank.isPlayer){
            if (Input.GetKeyDown(GameControl.gc.inventory) && !tank.isCurrentlyShooting) 
            {
                gameObject.GetComponent<CameraControl>().ScopeOut();
                OpenInventory();
            }
        
            // Releasing the key always closes the screen. The hovered weapon, if any, becomes the
            // active one.
            if (Input.GetKeyUp(GameControl.gc.inventory) && !tank.isCurrentlyShooting) 
            {
                if (hoverSelection != -1)
                {
                    gameObject.GetComponent<Shooting>().weapon = hoverSelection;
                    hoverSelection = -1;
                }
                CloseInventory();
                Cursor.lockState = CursorLockMode.Locked;
            }
        }

        // Scroll Mechanic
        if (open)
        {
            // A downward scroll (negative delta) makes InventoryScroll's speed positive, and an
            // upward scroll makes it negative.
            if (Input.mouseScrollDelta.y < 0) 
            {
                gameObject.GetComponent<InventoryScroll>().scrolling = true;
                gameObject.GetComponent<InventoryScroll>().scrollSpeed = Mathf.Abs(gameObject.GetComponent<InventoryScroll>().scrollSpeed);
            }
            else if (Input.mouseScrollDelta.y > 0)
            {
                gameObject.GetComponent<InventoryScroll>().scrolling = true;
                gameObject.GetComponent<InventoryScroll>().scrollSpeed = -Mathf.Abs(gameObject.GetComponent<InventoryScroll>().scrollSpeed);
            }
            else{
                gameObject.GetComponent<InventoryScroll>().scrolling = false;
            }
        }

        if (ReloadInventory)
        {
            ReloadInventory = false;
            UpdateInventory();
        }

        // This also runs for AI tanks, whose resupply just fills every slot with -1 again.
        if (tank.shotsUntilResupply <= 0) 
        {
            tank.shotsUntilResupply = GameControl.shotsPerResupply;
            ResupplyWeapons(GameControl.shotsPerResupply);
        }
    }
}
