/*
 * Shows one upgrade type of the player's current ship as a button with step markers, and applies
 * the next upgrade of that type when clicked. Loadtem reads the current level and the cached
 * upgrade rows for this type, then colours the steps and the icon. Clicked depends on level and
 * allUpgrades, so Loadtem must run first. Clicked takes the row one level above the current one
 * and checks quest and stat gates. If the inventory holds the requirements, it consumes them,
 * applies the upgrade or swaps to the next ship, and reloads the whole panel.
 */
using Common;
using Models;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShipUpgradeItemManager : MonoBehaviour
{
    #region Fields

    [Header("Referances")]
    [SerializeField] private Image ButtonImage;
    [SerializeField] private Image IconImage;
    [SerializeField] private List<Image> StepImages;

    [Header("Settings")]
    [SerializeField] private ShipUpgradeType upgradeType;
    [SerializeField] private Color StepActiveColor;
    [SerializeField] private Color StepPassiveColor;
    [SerializeField] private Color IconNormalColor;
    [SerializeField] private Color IconCompletedColor;

    private int maxLevel;
    private List<ShipUpgradeItem> allUpgrades;
    private ShipUpgradeItem _nextUpgradeData;
    private List<ItemData> _requiredItemsForUpgrade;
    private ItemData _requiredGoldItem;
    private ItemId _nextShipId;

    #endregion

    #region Properties
    public int level { get; private set; }
    public bool IsFullyUpgraded { get; private set; }
    public ShipUpgradeType UpgradeType => upgradeType;

    #endregion

    #region Methods

    public void Loadtem()
    {
        level = PlayerData.instance.Ship.GetUpgradeLevelOf(upgradeType);
        // Keeps only the rows of this button's upgrade type for the ship the player currently
        // owns.
        allUpgrades = Cache.GetShipUpgradeItems(PlayerData.instance.Ship.ShipId).Where(x => x.typeId == upgradeType).ToList();
        // The highest level among those rows sets how many steps are shown. LINQ Max throws if no
        // row matches this type.
        maxLevel = allUpgrades.Max(x => x.level);
        for (int i = 0; i < StepImages.Count; i++)
        {
            // Each step index below maxLevel is shown; the rest are hidden. For example, with
            // maxLevel 3, level 2 and five step images, steps 0 and 1 are active, step 2 is
            // passive, and steps 3 and 4 are hidden.
            if (maxLevel > i)
            {
                StepImages[i].gameObject.SetActive(true);
                StepImages[i].color = (i + 1 <= level) ? StepActiveColor : StepPassiveColor;
            }
            else
            {
                StepImages[i].gameObject.SetActive(false);
            }
        }

        // True only when the level exactly equals the highest level found in the rows.
        IsFullyUpgraded = level == maxLevel;
        IconImage.color = IsFullyUpgraded ? IconCompletedColor : IconNormalColor;
    }

    public void Clicked()
    {
        // Looks for the row one level above the current one. At max level it finds nothing and
        // gets null. SingleOrDefault throws if two rows share that level.
        _nextUpgradeData = allUpgrades.Where(x => x.level == level + 1).SingleOrDefault();
        if (_nextUpgradeData == null || _nextUpgradeData.typeId == ShipUpgradeType.None)
        {
            return;
        }

        // Gates that depend on quest progress and current ship stats are checked before any
        // inventory work.
        if (!CheckCondintions(_nextUpgradeData.typeId))
        {
            SubTitleManager.instance.Show(Keyword.IDontNeedThisNow);
            return;
        }

        // Requirements are looked up by the next row's item id, type and level.
        _requiredItemsForUpgrade = Cache.GetShipUpgradeRequirements(_nextUpgradeData.itemId, _nextUpgradeData.typeId, _nextUpgradeData.level).ToList();
        if (Inventory.instance.CheckRequiredItems(_requiredItemsForUpgrade))
        {
            // Items are consumed before the upgrade or ship swap is applied.
            Inventory.instance.UseItems(_requiredItemsForUpgrade);
            if (_nextUpgradeData.typeId == ShipUpgradeType.NextShip)
            {
                UpgradeToNextShip();
            }
            else
            {
                // Non-ship upgrades pass the row's benefit value to the ship data for this type.
                PlayerData.instance.Ship.UpgradeTypeOf(_nextUpgradeData.typeId, _nextUpgradeData.benefitValue);
            }

            // Quest quard >>
            if (_nextUpgradeData.typeId == ShipUpgradeType.CannonAmount)
            {
                // Cannon and crew capacity upgrades also notify quests and refresh the cannon
                // activations.
                QuestManager.instance.Upgrade(ItemId.ShipCannon);
                PlayerShipsManager.instance.RefreshCannonsActivations();
            }
            else if (_nextUpgradeData.typeId == ShipUpgradeType.CrewMaxCapacity)
            {
                QuestManager.instance.Upgrade(ItemId.CrewCapacity);
                PlayerShipsManager.instance.RefreshCannonsActivations();
            }
            // Quest quard <<

            SoundManager.instance.GameAudioPlayer.Play(SoundType.StructurePlaced);
            // Reloading the panel runs Loadtem on every item, which picks up the new level so the
            // next click targets the following row.
            ShipUpgradePanel.instance.LoadPanel();
            PlayerShipsManager.instance.RefreshStructureActivations();

        }
        else
        {
            SubTitleManager.instance.Show(Keyword.IDontHaveAllRequirements);
        }
    }

    /// <summary>
    /// Takes the next ship available after the current one. If there is none, nothing changes here.
    /// Otherwise upgrade levels are cleared, and the new ship is activated at the current ship's
    /// position and rotation.
    /// </summary>
    private void UpgradeToNextShip()
    {
        _nextShipId = Cache.GetNextShipIdAvailable(PlayerData.instance.Ship.ShipId);
        if (_nextShipId != ItemId.None)
        {
            PlayerData.instance.Ship.ClearAllLevels();
            PlayerShipsManager.instance.SetShipActive(_nextShipId, PlayerShipsManager.instance.currentShipTrans.position, PlayerShipsManager.instance.currentShipTrans.rotation);
            QuestManager.instance.Upgrade(_nextShipId);
        }
    }

    /// <summary>
    /// Runs the rules in order and returns false at the first one that blocks. Cannon amount and
    /// crew capacity need Quest23 to be active or completed. The last rule blocks crew capacity
    /// unless cannons outnumber it: 2 cannons with capacity 2 is blocked, 3 cannons with capacity 2
    /// passes.
    /// </summary>
    private bool CheckCondintions(ShipUpgradeType _upgradeType)
    {
        // cannon
        if (_upgradeType.Equals(ShipUpgradeType.CannonAmount) || _upgradeType.Equals(ShipUpgradeType.CrewMaxCapacity))
        {
            if (!(PlayerData.instance.ActiveQuestIds.Contains(QuestId.Quest23) || PlayerData.instance.CompletedQuestIds.Contains(QuestId.Quest23)))
            {
                return false;
            }
        }

        // cannon damage - range
        if (PlayerData.instance.Ship.Stats.CannonAmount == 0)
        {
            if (_upgradeType.Equals(ShipUpgradeType.CannonDamage) || upgradeType.Equals(ShipUpgradeType.CannonRange))
            {
                return false;
            }
        }

        // Power level - lead
        if (PlayerData.instance.Ship.Stats.CrewMaxCapacity == 0)
        {
            if (_upgradeType.Equals(ShipUpgradeType.CrewMeleePower) || upgradeType.Equals(ShipUpgradeType.CrewWeaponPower))
            {
                return false;
            }
        }

        // lead capcity
        if (_upgradeType.Equals(ShipUpgradeType.CrewMaxCapacity) && PlayerData.instance.Ship.Stats.CannonAmount <= PlayerData.instance.Ship.Stats.CrewMaxCapacity)
        {
            return false;
        }

        return true;
    }

    internal void SetIcon(Sprite _newIconSprite)
    {
        IconImage.sprite = _newIconSprite;
    }

    /// <summary>
    /// Turning off raycastTarget stops the button image from receiving pointer raycasts, so the
    /// cursor cannot pick it.
    /// </summary>
    internal void SetEnable(bool _newState)
    {
        ButtonImage.raycastTarget = _newState;
    }

    #endregion
}
