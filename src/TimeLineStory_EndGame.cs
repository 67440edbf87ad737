/*
 * CompleteTheGame ends the story: it disables the final interaction, uses the cursed medallion,
 * saves, resets haptics and fades to black before loading Outro.
 */
using UnityEngine;
using UnityEngine.Events;
using Common;

public class TimeLineStory_EndGame : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] ItemBase itemBase;
    [SerializeField] InteractionInfo info;

    public void CompleteTheGame()
    {
        itemBase.hidenForPointer = true;
        info.isDisabled = true;
        QuestManager.instance.Use(ItemId.CursedMedallion);
        GameManager.instance.SaveAll(false);

        InputListener.instance.ResetHaptics();

        // A fresh UnityEvent drops earlier listeners, so only the scene load runs after this fade.
        BlackScreenManager.instance.afterEvent = new UnityEvent();
        BlackScreenManager.instance.afterEvent.AddListener(() =>
        {
            SceneLoader.instance.LoadNormalScene("Outro");
        });
        BlackScreenManager.instance.Show(0, 3);
    }
}
