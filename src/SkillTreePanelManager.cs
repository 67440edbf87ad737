/*
 * Skill tree screen where hovering a node shows its info popup and UsePoint spends points to
 * activate it. Each visible frame records the node under the cursor. UsePoint checks that node
 * against parent skills and available points, then adds it to the player's activated skills and
 * redraws it. ShowPanel hides other panels, syncs every node's isActived from player data, redraws
 * them, and switches from the interaction pointer to the cursor. HidePanel reverses the cursor
 * switch.
 */
using Common;
using Models;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkillTreePanelManager : MonoBehaviour
{
    #region Fields

    public static SkillTreePanelManager instance;

    [Header("Referances")]
    [SerializeField] private List<SkillTreeItemManager> items;
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private TextMeshProUGUI instructionText;
    [SerializeField] private Image instructionBgImage;
    [SerializeField] private SkillTreePopupManager popupManager;

    private SkillTreeItemManager activeItemMng;
    private SkillItem activeItemData;
    private List<SkillItem> _requiredParentSkills;

    private float itemInfoTimeLeft;
    private SkillId lastSelectedSkillId;

    #endregion

    #region Methods

    /// <summary>
    /// Starts hidden and not blocking raycasts, so the panel stays inert until ShowPanel.
    /// </summary>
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
        UpdateForInfoPopUp();
    }
    private void GetCursorInputs()
    {
        // Cleared every frame, so UsePoint only acts on a node under the cursor in the current
        // frame.
        activeItemMng = null;
        if (CursorController.instance.GetButton() != null)
        {
            activeItemMng = CursorController.instance.GetButtonComponent<SkillTreeItemManager>();
            if (activeItemMng != null)
            {
                ShowItemInfo(activeItemMng.skillId);
            }
        }
    }
    private void UpdateForInfoPopUp()
    {
        // Keeps the popup up 0.15 seconds after the last hover, using unscaled time.
        itemInfoTimeLeft -= Time.unscaledDeltaTime;
        popupManager.gameObject.SetActive(itemInfoTimeLeft > 0 && IsVisible());
    }
    private void ShowItemInfo(SkillId _skillId)
    {
        itemInfoTimeLeft = 0.15f;
        if (lastSelectedSkillId != _skillId)
        {
            lastSelectedSkillId = _skillId;
            popupManager.ShowPanel(_skillId);
        }
        CursorController.instance.SetAnchorToCursor(ref popupManager.panelRectTransform, popupManager.panelRectTransform);
    }

    public void UsePoint()
    {
        if (activeItemMng != null && CheckForUsePoint())
        {
            AddActiveSkillToPlayer();
            // Reset so the popup rebuilds and shows the new point total and the cleared cost.
            lastSelectedSkillId = SkillId.None;
        }
    }

    /// <summary>
    /// Spends the cost held in activeItemData, which CheckForUsePoint loads. For example, 5
    /// available and a cost of 2 leaves 3 available and adds 2 to used.
    /// </summary>
    private void AddActiveSkillToPlayer()
    {
        PlayerData.instance.ActivetedSkills.Add(activeItemMng.skillId);
        PlayerData.instance.AvaibleSkillTreePoints -= activeItemData.RequiredPoint;
        PlayerData.instance.UsedSkillTreePoints += activeItemData.RequiredPoint;

        activeItemMng.isActived = true;
        Player.instance.boneMode.PlayEffectAndSound();
        RefreshActivetedSkills();
        activeItemMng.UpdateUI();
    }

    /// <summary>
    /// Checks run in order: node already active, skill already owned, every parent skill owned,
    /// then enough points. Only the last two show a subtitle when they fail.
    /// </summary>
    private bool CheckForUsePoint()
    {
        if (activeItemMng.isActived)
        {
            return false;
        }

        if (PlayerData.instance.ActivetedSkills.Contains(activeItemMng.skillId))
        {
            return false;
        }

        _requiredParentSkills = Cache.GetParentSkills(activeItemMng.skillId);
        for (int i = 0; i < _requiredParentSkills.Count; i++)
        {
            if (IsSkillActive(_requiredParentSkills[i].Id).Equals(false))
            {
                SubTitleManager.instance.Show(Keyword.ICantDoThat);
                return false;
            }
        }

        activeItemData = Cache.GetSkillItem(activeItemMng.skillId);
        if (PlayerData.instance == null || PlayerData.instance.AvaibleSkillTreePoints < activeItemData.RequiredPoint)
        {
            SubTitleManager.instance.Show(Keyword.ICantDoThat);
            return false;
        }

        return true;
    }

    public bool IsSkillActive(SkillId _skillId)
    {
        return PlayerData.instance.ActivetedSkills.Contains(_skillId);
    }

    /// <summary>
    /// Visible only when alpha is exactly 1, which ShowPanel sets.
    /// </summary>
    public bool IsVisible() => canvas.alpha.Equals(1);
    public void HidePanel()
    {
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;
        InteractionPointer.instace?.StartPointer();
        CursorController.instance.SetVisible(false);
    }
    public void ShowPanel()
    {
        // Other panels are hidden first so only the skill tree takes input.
        PanelsManager.instance.HidePanels();
        RefreshActivetedSkills();
        DrawItems();
        InteractionPointer.instace?.StopPointer();
        CursorController.instance.SetVisible(true);
        Helper.SetTextMeshProUGUI(Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.UsePointsInteraction, Buttons.UIMainAction), ref instructionBgImage, ref instructionText);
        lastSelectedSkillId = SkillId.None;
        canvas.alpha = 1;
        canvas.blocksRaycasts = true;
    }
    private void DrawItems()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].UpdateUI();
        }
    }
    /// <summary>
    /// Only ever sets nodes to active and never clears them, so removing a skill has to reset the
    /// node by hand.
    /// </summary>
    private void RefreshActivetedSkills()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (PlayerData.instance.ActivetedSkills.Contains(items[i].skillId))
            {
                items[i].isActived = true;
            }
        }
    }

    /// <summary>
    /// Toggles the hovered node: removes an owned skill without refunding points, or adds it
    /// through the normal add path.
    /// </summary>
    public void _CheatAddRemoveSkills()
    {
        if (IsSkillActive(activeItemMng.skillId))
        {
            PlayerData.instance.ActivetedSkills.Remove(activeItemMng.skillId);
            activeItemMng.isActived = false;
            SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagSwitch);
            RefreshActivetedSkills();
            activeItemMng.UpdateUI();
        }
        else
        {
            AddActiveSkillToPlayer();
        }
    }

    /// <summary>
    /// Returns false only when bone mode is active and LearnCombat has not been learned.
    /// </summary>
    public bool CheckCurseLimitForAttack()
    {
        if (Player.instance.isBoneModeActive && !IsSkillActive(SkillId.LearnCombat))
        {
            return false;
        }
        return true;
    }

    #endregion

}
