/*
 * Drives the panel and timed hammering action for a broken ship repair point. ShowPanel stores the
 * point, target object and item, and lists the required items. Repair then checks the inventory
 * and a stone hammer before starting. While running, Update fills GameLoadingBar over
 * repairPoint.timeSec. Reaching 100 applies the finished item's materials, fires
 * afterCompleteBuildingEvent and consumes the items. Moving cancels the repair, and the panel
 * hides once the player's interaction target changes.
 */
using Common;
using Models;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RepairPointManager : MonoBehaviour
{
    // Singleton instance
    public static RepairPointManager instance;

    [Header("Referances")]
    [SerializeField] private TextMeshProUGUI TitleText;
    [SerializeField] private TextMeshProUGUI NeedText;
    [SerializeField] private Image InstructionImage;
    [SerializeField] private TextMeshProUGUI instructionText;
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private List<CraftRequiredItemManager> reqItemList;

    /// <summary>
    /// Invoked on completion, before the required items are consumed.
    /// </summary>
    [HideInInspector] public UnityEvent afterCompleteBuildingEvent;

    // Private fields
    private GameObject buildingGameObject;
    private ItemBase itemBase;
    private ShipRepairPoint repairPoint;
    private bool isRunning;
    /// <summary>
    /// Set in ShowPanel and cleared in LateUpdate, so the same press that opens the panel cannot
    /// trigger Repair in that frame.
    /// </summary>
    private bool interactionLockForOneFrame;
    private int requiredItemSlotIndex;
    Item _item;

    private void Awake()
    {
        // The canvas alpha doubles as the visibility flag, so the panel starts hidden.
        canvas.alpha = 0f;
        canvas.blocksRaycasts = false;
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        if (IsRepairingRunning())
        {
            Player.instance.LockSlot(0.25f);

            if (GameLoadingBar.instance.Value < 100)
            {
                // Adds 100 divided by timeSec per second, capped at 100. For timeSec 4 that is 25
                // per second. Completion happens on the next frame after the bar reaches 100.
                GameLoadingBar.instance.Value += (Time.deltaTime * (1f / repairPoint.timeSec)) * 100;
                if (GameLoadingBar.instance.Value > 100)
                {
                    GameLoadingBar.instance.Value = 100;
                }
            }
            else
            {
                CompleteRepairing();
            }

            if (Player.instance.isMoving)
            {
                StopRepairingNow();
            }
        }

        if (IsVisible())
        {
            // Losing the interaction target hides the panel, and HidePanel also cancels any
            // running repair.
            if (PlayerInteractionManager.instance.activeObject != buildingGameObject)
            {
                HidePanel();
            }
        }
    }

    private void LateUpdate()
    {
        interactionLockForOneFrame = false;
    }

    private void CompleteRepairing()
    {
        // The materials come from the cached item's model renderer, and shadows are switched on.
        Helper.SetMaterials(buildingGameObject, Cache.GetItem(itemBase.itemId).Model.GetComponent<Renderer>().sharedMaterials);
        Helper.SetShadowCastingMode(buildingGameObject, UnityEngine.Rendering.ShadowCastingMode.On);
        isRunning = false;
        GameLoadingBar.instance.SetVisible(false);
        Player.instance.SetActionType(ActionType.None);
        CraftingManager.instance.StopAudio();
        InteractionPointer.instace.StartPointer();
        afterCompleteBuildingEvent.Invoke();
        // Items are consumed only here, so a cancelled repair costs nothing.
        Inventory.instance.UseItems(repairPoint.requiredItems);
        Player.instance.UseSelectedItem();
    }

    private void StartRepairing()
    {
        isRunning = true;
        GameLoadingBar.instance.SetVisible(true, 100f, 0f);
        InteractionPointer.instace.StopPointer();
        // Hiding the panel makes IsVisible false, so Update's target check does not cancel the
        // repair.
        SetInvisible();
        Player.instance.LookAt(buildingGameObject.transform.position, true, 1f);
        Player.instance.SetActionType(ActionType.HammeringLow);
    }

    public void StopRepairingNow()
    {
        isRunning = false;
        GameLoadingBar.instance.SetVisible(false);
        InteractionPointer.instace.StartPointer();
        Player.instance.SetActionType(ActionType.None);
        Player.instance.StopRotating();
        CraftingManager.instance.StopAudio();
    }

    public void ShowPanel(ShipRepairPoint _repairPoint, GameObject _go, ItemBase _itemBase)
    {
        // Ignored while the panel is already showing.
        if (canvas.alpha == 0f)
        {
            interactionLockForOneFrame = true;
            buildingGameObject = _go;
            itemBase = _itemBase;
            repairPoint = _repairPoint;

            TitleText.SetText(Helper.Translate(Keyword.BrokenArea));
            NeedText.SetText(string.Format("{0} : {1}", Helper.Translate(Keyword.Need), Helper.Translate(Keyword.BasicStoneHammer)));
            LoadRequirementPanel();

            canvas.blocksRaycasts = true;
            canvas.alpha = 1f;
            Helper.SetTextMeshProUGUI(string.Format("{0}  {1}", Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.RepairInteraction, Common.Buttons.Interaction), Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.Exit, Common.Buttons.UIBack)), ref InstructionImage, ref instructionText);
            InteractionPointer.instace.StopPointer();
            SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen, true, false, false, 0f, 0f, 25f);
        }
    }

    private void SetInvisible()
    {
        // Only an alpha of exactly 1 counts as shown here.
        if (canvas.alpha == 1f)
        {
            canvas.blocksRaycasts = false;
            canvas.alpha = 0f;
        }
    }

    public bool IsVisible()
    {
        return canvas.alpha > 0f;
    }

    public bool IsRepairingRunning()
    {
        return isRunning;
    }

    public void HidePanel()
    {
        // Resets the player's action state even when no repair is running.
        StopRepairingNow();
        SetInvisible();
        InteractionPointer.instace.StartPointer();
    }

    public void Repair()
    {
        if (interactionLockForOneFrame)
            return;

        if (Inventory.instance.CheckRequiredItems(repairPoint.requiredItems))
        {
            // Starts at once with the hammer selected. Otherwise the hammer must sit in a main
            // slot, whose slot number is its inventory index plus one.
            if(Player.instance.selectedItem.Id == ItemId.BasicStoneHammer)
            {
                StartRepairing();
            }
            else
            {
                requiredItemSlotIndex = Inventory.instance.GetItemIndexById(ItemId.BasicStoneHammer);
                if (requiredItemSlotIndex > -1 && requiredItemSlotIndex < PlayerData.instance.MainSlotCapacity)
                {
                    Player.instance.selectedSlotIndex = requiredItemSlotIndex + 1;
                    StartRepairing();
                }
                else
                {
                    SubTitleManager.instance.Show(Keyword.INeedHammer, true, 0f);
                }
            }
        }
        else
        {
            SubTitleManager.instance.Show(Keyword.IDontHaveAllRequirements, true, 0f);
        }
    }

    private void LoadRequirementPanel()
    {
        // Rows beyond the required items are hidden; required items beyond the rows are not shown.
        for (int i = 0; i < reqItemList.Count; i++)
        {
            if (repairPoint.requiredItems.Count > i)
            {
                _item = Cache.GetItem(repairPoint.requiredItems[i].Id);
                reqItemList[i].Load(_item.Title, Inventory.instance.GetTotalAmountOf(_item.Id), repairPoint.requiredItems[i].Amount, _item.Icon);
                reqItemList[i].gameObject.SetActive(true);
            }
            else
            {
                reqItemList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Tops each required item up to its needed amount, adding only the shortfall, then refreshes
    /// the rows.
    /// </summary>
    public void _CheatAddAllRequirementItems()
    {
        foreach (ItemData item in repairPoint.requiredItems)
        {
            int dif = item.Amount - Inventory.instance.GetTotalAmountOf(item.Id);
            if (dif > 0)
            {
                Inventory.instance.AddItem(item.Id, dif, false);
            }
        }
        LoadRequirementPanel();
    }
}
