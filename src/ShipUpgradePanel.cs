/*
 * Ship upgrade screen that lists the ship's stats and its upgrade buttons. Visibility is driven by
 * canvas alpha. While the screen is shown, each frame renews short locks on player movement and
 * other HUD parts, and reads the button under the cursor to show an info popup beside it.
 * LoadPanel rewrites the stat texts and reloads every button. The next-ship button is unlocked
 * only when every listed item is fully upgraded and a next ship exists. TryUpgrade forwards to the
 * hovered button's Clicked, which calls LoadPanel again after a successful upgrade.
 */
using Common;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShipUpgradePanel : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Assigned in OnEnable, so the most recently enabled panel is the one other code reaches.
    /// </summary>
    public static ShipUpgradePanel instance;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private Image instructionBgImage;
    [SerializeField] private TextMeshProUGUI instructionText;
    [SerializeField] private ShipUpgradeInfoPanel popupManager;
    [SerializeField] private TextMeshProUGUI nextShipWarning;
    [SerializeField] private TextMeshProUGUI shipPropsText;
    [SerializeField] private TextMeshProUGUI cannonPropsText;
    [SerializeField] private TextMeshProUGUI crewPropsText;

    [SerializeField] private List<ShipUpgradeItemManager> itemList;
    [SerializeField] private ShipUpgradeItemManager btnNextShip;
    [SerializeField] private TextMeshProUGUI txtNextShipWarning;
    [SerializeField] private Sprite nextShipAvaibleIcon;
    [SerializeField] private Sprite nextShipLockedIcon;
    [SerializeField] private CanvasGrupHighlighter nextShipHighlighter;

    private ShipUpgradeItemManager activeItemMng;
    private float itemInfoTimeLeft;
    private ShipUpgradeType lastSelected;
    public bool IsAllUpgraded { get; private set; }

    #endregion

    #region Methods

    private void OnEnable()
    {
        instance = this;
    }
    private void Update()
    {
        if (IsVisible())
        {
            // Locks are renewed every visible frame with short durations, so they lapse on their
            // own soon after the panel hides.
            Player.instance.LockMovement(0.25f);
            Player.instance.LockSlot(0.25f);
            HintManager.instance.LockWorking();
            Inventory.instance.Hide(0.5f);
            SideInfoBox.instance.LockWorking();
            GetCursorInputs();
        }
        // Runs even when hidden so the popup timer keeps counting down and the popup closes.
        UpdateForInfoPopUp();
    }
    private void GetCursorInputs()
    {
        // Cleared every frame so that TryUpgrade only acts on a button under the cursor in the
        // current frame.
        activeItemMng = null;
        if (CursorController.instance.GetButton() != null)
        {
            activeItemMng = CursorController.instance.GetButtonComponent<ShipUpgradeItemManager>();
            if (activeItemMng != null)
            {
                // Requests info for the level above the current one, which is the upgrade a click
                // would buy.
                ShowItemInfo(activeItemMng.UpgradeType, activeItemMng.level + 1);
            }
        }
    }
    private void UpdateForInfoPopUp()
    {
        itemInfoTimeLeft -= Time.unscaledDeltaTime;
        // The popup stays up 0.15 seconds after the last hover. Unscaled time keeps this working
        // when the time scale is zero.
        popupManager.gameObject.SetActive(itemInfoTimeLeft > 0 && IsVisible());
    }
    private void ShowItemInfo(ShipUpgradeType _upgradeType, int _level)
    {
        itemInfoTimeLeft = 0.15f;
        // The popup content is rebuilt only when the hovered type changes, but its position
        // follows the cursor every frame.
        if (lastSelected != _upgradeType)
        {
            lastSelected = _upgradeType;
            popupManager.ShowPanel(_upgradeType, _level);
        }
        CursorController.instance.SetAnchorToCursor(ref popupManager.panelRectTransform, popupManager.panelRectTransform);
    }
    private void SetVisible(bool newState)
    {
        // Only alpha changes. IsVisible compares alpha with exactly 1.
        canvas.alpha = newState ? 1 : 0;
    }
    public void ShowPanel()
    {
        LoadPanel();
        SetVisible(true);
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
    }
    public void HidePanel()
    {
        SetVisible(false);
    }
    public void LoadPanel()
    {
        // With no ship, texts and buttons keep whatever they showed before.
        if (PlayerData.instance.Ship.ShipId == ItemId.None)
        {
            return;
        }

        shipPropsText.SetText($"{Helper.Translate(Keyword.ShipUpgradePropertyTitleDurability)}: <color=#FFFFFF>{PlayerData.instance.Ship.Stats.ShipDurability}</color>" +
                              $"<br>{Helper.Translate(Keyword.ShipUpgradePropertyTitleSpeed)}: <color=#FFFFFF>{PlayerData.instance.Ship.Stats.ShipSpeed}</color>" +
                              $"<br>{Helper.Translate(Keyword.ShipUpgradePropertyTitleStorage)}: <color=#FFFFFF>{PlayerData.instance.Ship.Stats.ShipMaxStorage}</color>");

        cannonPropsText.SetText($"{Helper.Translate(Keyword.ShipUpgradePropertyTitleCannonDamage)}: <color=#FFFFFF>{PlayerData.instance.Ship.Stats.CannonDamage}</color>" +
                                $"<br>{Helper.Translate(Keyword.ShipUpgradePropertyTitleCannonRange)}: <color=#FFFFFF>{PlayerData.instance.Ship.Stats.CannonRange}</color>" +
                                $"<br>{Helper.Translate(Keyword.ShipUpgradePropertyTitleCannonAmount)}: <color=#FFFFFF>{PlayerData.instance.Ship.Stats.CannonAmount}</color>");

        crewPropsText.SetText($"{Helper.Translate(Keyword.ShipUpgradePropertyTitleCrewMelee)}: <color=#FFFFFF>{PlayerData.instance.Ship.Stats.CrewMeleePower}</color>" +
                              $"<br>{Helper.Translate(Keyword.ShipUpgradePropertyTitleCrewWeaponPower)}: <color=#FFFFFF>{PlayerData.instance.Ship.Stats.CrewWeaponPower}</color>" +
                              $"<br>{Helper.Translate(Keyword.ShipUpgradePropertyTitleCrewCapacity)}: <color=#FFFFFF>{PlayerData.instance.Ship.Stats.CrewMaxCapacity}</color>");

        // Starts true, and any item not fully upgraded clears it. An empty item list leaves it
        // true.
        IsAllUpgraded = true;
        foreach (var item in itemList)
        {
            item.Loadtem();
            if (!item.IsFullyUpgraded)
            {
                IsAllUpgraded = false;
            }
        }

        // The BigWarShip hides the next-ship button and its warning.
        if (PlayerData.instance.Ship.ShipId == ItemId.BigWarShip)
        {
            btnNextShip.gameObject.SetActive(false);
            txtNextShipWarning.gameObject.SetActive(false);
        }
        else
        {
            btnNextShip.Loadtem();
        }

        // The next-ship button is unlocked only if a next ship exists and every item in itemList
        // is fully upgraded.
        if (Cache.GetNextShipIdAvailable(PlayerData.instance.Ship.ShipId) != ItemId.None)
        {
            if (IsAllUpgraded)
            {
                btnNextShip.SetIcon(nextShipAvaibleIcon);
                btnNextShip.SetEnable(true);
                nextShipHighlighter.enabled = true;
                txtNextShipWarning.SetText($"<color=#{"FFFFFF"}>{Helper.Translate(Keyword.NextShipUpgradeIsAvailable)}</color>");
            }
            else
            {
                btnNextShip.SetIcon(nextShipLockedIcon);
                btnNextShip.SetEnable(false);
                nextShipHighlighter.enabled = false;
                txtNextShipWarning.SetText($"{Helper.Translate(Keyword.UpgradeAllToUnlock)}");
            }
        }
        else
        {
            txtNextShipWarning.gameObject.SetActive(false);
            // Hides the next-ship button's parent object, not only the button itself.
            btnNextShip.transform.parent.gameObject.SetActive(false);
        }

        Helper.SetTextMeshProUGUI(Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.SelectInteraction, Buttons.UIMainAction), ref instructionBgImage, ref instructionText);
        // Resetting the last selection makes the next hover rebuild the popup with the refreshed
        // levels.
        lastSelected = ShipUpgradeType.None;
    }

    /// <summary>
    /// Needs both full alpha here and the enclosing ship panels to be visible.
    /// </summary>
    public bool IsVisible() => canvas.alpha == 1 && ShipPanelsManager.instance.IsVisible();
    public void TryUpgrade()
    {
        if (activeItemMng == null)
        {
            return;
        }

        // Upgrades are refused below player level 15.
        if (PlayerData.instance.Level >= 15)
        {
            activeItemMng.Clicked();
        }
        else
        {
            SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow);
        }
    }

    public void _CheatAddAllRequirementItems()
    {
        popupManager._CheatAddAllRequirementItems();
        // Cleared so the popup rebuilds its requirement display on the next hover.
        lastSelected = ShipUpgradeType.None;
    }

    #endregion

}
