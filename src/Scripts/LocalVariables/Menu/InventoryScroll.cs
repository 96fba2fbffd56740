/*
 * Scrolls an inventory panel vertically while scrolling is on; the top button's speed is negated
 * at Start.
 */
using UnityEngine;

public class InventoryScroll : MonoBehaviour
{
    [SerializeField] Transform movingPart;
    public bool isTop, scrolling;
    public float scrollSpeed = 2.5f;

    public void Scroll(bool start)
	{
		if (start)
		{
            scrolling = true;
		}
		else
		{
            scrolling = false;
        }
	}

    private void Start()
    {
        if (isTop) { scrollSpeed *= -1; }
    }

    private void Update()
    {
        if (scrolling)
        {
            // Moves scrollSpeed per frame, clamped from 110 up to 90 more for each further ten
            // entries of WeaponCount's first dimension; 30 entries allow 110 to 290.
            movingPart.localPosition = new Vector3 (0, Mathf.Clamp(movingPart.localPosition.y + scrollSpeed, 110, 110 + (90 * ((transform.root.GetComponent<Inventory>().WeaponCount.GetLength(0) / 10) - 1))));
        }
    }
}
