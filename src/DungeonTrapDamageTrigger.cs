/*
 * Damages the player when this trigger meets a collider tagged Player, in one of three modes: once
 * on enter, once on exit, or repeatedly while inside. In the stay mode, a single coroutine hits
 * the player at once and then every stayDamageInterval seconds. That coroutine is stopped on exit.
 * isPlayerInside and damageCoroutine are the state shared between the handlers and the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;

public class DungeonTrapDamageTrigger : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private TriggerType triggerType;
    [SerializeField] private int playerDamage = 30;
    [SerializeField, DrawIf("triggerType", TriggerType.OnStay)] private int stayDamageInterval = 10;
    [Header("Info")]
    private bool isPlayerInside = false;
    private Coroutine damageCoroutine;

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            isPlayerInside = true;

            if (triggerType == TriggerType.OnEnter)
            {
                Player.instance.GetDamaged(playerDamage);
            }
            else if (triggerType == TriggerType.OnStay && damageCoroutine == null)
            {
                // The null check keeps a second enter from starting a second damage loop alongside
                // the first.
                damageCoroutine = StartCoroutine(RepeatDamageWhileInside());
            }
        }
    }

    /// <summary>
    /// Switched off (the fire trap does it), the loop has stopped with the object and no exit comes, so
    /// the next enter starts over.
    /// </summary>
    private void OnDisable()
    {
        isPlayerInside = false;
        damageCoroutine = null;
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            isPlayerInside = false;

            if(triggerType == TriggerType.OnExit)
            {
                Player.instance.GetDamaged(playerDamage);
            }

            if (damageCoroutine != null)
            {
                StopCoroutine(damageCoroutine);
                damageCoroutine = null;
            }
        }
    }

    private IEnumerator RepeatDamageWhileInside()
    {
        // The flag is checked after each wait. The coroutine also clears its own handle when it
        // ends, so a later enter can start a new loop.
        while (isPlayerInside)
        {
            Player.instance.GetDamaged(playerDamage);
            yield return new WaitForSeconds(stayDamageInterval);
        }

        damageCoroutine = null;
    }
}
