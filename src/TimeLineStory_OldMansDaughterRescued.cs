/*
 * On enable, removes the daughter item from save data, marks her rescued and completes Quest18 in
 * the background without the completion notice. It then places the player at the current ship's
 * driving location and saves.
 */
using UnityEngine;
using Common;

public class TimeLineStory_OldMansDaughterRescued : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] ItemBase OldmansDaughterItemBase;

    void OnEnable()
    {
        Helper.Log("StoryScript_OldMansDaughterRescued - Enabled");        
        
        OldmansDaughterItemBase.UpdateSaveDataObject(ItemDataType.Delete);
        QuestManager.instance.Rescue(NpcId.OldMansDaughter);

        QuestDetailManager.instance.CompleteQuestOnBackground(QuestId.Quest18, NpcId.OldMansDaughter, hideQuestComplated: true);
        
        Player.instance.SetPosition(PlayerShipsManager.instance.currentShipController.GetPlayerDrivingLocation().position, Quaternion.identity);
        
        GameManager.instance.SaveAll(false);
        
        Helper.Log("StoryScript_OldMansDaughterRescued - Worked");
    }
}
