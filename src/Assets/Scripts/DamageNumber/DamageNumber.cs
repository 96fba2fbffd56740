/*
 * Shows a floating damage number whose size and lifetime grow with the hit's share of the target's
 * maximum health. It turns to face the main camera every frame, enables its collider after a short
 * delay, and destroys itself when time runs out or it falls far below the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DamageNumber : MonoBehaviour
{
    public float damage;
    public Initialization tank;
    public DispenserHandler disp;

    private float damageScale;
    private float timeScale;

    private void Start()
    {
        if (tank != null)
        {
            // For example, 10 damage against 100 max health gives font size 10 and a lifetime of 1
            // second. The size is clamped to 5–25 and the lifetime to 1–2 seconds.
            damageScale = Mathf.Clamp((damage / tank.healthMax) * 100, 5, 25);
            timeScale = Mathf.Clamp((damage / tank.healthMax) * 10, 1, 2);
        }
        else if (disp != null)
        {
            damageScale = Mathf.Clamp((damage / disp.healthMax) * 100, 5, 25);
            timeScale = Mathf.Clamp((damage / disp.healthMax) * 10, 1, 2);
        }
        GetComponent<TextMeshPro>().fontSize = damageScale;
        GetComponent<TextMeshPro>().text = damage.ToString();
        StartCoroutine(ActivatePhysics());
    }

    private void Update()
    {
        // LookAt points the object's forward axis at the camera. The 180-degree turn then makes
        // the text read correctly instead of mirrored.
        transform.LookAt(Camera.main.transform);
        transform.Rotate(0f, 180f, 0f);
        if (transform.position.y <= -100)
        {
            Destroy(gameObject);
        }
    }

    private IEnumerator ActivatePhysics()
    {
        yield return new WaitForSeconds(.2f);
        // The collider is enabled only after 0.2 s. The object is then removed timeScale seconds
        // later.
        GetComponent<SphereCollider>().enabled = true;
        yield return new WaitForSeconds(timeScale);
        Destroy(gameObject);
    }
}
