/*
 * Coordinates the three tabbed menu panels, crafting, quest log and skill tree, and decides what a
 * request to open them does. While any of the three is visible, every frame renews short locks on
 * player movement and slots and pauses the hint and side-info boxes. ShowPanel only acts in
 * allowed player states. If another window is open, it closes the first one it finds and stops
 * there. Otherwise it hides all three tabs and shows the requested one. ShowPreviousPanel and
 * ShowNextPanel step along the order crafting, quest log, skill tree.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelsManager : MonoBehaviour
{
    #region SINGLETON PATTERN
    public static PanelsManager instance;
    #endregion

    [Header("Visibility Objects")]
    [SerializeField] private List<GameObject> SkilltreeObjects;
    [SerializeField] private List<GameObject> TrackingObjects;
    /// <summary>
    /// Shown only in gamepad input mode; see PrepareForPc.
    /// </summary>
    [SerializeField] private List<GameObject> AllTabs;   

    void OnEnable()
    {
        instance = this;
    }

    /// <summary>
    /// The 0.25 second locks are renewed every visible frame, so they lapse about a quarter second
    /// after the panels close.
    /// </summary>
    private void Update()
    {
        if (IsVisible())
        {
            Player.instance.LockMovement(0.25f);
            Player.instance.LockSlot(0.25f);
            HintManager.instance.LockWorking();
            SideInfoBox.instance.LockWorking();
        }
    }

    public bool IsVisible()
    {
        return CraftingManager.instance.IsVisible() || QuestListManager.instance.IsVisible() || SkillTreePanelManager.instance.IsVisible();
    }

    public void ShowPanel(Common.PanelType panelType = Common.PanelType.None)
    {

        // Nothing happens while building or repairing is running, or while the player is jailed,
        // driving, fishing, drinking or eating.
        if (BuildingManager.instance.IsBuildingRunning().Equals(false))
        {
            if (RepairPointManager.instance.IsRepairingRunning().Equals(false) && Player.instance.isInTheJail.Equals(false) && Player.instance.drivingVehicleType.Equals(Common.VehicleType.None) && Player.instance.isFishing.Equals(false) && Player.instance.isDrinking.Equals(false) && Player.instance.isEating.Equals(false))
            {
                // The else-if chain closes only the first visible window it finds and does not
                // open the menu; with the trade window open, one press closes trade and a second
                // press opens the menu. Unlocking is closed through Lose, and the building placer
                // cancels the building in progress.
                if (SubInventoryManager.instance.IsVisible())
                {
                    SubInventoryManager.instance.HidePanel();
                }
                else if (TradeManager.instance.IsVisible())
                {
                    TradeManager.instance.HidePanel();
                }
                else if (StorageBoxManager.instance.IsVisible())
                {
                    StorageBoxManager.instance.HidePanel();
                }
                else if (WorldMapManager.instance.IsVisible())
                {
                    WorldMapManager.instance.HidePanel();
                }
                else if (ViewBag.instance.IsVisible())
                {
                    ViewBag.instance.HidePanel();
                }
                else if (BuildingManager.instance.IsVisible())
                {
                    BuildingManager.instance.HidePanel(true);
                }
                else if (UnlockingManager.instance.IsVisible())
                {
                    UnlockingManager.instance.Lose();
                }
                else if (BuildingPlacer.instance.IsVisible())
                {
                    BuildingPlacer.instance.CancelBuilding();
                }
                else if (QuestDetailManager.instance.IsVisible())
                {
                    QuestDetailManager.instance.HidePanel();
                }
                else if (ShipPanelsManager.instance.IsVisible())
                {
                    ShipPanelsManager.instance.HidePanel();
                }
                else if (RepairPointManager.instance.IsVisible())
                {
                    RepairPointManager.instance.HidePanel();
                }
                else if (CCManager.instance.IsVisible())
                {
                    CCManager.instance.HidePanel();
                }
                else
                {
                    HidePanels();
                    // PanelType.None and any unlisted type both open crafting.
                    switch (panelType)
                    {
                        case Common.PanelType.None:
                        case Common.PanelType.Crafting:
                            CraftingManager.instance.ShowPanel();
                            break;
                        case Common.PanelType.QuestLog:
                            QuestListManager.instance.ShowPanel();
                            break;
                        case Common.PanelType.SkillTree:
                            SkillTreePanelManager.instance.ShowPanel();
                            break;
                        default:
                            CraftingManager.instance.ShowPanel();
                            break;
                    }

                    // Tab and skill-tree visibility are recomputed each time the menu opens, so
                    // later changes in input mode or skill points show up on the next open.
                    PrepareForSkilltree();
                    PrepareForPc();

                }

            }
        }
    }

    private void PrepareForPc()
    {
        foreach (var go in AllTabs)
        {
            go.SetActive(InputListener.instance.inputMode.Equals(Common.InputMode.Gamepad));
        }
    }

    private void PrepareForSkilltree()
    {
        for (int i = 0; i < SkilltreeObjects.Count; i++)
        {
            // Visible once the sum of used and available skill tree points is above zero.
            SkilltreeObjects[i].SetActive(PlayerData.instance.UsedSkillTreePoints + PlayerData.instance.AvaibleSkillTreePoints > 0);
        }
    }

    public void HidePanels()
    {
        CraftingManager.instance.HidePanel();
        QuestListManager.instance.HidePanel();
        SkillTreePanelManager.instance.HidePanel();
    }

    /// <summary>
    /// Quest log goes back to crafting and skill tree goes back to quest log; crafting has no
    /// previous panel and does not wrap.
    /// </summary>
    public void ShowPreviousPanel()
    {
        if (QuestListManager.instance.IsVisible())
        {
            QuestListManager.instance.HidePanel();
            CraftingManager.instance.ShowPanel();
            return;
        }

        if (SkillTreePanelManager.instance.IsVisible())
        {
            SkillTreePanelManager.instance.HidePanel();
            QuestListManager.instance.ShowPanel();
            return;
        }
    }

    /// <summary>
    /// Each step returns at once. Without the return, the quest log just shown would pass the next
    /// check and the call would skip straight to the skill tree.
    /// </summary>
    public void ShowNextPanel()
    {

        if (CraftingManager.instance.IsVisible())
        {
            CraftingManager.instance.HidePanel();
            QuestListManager.instance.ShowPanel();
            return;
        }

        // The skill tree can only be reached this way once HasBeenCursed is set.
        if (QuestListManager.instance.IsVisible() && PlayerData.instance.HasBeenCursed)
        {
            QuestListManager.instance.HidePanel();
            SkillTreePanelManager.instance.ShowPanel();
            return;
        }


    }

}
