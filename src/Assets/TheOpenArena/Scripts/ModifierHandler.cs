/*
 * Buffs and debuffs here are timed log messages only. Each one starts a coroutine that logs the
 * effect, waits its duration in scaled game time, and then logs its end. No stats are changed.
 * Several effects can run at once, each in its own coroutine. The serialized fields let a buff or
 * debuff be fired from the inspector through Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModifierHandler : MonoBehaviour
{
    [SerializeField] GameControl.Debuffs debuff;
    [SerializeField] float debuffStrength;
    [SerializeField] float debuffDuration;
    /// <summary>
    /// Ticking this in the inspector fires the debuff fields once; Update clears it again.
    /// </summary>
    [SerializeField] bool applyDebuff = false;

    [Space(5)]
    [SerializeField] GameControl.Buffs buff;
    [SerializeField] float buffStrength;
    [SerializeField] float buffDuration;
    [SerializeField] bool applyBuff;

    public void ApplyDebuff(GameControl.Debuffs debuff, float strength, float duration)
    {
        StartCoroutine(DebuffTimer(debuff, strength, duration));
    }

    public void ApplyBuff(GameControl.Buffs buff, float strength, float duration)
    {
        StartCoroutine(BuffTimer(buff, strength, duration));
    }

    IEnumerator DebuffTimer(GameControl.Debuffs debuff, float strength, float duration)
    {
        Debug.Log("Applied " + debuff.ToString() + " at " + strength + " strength for " + duration + " seconds.");

        yield return new WaitForSeconds(duration);

        Debug.Log("Effect " + debuff.ToString() + " at " + strength + " ended");
    }

    IEnumerator BuffTimer(GameControl.Buffs buff, float strength, float duration)
    {
        Debug.Log("Applied " + buff.ToString() + " at " + strength + " strength for " + duration + " seconds.");

        yield return new WaitForSeconds(duration);

        Debug.Log("Effect " + buff.ToString() + " at " + strength + " ended");
    }

    void Update()
    {
        // If both flags are set in the same frame, the debuff goes first and the buff waits for
        // the next frame.
        if (applyDebuff)
        {
            applyDebuff = false;
            ApplyDebuff(debuff, debuffStrength, debuffDuration);
        }else if (applyBuff)
        {
            applyBuff = false;
            ApplyBuff(buff, buffStrength, buffDuration);
        }
    }

}
