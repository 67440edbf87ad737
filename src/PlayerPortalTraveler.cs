using UnityEngine;

public class PlayerPortalTraveler : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] Transform targetTrans;
    [SerializeField] AudioSource audioSource;

    [Header("Settings")]
    [SerializeField] float blackScreenWaitSec = 2f;
    [SerializeField] float audioSourceDelay = 0;
    [SerializeField] Common.OnOffNull modiftDayLight;

    [Header("Debug")]
    [SerializeField] bool drawGizmos;
    [SerializeField] bool keepDrawGizmos;
    [SerializeField] bool breakOnStart;

    public void Interaction()
    {
        if (audioSource != null)
            audioSource.PlayDelayed(audioSourceDelay);

        BlackScreenManager.instance.afterEvent = new UnityEngine.Events.UnityEvent();
        // afterEvent is replaced, not added to, so listeners from an earlier use are dropped and
        // Travel runs once per fade.
        BlackScreenManager.instance.afterEvent.AddListener(() => { Travel(); }); // add new event after showing blackScreen

        BlackScreenManager.instance.Show(0f, 0.5f);
        // Gravity stays off during the fade and is turned back on in Travel after the move.
        Player.instance.rb.useGravity = false;

        QuestManager.instance.Use(Common.ItemId.CursedGate);
    }

    void Travel()
    {
        // Null leaves the sunlight unchanged.
        if (modiftDayLight != Common.OnOffNull.Null)
            TimeManager.instance.SetSunLight(modiftDayLight.Equals(Common.OnOffNull.On) ? true : false);

        Player.instance.trans.SetPositionAndRotation(GetDestinationPos(), GetDestinationRot());
        Player.instance.rb.useGravity = true;
        if (Application.isEditor && breakOnStart)
            Debug.Break();

        // The black screen stays for blackScreenWaitSec before fading out.
        BlackScreenManager.instance.Hide(blackScreenWaitSec, 0.5f);
    }

    Vector3 GetDestinationPos()
    {
        return targetTrans.position;
    }

    Quaternion GetDestinationRot()
    {
        return targetTrans.rotation;
    }
}
