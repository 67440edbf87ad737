/*
 * Execute handles an item interaction that may play a Timeline. It first checks, where configured,
 * that the player is not under attack and is holding the required key item; if a check fails it
 * shows subtitles and stops. On success it plays timelineAsset on the director with the chosen
 * wrap mode and invokes unlockEvent. It then marks each listed InteractionInfo as disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.Events;
using Common;

public class TimelineItemInteraction : MonoBehaviour
{
    #region  Variables 
    [Header("Referances", order = 0)]
        [Tooltip("Herşey Doğru İse Bu Dosya Oynatılır")]
        [SerializeField] PlayableDirector director;
        [Tooltip("Seçili Olan Interactionları İşlem Sonrası Kapatır")]
        [SerializeField] List<InteractionInfo> disableInfoListAfterExecuted;
        [Tooltip("Seçili Olan Timeline Kullanılır")]
        [SerializeField] TimelineAsset timelineAsset;

    [Space(10), Header("Settings", order = 1)]
        [Tooltip("Aktif Olduğunda Oyuncu Saldırı Altındayken Çalıştırılamaz")]
        [SerializeField] bool disableWhenUnderAttacked;
        [Tooltip("Bu Item Seçili Olduğunda Oyuncunun Elinde Bu Item Yoksa Uyarı Verir")]
        [SerializeField] ItemId RequiredKeyItemId;
        [Tooltip("TimelineAsset Değilse Bu Bitiş Anında Nasıl Kalması Gerektiği Belirtilir")]
        [SerializeField] DirectorWrapMode unlockTimelineWrapMode;
        [Tooltip("Boş Değilse Bu Event Çağırılır")]
        [SerializeField] UnityEvent unlockEvent;
    #endregion

    #region Interaction
    public void Execute()
    {
        if (CheckValidations())
        {
            if (timelineAsset != null)
            {
                // The steps are independent: with no timelineAsset, only the event and the
                // disabling run.
                director.Play(timelineAsset, unlockTimelineWrapMode);
            }

            if (unlockEvent != null)
            {
                unlockEvent.Invoke();
            }

            if (disableInfoListAfterExecuted.Count > 0)
            {
                foreach (var info in disableInfoListAfterExecuted)
                {
                    info.isDisabled = true;
                }
            }
        }
    }
    #endregion

    #region Checks
    /// <summary>
    /// Checks run in order and the first failure wins, so being under attack is reported before a
    /// missing key; ItemId.None means no key is required.
    /// </summary>
    bool CheckValidations()
    {
        if (disableWhenUnderAttacked && Player.instance.attackers.isUnderattack)
        {
            SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true);
            return false;
        }
        else if (RequiredKeyItemId != ItemId.None && Player.instance.selectedItem.Id != RequiredKeyItemId)
        {
            SubTitleManager.instance.Show(Keyword.INeedKey, true);
            // A second subtitle names the required item by its translated title.
            SubTitleManager.instance.Show(Helper.INeedThat(Helper.Translate(new Item(RequiredKeyItemId).TitleKeywordId)));
            return false;
        }
        else
        {
            return true;
        }
    }
    #endregion
}
