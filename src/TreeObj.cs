/*
 * Lets the player chop a tree with a stone axe, first selecting one from the main slots if it is
 * not in hand. Each chop blocks interaction for 1.2 seconds. After 0.7 seconds it damages the tree
 * by 1 and tries to give one random item from a drop list that is built once per tree and shrinks
 * as items are given.
 */
using UnityEngine;
using System.Collections;
using Common;
using System.Collections.Generic;

public class TreeObj : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] InteractionInfo info;
    [SerializeField] ItemBase itemBase;

    List<Item> DropItemList;
    bool wait;
    int index;
    int requiredItemSlotIndex;

    public void Interaction()
    {
        if(!wait && Player.instance.actionType.Equals(ActionType.None))
        {
            if (Player.instance.selectedItem.Id.Equals(ItemId.BasicStoneAxe))
            {
                StartChoping();
            }
            else
            {
                // Slot indices are one-based, so an axe at inventory index 0 becomes slot 1.
                requiredItemSlotIndex = Inventory.instance.GetItemIndexById(ItemId.BasicStoneAxe);
                if (requiredItemSlotIndex > -1 && requiredItemSlotIndex < PlayerData.instance.MainSlotCapacity)
                {
                    Player.instance.selectedSlotIndex = requiredItemSlotIndex + 1;
                    StartChoping();
                }
                else
                {
                    SubTitleManager.instance.Show(Keyword.INeedAxe, true);
                }
            }
        }
    }
    void StartChoping()
    {
        wait = true;
        Player.instance.LookAt(transform.position);
        Player.instance.SetActionType(ActionType.ChopTree);
        StartCoroutine(ChopTree());
        StartCoroutine(UnlockWait());
    }
    IEnumerator ChopTree()
    {
        yield return new WaitForSeconds(0.7f);

        CameraController.instance.ShakeCamera(0.75f, 0.11f);

        if(DropItemList == null) 
            DropItemList = Helper.GetDroppedItemList(itemBase.itemId);

        // Random.Range with ints excludes the upper bound, so a list of 3 gives an index from 0 to
        // 2.
        index = Random.Range(0, DropItemList.Count);
        itemBase.GetDamaged(1);

        // An item leaves the pool only when the inventory accepted it, and an entry is removed
        // once its amount reaches 0.
        if (DropItemList.Count > 0 && Inventory.instance.AddItem(DropItemList[index].Id, 1) > 0)
        {
            DropItemList[index].Amount--;
            if (DropItemList[index].Amount == 0)
                DropItemList.RemoveAt(index);
        }

        itemBase.UpdateSaveDataObject(ItemDataType.Update);
        Player.instance.UseSelectedItem();
    }
    IEnumerator UnlockWait()
    {
        yield return new WaitForSeconds(1.2f);
        wait = false;
    }
}
