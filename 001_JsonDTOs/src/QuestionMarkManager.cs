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
        avaibleMark.SetActive(false);
        inCompletedMark.SetActive(false);
        completedMark.SetActive(false);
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

    private void RefreshMarks()
    {
        avaibleMark.SetActive(enabled && statusType == QuestionMarkStatusType.Avaible);
        inCompletedMark.SetActive(enabled && statusType == QuestionMarkStatusType.InCompleted);
        completedMark.SetActive(enabled && statusType == QuestionMarkStatusType.Completed);
    }
}
