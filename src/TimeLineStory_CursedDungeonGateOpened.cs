/*
 * On enable, records the gate item's updated state in save data and hides both the gate and its
 * lever from pointer interaction.
 */
using UnityEngine;

public class TimeLineStory_CursedDungeonGateOpened : MonoBehaviour
{
    const Common.ItemDataType ItemUpdate = Common.ItemDataType.Update;

    [Header("Referances")]
    [SerializeField] ItemBase itemBase;
    [SerializeField] ItemBase doorLever;

    void OnEnable()
    {
        itemBase.UpdateSaveDataObject(ItemUpdate);
        itemBase.hidenForPointer = true;
        doorLever.hidenForPointer = true;
    }
}
