/*
 * Repeatedly tests one player condition and applies the result to one configured target, and can
 * wait until the game manager has loaded. Run is called from Awake and then every refreshSec
 * seconds while the component is enabled. It can mirror player data into inspector fields, calls
 * CheckCondintion, and passes true or false to DoAction. Only a true result runs OnExitAction,
 * which can disable or destroy this object and then fires the UnityEvent. DoAction runs on every
 * refresh, so most actions follow the condition in both directions rather than firing once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SS_CondintionalActivator : MonoBehaviour
{
    [TextArea(3,10)] [SerializeField] string Aciklama;
    [Tooltip("Bu Değer Aktif Olduğunda GameManager Loaded Olduktan Sonra Çalışır")]
    [SerializeField] bool waitGameManagerLoad;


    [Header("General Settings")]
    [SerializeField] float refreshSec = 1;

    [Header("Condintion Settings")]
    [SerializeField] ConditionType conditionType;
    [SerializeField] ComparisonType comparisonType;

    /// <summary>
    /// Each DrawIf field holds the reference value for its condition. Only the one for the selected
    /// conditionType is read, and comparisonType decides how it is compared.
    /// </summary>
    [SerializeField] [DrawIf("conditionType", ConditionType.PlayerLevel)] int level;
    [SerializeField] [DrawIf("conditionType", ConditionType.PlayerHasBeenArrested)] bool isArrested;
    [SerializeField] [DrawIf("conditionType", ConditionType.PlayerHasBeenCursed)] bool isCursed;
    [SerializeField] [DrawIf("conditionType", ConditionType.PlayerAcceptedQuest)] Common.QuestId questId;
    [SerializeField] [DrawIf("conditionType", ConditionType.PlayerHasThatItem)] Common.ItemId itemId;

    [Header("Action Settings")]
    [SerializeField] TargetType targetType;

    [SerializeField] [DrawIf("targetType", TargetType.MonoBehaviour)] MonoBehaviour targetMonoBehaviour;
    [SerializeField] [DrawIf("targetType", TargetType.MonoBehaviour)] ActionTypeForMonoBehaviour actionTypeForMonoBehaviour;

    [SerializeField] [DrawIf("targetType", TargetType.GameObject)] GameObject targetGameObject;
    /// <summary>
    /// This list has no DrawIf, but only the GameObject target type reads it, together with
    /// targetGameObject.
    /// </summary>
    [SerializeField] List <GameObject> targetGameObjects;
    [SerializeField] [DrawIf("targetType", TargetType.GameObject)] ActionTypeForGameObject actionTypeForGameObject;

    [SerializeField] [DrawIf("targetType", TargetType.InteractionInfo)] InteractionInfo targetInteractionInfo;
    [SerializeField] [DrawIf("targetType", TargetType.InteractionInfo)] ActionTypeForInteractionInfo actionTypeForInteractionInfo;

    [SerializeField] [DrawIf("targetType", TargetType.ItemBase)] ItemBase targetItemBase;
    [SerializeField] [DrawIf("targetType", TargetType.ItemBase)] ActionTypeForItemBase actionTypeForItemBase;

    [Header("After Worked Settings (Only If Succeeds)")]
    [SerializeField] OnExitJobType onExitJob;
    [SerializeField] UnityEvent onExitEvent;

    [Header("Infos")]
    [SerializeField] bool showInfos;
    /// <summary>
    /// These fields mirror player state. Run overwrites them while showInfos is on, so the
    /// inspector shows what the conditions see.
    /// </summary>
    [SerializeField] [DrawIf("showInfos", true)] int playerLevelInfo;
    [SerializeField] [DrawIf("showInfos", true)] bool hasBeenArrestedInfo;
    [SerializeField] [DrawIf("showInfos", true)] bool hasBeenCursedInfo;
    [SerializeField] [DrawIf("showInfos", true)] List<Common.QuestId> activeQuestIdsInfo;
    [SerializeField] [DrawIf("showInfos", true)] List<Common.QuestId> completedQuestIdsInfo;

    [Header("Debug")]
    [SerializeField] bool isDebuging = false;

    /// <summary>
    /// Awake gives an immediate first evaluation, before OnEnable starts the repeating schedule.
    /// </summary>
    private void Awake()
    {
        Run();
    }
    private void OnEnable()
    {
        // Cancelling first stops a re-enable from stacking a second repeating schedule on one
        // still registered.
        CancelInvoke(nameof(Run));
        // With zero delay, the first scheduled Run follows right after enabling, and then one runs
        // every refreshSec seconds.
        InvokeRepeating(nameof(Run), 0, refreshSec);
    }
    private void OnDisable()
    {
        // Stops the schedule. The DisableMe exit job ends up here, which is how polling stops
        // after a success.
        CancelInvoke(nameof(Run));
    }
    void Run()
    {
        // Because of short-circuiting, the GameManager singleton is not touched when
        // waitGameManagerLoad is false. When it is true, the whole refresh is skipped until
        // isLoaded becomes true.
        if (waitGameManagerLoad == false || GameManager.instance.isLoaded == true)
        {
            if (showInfos)
            {
                playerLevelInfo = PlayerData.instance.Level;
                hasBeenArrestedInfo = PlayerData.instance.HasBeenArrested;
                hasBeenCursedInfo = PlayerData.instance.HasBeenCursed;
                activeQuestIdsInfo = PlayerData.instance.ActiveQuestIds;
                completedQuestIdsInfo = PlayerData.instance.CompletedQuestIds;
            }

            if (CheckCondintion())
            {
                // The action is applied before the exit job, so even DestroyMe or DisableMe let
                // this refresh's action happen.
                DoAction(true);
                OnExitAction();
            }
            else
            {
                // A false result still calls DoAction, which reverses Active, Passive, Enable and
                // Disable effects once the condition stops holding.
                DoAction(false);
            }
        }
    }

    /// <summary>
    /// isTrue is the condition result. Active and Enable copy it onto the target, while Passive and
    /// Disable invert it. Example: a GameObject target set to Passive, with a true condition, gets
    /// SetActive(false).
    /// </summary>
    void DoAction(bool isTrue)
    {
        switch (targetType)
        {
            case TargetType.GameObject:
                switch (actionTypeForGameObject)
                {
                    case ActionTypeForGameObject.Active:
                        if(targetGameObject != null)
                            targetGameObject.SetActive(isTrue);

                        // A null list and null entries are skipped, so the remaining objects are
                        // still handled.
                        if(targetGameObjects != null)
                            for(int i = 0; i < targetGameObjects.Count; i++)
                                if (targetGameObjects[i] != null)
                                    targetGameObjects[i].SetActive(isTrue);

                        break;
                    case ActionTypeForGameObject.Passive:
                        if (targetGameObject != null)
                            targetGameObject.SetActive(!isTrue);

                        if (targetGameObjects != null)
                            for (int i = 0; i < targetGameObjects.Count; i++)
                                if (targetGameObjects[i] != null)
                                    targetGameObjects[i].SetActive(!isTrue);

                        break;
                    case ActionTypeForGameObject.Destroy:
                        // Destroy is one-way: it happens only on a true result, and a later false
                        // result has nothing to restore.
                        if (isTrue)
                        {
                            if (targetGameObject != null)
                                Destroy(targetGameObject);

                            if (targetGameObjects != null)
                                for (int i = 0; i < targetGameObjects.Count; i++)
                                    if (targetGameObjects[i] != null)
                                        Destroy(targetGameObjects[i]);
                        }
                        break;
                }
                break;

            case TargetType.MonoBehaviour:
                switch (actionTypeForMonoBehaviour)
                {
                    case ActionTypeForMonoBehaviour.Enable:
                        targetMonoBehaviour.enabled = isTrue;
                        break;
                    case ActionTypeForMonoBehaviour.Disable:
                        targetMonoBehaviour.enabled = !isTrue;
                        break;
                    case ActionTypeForMonoBehaviour.Destroy:
                        if (isTrue)
                            Destroy(targetMonoBehaviour);
                        break;
                }

                break;

            case TargetType.InteractionInfo:
                switch (actionTypeForInteractionInfo)
                {
                    case ActionTypeForInteractionInfo.Enable:
                        // InteractionInfo stores a disabled flag, so the mapping is inverted:
                        // Enable with a true condition sets isDisabled to false.
                        targetInteractionInfo.isDisabled = !isTrue;
                        break;
                    case ActionTypeForInteractionInfo.Disable:
                        targetInteractionInfo.isDisabled = isTrue;
                        break;
                }
                break;

            case TargetType.ItemBase:
                switch (actionTypeForItemBase)
                {
                    case ActionTypeForItemBase.Enable:
                        // For ItemBase the flag is hidenForPointer: Enable with a true condition
                        // clears it, and Disable sets it.
                        targetItemBase.hidenForPointer = !isTrue;
                        break;
                    case ActionTypeForItemBase.Disable:
                        targetItemBase.hidenForPointer = isTrue;
                        break;
                }
                break;
        }
    }

    void OnExitAction()
    {
        // DisableMe triggers OnDisable, which cancels the repeating Run. DestroyMe removes the
        // whole GameObject, not just this component.
        switch (onExitJob)
        {
            case OnExitJobType.DisableMe:
                this.enabled = false;
                break;
            case OnExitJobType.DestroyMe:
                Destroy(gameObject);
                break;
        }

        // The event fires after the exit job. Unity defers Destroy to the end of the frame, so the
        // listeners still run even when DestroyMe was chosen.
        if (onExitEvent != null)
            onExitEvent.Invoke();
    }

    /// <summary>
    /// An unlisted condition type falls to default and counts as not met.
    /// </summary>
    bool CheckCondintion()
    {
        switch (conditionType)
        {
            case ConditionType.PlayerLevel:
                return CheckIntComparison(comparisonType, PlayerData.instance.Level, level);
            case ConditionType.PlayerHasBeenArrested:
                return CheckBoolComparison(comparisonType, PlayerData.instance.HasBeenArrested, isArrested);
            case ConditionType.PlayerHasBeenCursed:
                return CheckBoolComparison(comparisonType, PlayerData.instance.HasBeenCursed, isCursed);
            case ConditionType.PlayerAcceptedQuest:
                return CheckQuestComparison(comparisonType, questId);
            case ConditionType.PlayerHasThatItem:
                return CheckItemComparison(comparisonType, itemId);
            default:
                return false;
        }
    }
    /// <summary>
    /// For items, equality tests the item the player has selected, while the two ordering cases
    /// test inventory stock. IsSmallerAndEqualThan means none are held and IsGreaterAndEqualThan
    /// means at least one. Example: with 0 in stock, IsSmallerAndEqualThan is true whatever is
    /// selected. IsGreater falls to default and returns false.
    /// </summary>
    bool CheckItemComparison(ComparisonType _comparisonType, Common.ItemId _comparisonItemId)
    {
        switch (_comparisonType)
        {
            case ComparisonType.IsEqual:
                return Player.instance.selectedItem.Id == _comparisonItemId;
            case ComparisonType.IsNotEqual:
                return Player.instance.selectedItem.Id != _comparisonItemId;
            case ComparisonType.IsSmallerAndEqualThan:
                return Inventory.instance.GetTotalAmountOf(_comparisonItemId) == 0;
            case ComparisonType.IsGreaterAndEqualThan:
                return Inventory.instance.GetTotalAmountOf(_comparisonItemId) > 0;
            default:
                return false;
        }
    }
    /// <summary>
    /// Quest comparisons map to quest progress: equality checks the tracked quest,
    /// IsSmallerAndEqualThan means active and not completed, IsGreaterAndEqualThan means active or
    /// completed, and IsGreater means completed. Example: a quest in both lists passes the last two
    /// but fails IsSmallerAndEqualThan.
    /// </summary>
    bool CheckQuestComparison(ComparisonType _comparisonType, Common.QuestId _comparisonQuest)
    {
        switch (_comparisonType)
        {
            case ComparisonType.IsEqual:
                return (PlayerData.instance.TrackingQuestId.Equals(_comparisonQuest));
            case ComparisonType.IsNotEqual:
                return (!PlayerData.instance.TrackingQuestId.Equals(_comparisonQuest));
            case ComparisonType.IsSmallerAndEqualThan:
                return (PlayerData.instance.ActiveQuestIds.Contains(_comparisonQuest) && !PlayerData.instance.CompletedQuestIds.Contains(_comparisonQuest));
            case ComparisonType.IsGreaterAndEqualThan:
                return (PlayerData.instance.ActiveQuestIds.Contains(_comparisonQuest) || PlayerData.instance.CompletedQuestIds.Contains(_comparisonQuest));
            case ComparisonType.IsGreater:
                return (PlayerData.instance.CompletedQuestIds.Contains(_comparisonQuest));
            default:
                return false;
        }
    }
    /// <summary>
    /// Only equality and inequality apply to bools. Any other comparison type returns false, so
    /// that setting never triggers.
    /// </summary>
    bool CheckBoolComparison(ComparisonType _comparisonType, bool _currentValue, bool _comparisonValue)
    {
        switch (_comparisonType)
        {
            case ComparisonType.IsEqual:
                return _currentValue == _comparisonValue;
            case ComparisonType.IsNotEqual:
                return _currentValue != _comparisonValue;
            default:
                return false;
        }
    }
    /// <summary>
    /// The bounds are inclusive: with level 5, IsGreaterAndEqualThan passes at player level 5 and
    /// above. IsGreater is not handled here and returns false.
    /// </summary>
    bool CheckIntComparison(ComparisonType _comparisonType, int _currentLevel, int _comparisonLevel)
    {
        switch (_comparisonType)
        {
            case ComparisonType.IsEqual:
                return _currentLevel == _comparisonLevel;
            case ComparisonType.IsNotEqual:
                return _currentLevel != _comparisonLevel;
            case ComparisonType.IsGreaterAndEqualThan:
                return _currentLevel >= _comparisonLevel;
            case ComparisonType.IsSmallerAndEqualThan:
                return _currentLevel <= _comparisonLevel;
            default:
                return false;
        }
    }

    public enum ComparisonType { IsEqual, IsNotEqual, IsGreaterAndEqualThan, IsSmallerAndEqualThan, IsGreater }
    public enum ActionTypeForGameObject { Active, Passive, Destroy }
    public enum ActionTypeForMonoBehaviour { Enable, Disable, Destroy }
    public enum ActionTypeForInteractionInfo { Enable, Disable }
    public enum ActionTypeForItemBase { Enable, Disable }
    public enum ConditionType { PlayerLevel, PlayerHasBeenArrested, PlayerHasBeenCursed, PlayerAcceptedQuest, PlayerHasThatItem }
    public enum OnExitJobType { None, DisableMe, DestroyMe }
    public enum TargetType { GameObject, MonoBehaviour, InteractionInfo, ItemBase}
}
