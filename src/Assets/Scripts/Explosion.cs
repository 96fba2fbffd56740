/*
 * Grows an object to size on every axis in about 0.1 seconds while spinning it randomly, then
 * destroys it size/100 seconds later.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public float size;

    Vector3 tSize;

    void Start()
    {
        tSize = new Vector3(size, size, size);
    }

    void Update()
    {
        if (transform.localScale.x < size)
        {
            // Adds 10 × size per second, so it reaches full scale in about a tenth of a second.
            transform.localScale += (tSize * Time.deltaTime * 10);
        }
        else
        {
            transform.localScale = tSize;
            StartCoroutine(DestroySelf());
        }

        transform.rotation = Quaternion.Euler(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
    }

    System.Collections.IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(size / 100);
        Destroy(gameObject);
    }
}
