/*
 * Slides the row of weapon trees sideways while an arrow is held or the mouse wheel turns, keeping
 * the row's local x between minus the limit and 0.
 */
using UnityEngine;

public class WeaponScrolling : MonoBehaviour
{
    public GameObject leftArrow;
    public GameObject rightArrow;
    public GameObject treeParent;

    bool scrollingLeft = false;
    bool scrollingRight = false;
    float scrollAmount;
    float scrolled;
    float scrollLimit;

    void Start()
    {
        // The scroll range grows with the tree count, so 5 trees allow 400 units.
        scrollLimit = (GameControl.gc.GetComponent<SaveInfo>().treeXP.Count * 80);
    }

    public void ScrollLeft()
    {
        scrollingLeft = true;
    }

    public void ScrollRight()
    {
        scrollingRight = true;
    }

    public void StopScrolling()
    {
        scrollingLeft = false;
        scrollingRight = false;
    }

    void Update()
    {
        // Speed also scales with the tree count, so 5 trees move 180 units per second.
        scrollAmount = (GameControl.gc.GetComponent<SaveInfo>().treeXP.Count * 36 * Time.deltaTime);
        if (scrollingLeft)
        {
            treeParent.transform.position = new Vector3(treeParent.transform.position.x + scrollAmount, treeParent.transform.position.y, 0);
        }
        else if (scrollingRight)
        {
            treeParent.transform.position = new Vector3(treeParent.transform.position.x - scrollAmount, treeParent.transform.position.y, 0);
        }

        // Each frame with wheel movement shifts four times the arrow step, whatever the size of
        // the wheel delta.
        if (Input.mouseScrollDelta.y < 0)
        {
            treeParent.transform.position = new Vector3(treeParent.transform.position.x + (scrollAmount * 4), treeParent.transform.position.y, 0);
        }
        else if (Input.mouseScrollDelta.y > 0)
        {
            treeParent.transform.position = new Vector3(treeParent.transform.position.x - (scrollAmount * 4), treeParent.transform.position.y, 0);
        }
        // The moves above use world position, but this clamp uses local position and runs after
        // all of this frame's moves.
        treeParent.transform.localPosition = new Vector3(Mathf.Clamp(treeParent.transform.localPosition.x, -scrollLimit, 0), treeParent.transform.localPosition.y, 0);
    }
}
