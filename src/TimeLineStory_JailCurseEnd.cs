/*
 * On enable, applies the outcome of the jail curse to the world and to save data. It deletes the
 * skeleton and door-lock items and turns the jail door into a lock item. It also rescues Jack,
 * marks the player cursed and sets the hour to the bone mode's DefaultNormalModeTimeGap maximum.
 * Finally it unlocks the achievement and saves.
 */
using UnityEngine;
using Common;

public class TimelineStory_JailCurseEnd : MonoBehaviour
{
    const ItemDataType ItemUpdate = ItemDataType.Update;
    const ItemDataType ItemDelete = ItemDataType.Delete;

    [Header("Referances")]
    [SerializeField] ItemBase JackSkeletionItemBase;
    [SerializeField] ItemBase JailDoorItemBase;
    [SerializeField] ItemBase JailDoorLockItemBase;

    void OnEnable()
    {
        Helper.Log("StoryScript_JailCurseEnd - Enabled");                
        
        JackSkeletionItemBase.UpdateSaveDataObject(ItemDelete);

        JailDoorItemBase.item = new Item(ItemId.Lock);
        JailDoorItemBase.UpdateSaveDataObject(ItemUpdate);


        JailDoorLockItemBase.UpdateSaveDataObject(ItemDelete);
        // The lock's collider is also disabled, so the deleted lock can no longer be hit in the
        // current scene.
        JailDoorLockItemBase.GetComponent<Collider>().enabled = false;

        QuestManager.instance.Rescue(NpcId.Jack);

        PlayerData.instance.HasBeenCursed = true;
        TimeManager.instance.HourOfDay = Player.instance.boneMode.DefaultNormalModeTimeGap.Max;

        AchievementManager.instance.UnlockAchievement(AchievementId.TheCurse);

        GameManager.instance.SaveAll(false);

        MenuHUD.instance.ShowMenu();
        MenuHUD.instance.HideMenu();

        Helper.Log("StoryScript_JailCurseEnd - Worked");
    }
}
