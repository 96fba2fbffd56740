/*
 * Shows the parent slider's value rounded to two decimals each frame, so 0.456 reads 0.46.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SliderNumberAssign : MonoBehaviour
{
    private void Update()
    {
        GetComponent<TextMeshProUGUI>().text = (Mathf.Round(transform.parent.GetComponent<Slider>().value * 100) / 100).ToString();
    }
}
