using Common;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trader's stock. Its Interaction, wired to the trader's interaction event, opens the trade
/// panel, or for a ship merchant the ship panels. The stock list is handed over by reference, so
/// what is bought and sold changes it here.
/// </summary>
public class NpcTradeManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private NpcBehaviour npcBehaviour;

    [Header("Settings")]
    [SerializeField] private bool isShipMerchant;
    [SerializeField] private List<NpcTradeItemData> tradeItems = new List<NpcTradeItemData>();

    private bool isTrading;

    private void Update()
    {
        // The trader stops talking once its panel is closed.
        if (isTrading && !(isShipMerchant ? ShipPanelsManager.instance.IsVisible() : TradeManager.instance.IsVisible()))
        {
            isTrading = false;
            npcBehaviour.SetTalking(false);
        }
    }

    public void Interaction()
    {
        // Scared or sleeping traders refuse with a subtitle; dead ones do nothing, as for quest
        // givers.
        if (npcBehaviour.isScared || npcBehaviour.isSleeping)
        {
            SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true);
            return;
        }
        if (npcBehaviour.referances.itemBase.isDead)
        {
            return;
        }

        isTrading = true;
        npcBehaviour.SetTalking(true);
        Player.instance.LookAt(transform.position);

        if (isShipMerchant)
        {
            ShipPanelsManager.instance.ShowPanel(npcBehaviour.NpcItem.NameKeyword, ref tradeItems);
        }
        else
        {
            TradeManager.instance.ShowPanel(Helper.Translate(npcBehaviour.NpcItem.NameKeyword), ref tradeItems);
        }
    }

    /// <summary>
    /// One stock entry: the item, how many the trader has (an entry at 0 is still listed and can
    /// be sold back to), and the factor added on the item's price (0.2 is 20% dearer).
    /// </summary>
    [Serializable]
    public class NpcTradeItemData
    {
        public ItemId itemId;
        public int amount;
        public float itemPriceFactor;
    }
}
