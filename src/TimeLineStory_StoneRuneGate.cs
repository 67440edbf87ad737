/*
 * On enable, saves the gate item's updated state, hides it from the pointer, uses the configured
 * quest item and saves all game data.
 */
using UnityEngine;
using Common;

public class TimeLineStory_StoneRuneGate : MonoBehaviour
{
    const ItemDataType ItemUpdate = ItemDataType.Update;

    [Header("Referances")]
    [SerializeField] ItemBase itemBase;
    [Header("Settings")]
    [SerializeField] ItemId useItemAfterEnabled;

    void OnEnable()
    {
        itemBase.UpdateSaveDataObject(ItemUpdate);
        itemBase.hidenForPointer = true;

        QuestManager.instance.Use(useItemAfterEnabled);

        GameManager.instance.SaveAll(false);
    }
}
