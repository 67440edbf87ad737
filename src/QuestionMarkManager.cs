using Common;
using UnityEngine;

/// <summary>
/// The mark over a quest giver: a quest to take, one in progress, or one to hand in. NpcQuestManager
/// turns this component on and off; only while it is enabled is one mark shown.
/// </summary>
public class QuestionMarkManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private GameObject avaibleMark;
    [SerializeField] private GameObject inCompletedMark;
    [SerializeField] private GameObject completedMark;

    [Header("Info")]
    [SerializeField] private QuestionMarkStatusType statusType;

    private void OnEnable()
    {
        RefreshMarks();
    }

    private void OnDisable()
    {
        RefreshMarks();
    }

    /// <summary>
    /// ownerName is the giver's object name, used in the log when the mark changes.
    /// </summary>
    public void SetStatusType(QuestionMarkStatusType newStatusType, string ownerName)
    {
        if (statusType != newStatusType)
        {
            Helper.Log(string.Format("{0} quest mark: {1}", ownerName, newStatusType));
        }

        statusType = newStatusType;
        RefreshMarks();
    }

    /// <summary>
    /// While disabled every mark is hidden. A mark already destroyed (the scene ending) is skipped.
    /// </summary>
    private void RefreshMarks()
    {
        SetMark(avaibleMark, enabled && statusType == QuestionMarkStatusType.Avaible);
        SetMark(inCompletedMark, enabled && statusType == QuestionMarkStatusType.InCompleted);
        SetMark(completedMark, enabled && statusType == QuestionMarkStatusType.Completed);
    }

    private void SetMark(GameObject mark, bool isVisible)
    {
        if (mark != null)
        {
            mark.SetActive(isVisible);
        }
    }
}
