using Common;
using Models;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Building panel for a placed but unbuilt structure (campfire, raft, static items). It lists the
/// structure's required items, runs a hammering timer on the loading bar, then takes the items,
/// marks the structure built and invokes afterCompleteBuildingEvent.
/// </summary>
public class BuildingManager : MonoBehaviour
{
    public static BuildingManager instance;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private TextMeshProUGUI TitleText;
    [SerializeField] private Image InstructionImage;
    [SerializeField] private TextMeshProUGUI instructionText;
    [SerializeField] private List<CraftRequiredItemManager> reqItemList;

    [Header("Settings")]
    [SerializeField] private float buildingTimeSec = 5f;

    /// <summary>
    /// Set by the structure before ShowPanel; a fresh event replaces the listeners of an earlier
    /// structure, so only the one that opened the panel last is told of completion.
    /// </summary>
    [HideInInspector] public UnityEvent afterCompleteBuildingEvent;

    private GameObject buildingGameObject;
    private ItemBase itemBase;
    private List<ItemData> requiredItems;
    private bool isDestroyable;
    private bool isRunning;
    private bool interactionLockForOneFrame;
    private Item _item;
    private Renderer[] _modelRenderers, _renderers;

    private void Awake()
    {
        canvas.alpha = 0f;
        canvas.blocksRaycasts = false;
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        if (IsBuildingRunning())
        {
            // The slot lock is renewed every frame so the held item cannot change mid-building.
            Player.instance.LockSlot(0.25f);

            if (GameLoadingBar.instance.Value < 100)
            {
                // 100 / buildingTimeSec percent per second; completion runs on the frame after the
                // bar reaches 100.
                GameLoadingBar.instance.Value += (Time.deltaTime * (1f / buildingTimeSec)) * 100;
                if (GameLoadingBar.instance.Value > 100)
                {
                    GameLoadingBar.instance.Value = 100;
                }
            }
            else
            {
                CompleteBuilding();
            }

            // Moving away cancels the building, as it cancels a repair.
            if (isRunning && Player.instance.isMoving)
            {
                HidePanel(true);
            }
        }
        else if (IsVisible())
        {
            // Looking away from the structure closes the panel. While building runs the pointer is
            // stopped, so this is only checked before it starts.
            if (PlayerInteractionManager.instance.activeObject != buildingGameObject)
            {
                HidePanel(true);
            }
        }
    }

    private void LateUpdate()
    {
        // Lasts until the end of the frame, so the press that opened the panel does not also start
        // Build.
        interactionLockForOneFrame = false;
    }

