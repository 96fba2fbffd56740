/*
 * Draws one cell of the inventory grid. UpdateInventory sets the number, name and image before
 * Start copies them into the UI. Hover and click write this weapon's index to the Inventory on the
 * root object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryWeapon : MonoBehaviour
{
    public int weaponNumber;
    public int weaponCount;

    public Sprite weaponImage;
    public string weaponName;

    public GameObject infoPopup;

    [SerializeField] TextMeshProUGUI weaponNameObject;
    [SerializeField] Image weaponImageObject;
    [SerializeField] TextMeshProUGUI weaponCountObject;

    public void HoverOver()
    {
        transform.root.GetComponent<Inventory>().hoverSelection = weaponNumber;
    }

    public void ClickOn()
    {
        transform.root.GetComponent<Inventory>().clickSelection = weaponNumber;
    }

    void Start() 
    {
        weaponNameObject.text = weaponName;
        weaponImageObject.sprite = weaponImage;

        // Gives the button child an InventoryInfoWeapon that carries this weapon's index, so a
        // right click can open its info.
        infoPopup = transform.Find("Button").gameObject;
        infoPopup.AddComponent<InventoryInfoWeapon>();
        infoPopup.GetComponent<InventoryInfoWeapon>().weaponNumber = weaponNumber;
    }

    void Update()
    {
        // Re-reads the count every frame, so the label follows shots and resupplies while the
        // screen stays open.
        weaponCount = transform.root.GetComponent<Inventory>().WeaponCount[weaponNumber];
        if (weaponCount != -1)
            weaponCountObject.text = "x" + weaponCount.ToString();
        else 
            weaponCountObject.text = "";
    }
    
}
