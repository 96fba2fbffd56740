/*
 * Applies damage in repeated hits to the Deaths component on the object's root, then destroys its
 * own game object. It makes delayHits hits, with damageDelay seconds between them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageOverTimeTracker : MonoBehaviour
{
    public int delayHits;
    public int damageRate;
    public float damageDelay;
    public bool ignoreArmor;
    public int damageRange;

    private void Start()
    {
        StartCoroutine(Damage());
    }

    private IEnumerator Damage()
    {
        for(int i = 0; i < delayHits; i++)
        {
            if (ignoreArmor)
            {
                transform.root.GetComponent<Deaths>().DamageTank(damageRate, true, true);
            }
            else
            {
                // Random.Range with ints excludes its maximum, so the bonus is 0 to damageRange -
                // 1. A damageRange of 0 adds nothing.
                transform.root.GetComponent<Deaths>().DamageTank(damageRate + Random.Range(0, damageRange), true, false);
            }      
            yield return new WaitForSeconds(damageDelay);
        }     
        Destroy(gameObject);
    }
}
