/*
 * Opens and closes the ship trade screen and holds the NPC name and trade item list for the tabs
 * to read. Visibility is the canvas alpha, with raycast blocking toggled alongside it. Showing
 * swaps the interaction pointer for the cursor and opens the first tab; hiding does the reverse
 * and plays a sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipPanelsManager : MonoBehaviour
{
    public static ShipPanelsManager instance;

    [Header("Referances")]
    [SerializeField] CanvasGroup canvas;
    [SerializeField] TabManager tabManager;

    public Common.Keyword NpcName { get; private set; }
    public List<NpcTradeManager.NpcTradeItemData> TradeItems { get; private set; }

    private void Awake()
    {
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;
    }

    private void OnEnable()
    {
        instance = this;
    }

    public bool IsVisible()
    {
        return canvas.alpha == 1;
    }

    public void ShowPanel(
        Common.Keyword _npcName,
        ref List<NpcTradeManager.NpcTradeItemData> _tradeItems)
    {
        NpcName = _npcName;
        // The list reference itself is kept, so changes made to its entries while trading are seen
        // by the caller.
        TradeItems = _tradeItems;
        //Cursor Panel
        canvas.alpha = 1;
        canvas.blocksRaycasts = true;
        InteractionPointer.instace?.StopPointer();
        CursorController.instance.SetVisible(true);

        tabManager.ActivateIndexOf(0);

        tabManager.UpdateButtonTips();
    }

    public void HidePanel()
    {
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;
        CursorController.instance.SetVisible(false);
        InteractionPointer.instace?.StartPointer();

        SoundManager.instance.UIAudioPlayer.Play(Common.SoundType.ViewBagOpen, true, false, false, 0, 0, 25);
    }
}
