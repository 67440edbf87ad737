/*
 * Sets the disabled flag of the InteractionInfo that Helper finds from this transform as colliders
 * enter, stay in and leave its trigger, logging each change. DisableWhenInside chooses whether the
 * interaction is off inside and on outside, or the reverse.
 */
using Common;
using UnityEngine;

/// <summary>
/// Area  of Triggerla Etkileşimi Devre Dışı Bırakır.
/// </summary>
public class InteractionDisabler : MonoBehaviour
{
    [Tooltip("Bu Değer Aktif Olursa Trigger Alanındayken Info Kapanır")]
    public bool DisableWhenInside;
    private InteractionInfo info;

    void OnEnable()
    {
        info = Helper.GetComponent<InteractionInfo>(transform);
        // On enable the state is set as if nothing were inside.
        info.isDisabled = !DisableWhenInside;
        Helper.Log($"info.isDisabled : {info.isDisabled}");
    }

    void OnTriggerEnter(Collider other)
    {
        info.isDisabled = DisableWhenInside;
        Helper.Log($"info.isDisabled : {info.isDisabled}");
    }

    void OnTriggerStay(Collider other)
    {
        info.isDisabled = DisableWhenInside;
        Helper.Log($"info.isDisabled : {info.isDisabled}");
    }

    void OnTriggerExit(Collider other)
    {
        // Any collider counts, so one leaving while another stays applies the outside state until
        // the next stay event.
        info.isDisabled = !DisableWhenInside;
        Helper.Log($"info.isDisabled : {info.isDisabled}");
    }
}