    /// <summary>
    /// Opens the panel for the structure's object. The required items are the structure's recipe
    /// rows. A structure passed with isDestroyable false (the raft) offers no destroy action.
    /// </summary>
    public void ShowPanel(GameObject _go, bool _isDestroyable = true)
    {
        // Only a hidden panel opens, so the target cannot switch while it is shown.
        if (canvas.alpha == 0f)
        {
            interactionLockForOneFrame = true;
            buildingGameObject = _go;
            itemBase = _go.GetComponent<ItemBase>();
            isDestroyable = _isDestroyable;
            requiredItems = Cache.GetRequiredItemsFor(itemBase.itemId);

            TitleText.SetText(itemBase.item.Title);
            LoadRequirementPanel();
            LoadInstructions();

            canvas.blocksRaycasts = true;
            canvas.alpha = 1f;
            InteractionPointer.instace.StopPointer();
            SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen, true, false, false, 0f, 0f, 25f);
        }
    }

    /// <summary>
    /// With stopBuilding a running building is cancelled: the items stay in the inventory and the
    /// structure stays unbuilt.
    /// </summary>
    public void HidePanel(bool stopBuilding)
    {
        if (stopBuilding && isRunning)
        {
            StopBuildingNow();
        }

        canvas.blocksRaycasts = false;
        canvas.alpha = 0f;
        InteractionPointer.instace.StartPointer();
    }

    public bool IsVisible()
    {
        return canvas.alpha > 0f;
    }

    public bool IsBuildingRunning()
    {
        return isRunning;
    }

    public void Build()
    {
        if (interactionLockForOneFrame || isRunning || buildingGameObject == null)
            return;

        if (!Player.instance.IsSuitableForCraftingOrBuilding(false))
        {
            SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true, 0f);
            return;
        }

        if (Inventory.instance.CheckRequiredItems(requiredItems))
        {
            StartBuilding();
        }
        else
        {
            SubTitleManager.instance.Show(Keyword.IDontHaveAllRequirements, true, 0f);
        }
    }

    public void ExitButton_onClick()
    {
        HidePanel(true);
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen, true, false, false, 0f, 0f, 25f);
    }

    /// <summary>
    /// Removes the unbuilt structure from the world. Nothing was taken from the inventory for it
    /// yet, so nothing is given back. Refused while building runs.
    /// </summary>
    public void DestroyButton_onClick()
    {
        if (!isDestroyable || isRunning || buildingGameObject == null)
            return;

        HidePanel(false);
        itemBase.UpdateSaveDataObject(ItemDataType.Delete);
        Destroy(buildingGameObject);
        buildingGameObject = null;
        SoundManager.instance.GameAudioPlayer.Play(SoundType.DropItem);
    }

    private void StartBuilding()
    {
        isRunning = true;
        GameLoadingBar.instance.SetVisible(true, 100f, 0f);
        InteractionPointer.instace.StopPointer();
        Player.instance.LookAt(buildingGameObject.transform.position, true, 1f);
        Player.instance.SetActionType(ActionType.HammeringLow);
    }

    private void StopBuildingNow()
    {
        isRunning = false;
        GameLoadingBar.instance.SetVisible(false);
        Player.instance.SetActionType(ActionType.None);
        Player.instance.StopRotating();
        CraftingManager.instance.StopAudio();
    }

    private void CompleteBuilding()
    {
        isRunning = false;
        GameLoadingBar.instance.SetVisible(false);
        Player.instance.SetActionType(ActionType.None);
        CraftingManager.instance.StopAudio();

        Inventory.instance.UseItems(requiredItems);

        RestoreModelLook();

        // isBuilded is saved before the structure's own actions run. A placed structure keeps its
        // Insert record; one without a record gets an Update record, as StaticItemBuilder does.
        itemBase.isBuilded = true;
        if (buildingGameObject.GetComponent<SaveDataObject>() == null)
        {
            itemBase.UpdateSaveDataObject(ItemDataType.Update);
        }
        else
        {
            itemBase.UpdateSaveDataObject();
        }

        QuestManager.instance.Build(itemBase.itemId);
        SoundManager.instance.GameAudioPlayer.Play(SoundType.StructurePlaced, true, false, false, 0, 0, 25);

        HidePanel(false);
        afterCompleteBuildingEvent.Invoke();
    }

    /// <summary>
    /// The transparent unbuilt look is replaced by the item model's own materials, renderer by
    /// renderer (a placed structure is a copy of that model), and shadows are cast again.
    /// </summary>
    private void RestoreModelLook()
    {
        _modelRenderers = Cache.GetItem(itemBase.itemId).Model.GetComponentsInChildren<Renderer>(true);
        _renderers = buildingGameObject.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < _renderers.Length && i < _modelRenderers.Length; i++)
        {
            _renderers[i].sharedMaterials = _modelRenderers[i].sharedMaterials;
        }
        Helper.SetShadowCastingMode(buildingGameObject, UnityEngine.Rendering.ShadowCastingMode.On);
    }

    private void LoadInstructions()
    {
        if (isDestroyable)
        {
            Helper.SetTextMeshProUGUI(string.Format("{0}  {1}  {2}",
                Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.BuildInteraction, Buttons.Interaction),
                Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.DestroyInteraction, Buttons.Roll),
                Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.Exit, Buttons.UIBack)),
                ref InstructionImage, ref instructionText);
        }
        else
        {
            Helper.SetTextMeshProUGUI(string.Format("{0}  {1}",
                Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.BuildInteraction, Buttons.Interaction),
                Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.Exit, Buttons.UIBack)),
                ref InstructionImage, ref instructionText);
        }
    }

    private void LoadRequirementPanel()
    {
        for (int i = 0; i < reqItemList.Count; i++)
        {
            // Rows beyond the requirement count are hidden.
            if (requiredItems.Count > i)
            {
                _item = Cache.GetItem(requiredItems[i].Id);
                reqItemList[i].Load(_item.Title, Inventory.instance.GetTotalAmountOf(_item.Id), requiredItems[i].Amount, _item.Icon);
                reqItemList[i].gameObject.SetActive(true);
            }
            else
            {
                reqItemList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Adds only the shortfall of each required item, then refreshes the rows.
    /// </summary>
    public void _CheatAddAllRequirementItems()
    {
        foreach (ItemData item in requiredItems)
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
