using Common;
using Models;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The quest dialog a quest giver or taker opens (NpcQuestManager.Interaction). It shows the quest's
/// title, description, objectives and rewards, and offers to accept it when it is not taken yet or
/// to complete it when every objective is met. Its accept and complete buttons call
/// AcceptButton_onClick and CompleteButton_onClick.
/// </summary>
public class QuestDetailManager : MonoBehaviour
{
    public static QuestDetailManager instance;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private TextMeshProUGUI objectivesText;
    [SerializeField] private TextMeshProUGUI rewardsText;
    [SerializeField] private Image instructionBgImage;
    [SerializeField] private TextMeshProUGUI instructionText;
    [SerializeField] private GameObject acceptButton;
    [SerializeField] private GameObject completeButton;

    private QuestItem activeQuest;
    private NpcBehaviour activeNpc;
    private List<QuestObjectiveItem> activeObjectives;
    private bool isAccepted;
    private bool isCompletable;

    private List<Item> _rewardItems;
    private Item _item;
    private string _rewardsString;
    private bool _isAllDone;
    private QuestItem _completedQuest;
    private QuestItem _nextQuest;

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
            // Renewed every frame while the dialog is open.
            Player.instance.LockMovement(0.25f);
            Player.instance.LockSlot(0.25f);
            HintManager.instance.LockWorking();
            SideInfoBox.instance.LockWorking();
        }
    }

    /// <summary>
    /// npc is null for object givers (boards). With no quest there is nothing to show.
    /// </summary>
    public void Show(QuestItem questItem, NpcBehaviour npc)
    {
        if (questItem == null)
        {
            if (npc != null)
            {
                npc.SetTalking(false);
            }
            return;
        }

        activeQuest = questItem;
        activeNpc = npc;
        activeObjectives = Cache.GetObjectives(questItem.Id);

        isAccepted = QuestManager.instance.IsQuestInWorkingOnList(questItem.Id);
        _isAllDone = isAccepted && QuestManager.instance.IsAllCompleted(activeObjectives);
        // Only the taker hands a quest in; an object giver passes no NPC to compare.
        isCompletable = _isAllDone
            && (npc == null || questItem.TakerNpc == null || questItem.TakerNpc.Id == npc.NpcId);

        titleText.SetText(QuestManager.instance.GetString_Title(questItem, _isAllDone));
        descriptionText.SetText(Helper.Translate(questItem.DescriptionKeyword));
        objectivesText.SetText(QuestManager.instance.GetString_AllObjectives(questItem, activeObjectives, true, false));
        rewardsText.SetText(GetString_Rewards(questItem.Id));

        acceptButton.SetActive(!isAccepted);
        completeButton.SetActive(isCompletable);
        LoadInstructions();

        if (!IsVisible())
        {
            canvas.alpha = 1;
            canvas.blocksRaycasts = true;
            InteractionPointer.instace?.StopPointer();
            CursorController.instance.SetVisible(true);
            SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
        }
    }

    public bool IsVisible()
    {
        return canvas.alpha == 1;
    }

    public void HidePanel()
    {
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;
        InteractionPointer.instace?.StartPointer();
        CursorController.instance.SetVisible(false);
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);

        if (activeNpc != null)
        {
            activeNpc.SetTalking(false);
        }
        activeNpc = null;
        activeQuest = null;
    }

    public void AcceptButton_onClick()
    {
        if (activeQuest == null || isAccepted)
            return;

        QuestManager.instance.AcceptThisQuest(activeQuest.Id);
        CelebrateManager.instance.Show(Helper.Translate(Keyword.QuestAccepted), Helper.Translate(activeQuest.TitleKeyword), SoundType.MenuClick);
        HidePanel();
    }

    /// <summary>
    /// Hands the quest in at its taker, then shows the taker's next quest if there is one.
    /// </summary>
    public void CompleteButton_onClick()
    {
        if (activeQuest == null || !isCompletable)
            return;

        CompleteQuestOnBackground(activeQuest.Id, activeQuest.TakerNpc != null ? activeQuest.TakerNpc.Id : NpcId.None, show: true);
    }

    /// <summary>
    /// Completes an active quest without the dialog: the Bring items are handed over, the quest
    /// moves to the completed list, its rewards are given and tracking moves on. The "quest
    /// completed" notice is shown unless hideQuestComplated. With show, the dialog then offers the
    /// taker NPC's next quest, if any; otherwise an open dialog closes. A quest that is not active
    /// is left alone, so its rewards are never given twice.
    /// </summary>
    public void CompleteQuestOnBackground(QuestId questId, NpcId npcId, bool show = false, bool hideQuestComplated = false)
    {
        if (!QuestManager.instance.IsQuestInWorkingOnList(questId))
            return;

        _completedQuest = Cache.GetQuest(questId);

        foreach (QuestObjectiveItem bringItem in QuestManager.instance.GetQuestBringItems(questId))
        {
            Inventory.instance.RemoveItem(bringItem.ItemId, bringItem.Amount);
        }

        QuestManager.instance.MoveQuestToCompleteList(questId);

        GiveRewards(questId);

        if (PlayerData.instance.TrackingQuestId.Equals(questId))
        {
            PlayerData.instance.SetTrackingQuest(PlayerData.instance.GetNextActiveQuestId());
        }

        if (!hideQuestComplated)
        {
            CelebrateManager.instance.Show(Helper.Translate(Keyword.QuestCompleted), Helper.Translate(_completedQuest.TitleKeyword), SoundType.QuestObjectesCompleted);
        }

        _nextQuest = show ? QuestManager.instance.GetNextAvaibleQuest(npcId) : null;
        if (_nextQuest != null)
        {
            Show(_nextQuest, activeNpc != null && activeNpc.NpcId == npcId ? activeNpc : null);
        }
        else if (IsVisible())
        {
            HidePanel();
        }
    }

    /// <summary>
    /// Rewards go to the inventory (gold and experience to the player record); one that does not fit
    /// is dropped before the player. The pickup notice lists them together.
    /// </summary>
    private void GiveRewards(QuestId questId)
    {
        _rewardItems = new List<Item>();
        foreach (QuestRewardItem reward in Cache.GetQuestRewards(questId))
        {
            _item = new Item(reward.ItemId, reward.Amount);
            if (Inventory.instance.AddItem(_item, false) == 0)
            {
                Player.instance.DropItemNow(_item);
            }
            _rewardItems.Add(_item);
        }
        PickupManager.instance.PickupItems(_rewardItems);
    }

    private string GetString_Rewards(QuestId questId)
    {
        _rewardsString = "";
        foreach (QuestRewardItem reward in Cache.GetQuestRewards(questId))
        {
            _item = Cache.GetItem(reward.ItemId);
            _rewardsString += string.Format("{0}{1}<br>", reward.Amount > 1 ? reward.Amount + " x " : "", _item.Title);
        }
        return _rewardsString;
    }

    private void LoadInstructions()
    {
        if (!isAccepted)
        {
            Helper.SetTextMeshProUGUI(string.Format("{0}   {1}",
                Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.AcceptInteraction, Buttons.UIMainAction),
                Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CloseInteraction, Buttons.UIBack)),
                ref instructionBgImage, ref instructionText);
        }
        else if (isCompletable)
        {
            Helper.SetTextMeshProUGUI(string.Format("{0}   {1}",
                Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CompleteInteraction, Buttons.UIMainAction),
                Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CloseInteraction, Buttons.UIBack)),
                ref instructionBgImage, ref instructionText);
        }
        else
        {
            Helper.SetTextMeshProUGUI(Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CloseInteraction, Buttons.UIBack),
                ref instructionBgImage, ref instructionText);
        }
    }
}
