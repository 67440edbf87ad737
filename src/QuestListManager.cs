using Common;
using Models;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quest log, one of the three PanelsManager panels. It lists the player's active quests; the
/// hovered one is shown in detail, the main button tracks it and the side button cancels it.
/// </summary>
public class QuestListManager : MonoBehaviour
{
    public static QuestListManager instance;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private GameObject questItemPrefabObj;
    [SerializeField] private GameObject ListContentObj;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private TextMeshProUGUI objectivesText;
    [SerializeField] private Image instructionBgImage;
    [SerializeField] private TextMeshProUGUI instructionText;

    /// <summary>
    /// Each listed row's button and the quest it stands for.
    /// </summary>
    private Dictionary<Button, QuestId> rows = new Dictionary<Button, QuestId>();
    private QuestId selectedQuestId;
    private QuestId shownQuestId;

    private GameObject _row;
    private QuestItem _questItem;
    private QuestId _hoveredQuestId;
    private List<QuestObjectiveItem> _objectives;

    private void Awake()
    {
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        if (IsVisible())
        {
            GetCursorInputs();
        }
    }

    /// <summary>
    /// The hovered row becomes the selected quest; with nothing hovered the selection stays.
    /// </summary>
    private void GetCursorInputs()
    {
        if (CursorController.instance.GetButton() != null &&
            rows.TryGetValue(CursorController.instance.GetButton(), out _hoveredQuestId))
        {
            selectedQuestId = _hoveredQuestId;
        }

        if (selectedQuestId != shownQuestId)
        {
            ShowQuestDetails(selectedQuestId);
        }
    }

    public bool IsVisible() => canvas.alpha.Equals(1);

    public void ShowPanel()
    {
        // Other panels are hidden before this one is drawn.
        PanelsManager.instance.HidePanels();
        PlayerData.instance.HasBeenLookedTheQuestList = true;

        LoadQuests();

        InteractionPointer.instace?.StopPointer();
        CursorController.instance.SetVisible(true);
        Helper.SetTextMeshProUGUI(string.Format("{0}   {1}   {2}",
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.TrackInteraction, Buttons.UIMainAction),
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CancelInteraction, Buttons.UISideAction),
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CloseInteraction, Buttons.UIBack)),
            ref instructionBgImage, ref instructionText);
        canvas.alpha = 1;
        canvas.blocksRaycasts = true;
    }

    public void HidePanel()
    {
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;
        InteractionPointer.instace?.StartPointer();
        CursorController.instance.SetVisible(false);
    }

    /// <summary>
    /// The selected quest becomes the one the tracker follows.
    /// </summary>
    public void TrackTheQuest()
    {
        if (!IsListed(selectedQuestId))
            return;

        PlayerData.instance.SetTrackingQuest(selectedQuestId);
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagSwitch);
        LoadQuests();
    }

    /// <summary>
    /// Drops the selected quest and its progress. Main (story) quests cannot be dropped.
    /// </summary>
    public void CancelTheQuest()
    {
        if (!IsListed(selectedQuestId))
            return;

        _questItem = Cache.GetQuest(selectedQuestId);
        if (_questItem.IsStoryQuest)
        {
            SubTitleManager.instance.Show(Keyword.ICantDoThat);
            return;
        }

        QuestManager.instance.ClearAllData(selectedQuestId, Cache.GetObjectives(selectedQuestId));
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagSwitch);
        LoadQuests();
    }

    private bool IsListed(QuestId questId)
    {
        return PlayerData.instance.ActiveQuestIds.Contains(questId);
    }

    /// <summary>
    /// One row per active quest: its title (marked when every objective is met) and whether it is a
    /// main or side quest; the tracked one is bold and selected first.
    /// </summary>
    private void LoadQuests()
    {
        Helper.ClearGameObject(ref ListContentObj);
        rows = new Dictionary<Button, QuestId>();

        foreach (QuestId questId in PlayerData.instance.ActiveQuestIds)
        {
            _questItem = Cache.GetQuest(questId);
            _row = Instantiate(questItemPrefabObj, ListContentObj.transform);
            _row.GetComponentInChildren<TextMeshProUGUI>().SetText(string.Format("{0}{1}{2} <size=70%>({3})</size>",
                questId.Equals(PlayerData.instance.TrackingQuestId) ? "<b>" : "",
                QuestManager.instance.GetString_Title(_questItem, QuestManager.instance.IsAllCompleted(questId)),
                questId.Equals(PlayerData.instance.TrackingQuestId) ? "</b>" : "",
                Helper.Translate(_questItem.IsStoryQuest ? Keyword.MainQuest : Keyword.SideQuest)));
            rows.Add(_row.GetComponent<Button>(), questId);
        }

        selectedQuestId = IsListed(PlayerData.instance.TrackingQuestId)
            ? PlayerData.instance.TrackingQuestId
            : PlayerData.instance.GetNextActiveQuestId();
        ShowQuestDetails(selectedQuestId);
    }

    private void ShowQuestDetails(QuestId questId)
    {
        shownQuestId = questId;

        if (!IsListed(questId))
        {
            titleText.SetText(Helper.Translate(Keyword.QuestsTitle));
            descriptionText.SetText("");
            objectivesText.SetText("");
            return;
        }

        _questItem = Cache.GetQuest(questId);
        _objectives = Cache.GetObjectives(questId);
        titleText.SetText(QuestManager.instance.GetString_Title(_questItem, QuestManager.instance.IsAllCompleted(_objectives)));
        descriptionText.SetText(Helper.Translate(_questItem.DescriptionKeyword));
        objectivesText.SetText(QuestManager.instance.GetString_AllObjectives(_questItem, _objectives, true, false));
    }
}
