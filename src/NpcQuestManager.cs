/*
 * Drives an NPC's quest marker and interaction prompt. While enabled, a coroutine re-evaluates
 * once a second. It only does work when the player's quest-modified time is newer than the last
 * check, so unchanged quest state costs nothing. Each evaluation does three things: it fetches the
 * next available quest if there is none or the current one is completed, it caches that quest's
 * objectives, and it sets the marker status and interaction type. Interaction opens the quest
 * detail for the active quest and turns the player toward this NPC.
 */
using Common;
using Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class NpcQuestManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField]
    NpcBehaviour npcBehaviour;
    [SerializeField]
    QuestionMarkManager QMM;
    [SerializeField]
    InteractionInfo info;

    [Header("Info")]
    [SerializeField]
    QuestItem activeQuestItem;
    [SerializeField]
    List<QuestObjectiveItem> activeQuestObjectives;
    /// <summary>
    /// Compared against the player's quest-modified time and set to UtcNow on each evaluation that
    /// passes that check.
    /// </summary>
    [SerializeField]
    DateTime lastCheckedTime;

    [Header("Debug")]
    [SerializeField]
    bool debugRefreshAvaibleQuest;

    void OnEnable()
    {
        // Evaluates immediately so the marker is correct without waiting for the first one-second
        // tick.
        Refresh();

        if (gameObject.activeSelf)
        {
            // Stops any earlier loop so re-enabling never leaves two refresh coroutines running.
            StopAllCoroutines();
            StartCoroutine(RefreshForAvaibleQuest());
        }
    }
    void OnDisable()
    {
        if (gameObject.activeSelf)
        {
            StopAllCoroutines();
        }
    }

    IEnumerator RefreshForAvaibleQuest()
    {
        while (true)
        {
            Refresh();
            yield return new WaitForSeconds(1f);
        }
    }

    void Refresh()
    {
        if (debugRefreshAvaibleQuest)
        {
            debugRefreshAvaibleQuest = false;
            PlayerData.instance.UpdateQuestModifiedTime();
        }


        if (gameObject.activeSelf
            && GameManager.instance.isLoaded
            && PlayerData.instance.QuestModifiedTime > lastCheckedTime)
        {
            // Stamped before evaluating, so a later quest change must be newer than this moment to
            // trigger another pass.
            lastCheckedTime = DateTime.UtcNow;

            if (activeQuestItem == null
                || PlayerData.instance.CompletedQuestIds.Contains(activeQuestItem.Id))
            {
                activeQuestItem = QuestManager.instance.GetNextAvaibleQuest(npcBehaviour.NpcId);
                // Cleared so the objectives are reloaded below for the newly selected quest.
                activeQuestObjectives = null;
            }

            if (activeQuestItem != null)
            {
                // Object-type or dead NPCs skip the Talk prompt, and the branches below may
                // overwrite it anyway.
                if (npcBehaviour.NpcItem.Type != NpcType.Object 
                    && !npcBehaviour.referances.itemBase.isDead
                    )
                {
                    info.Set(InteractionInfoType.Talk);
                }

                if (activeQuestObjectives == null)
                {
                    activeQuestObjectives = Cache.GetObjectives(activeQuestItem.Id);
                }

                if (!QuestManager.instance.IsQuestInWorkingOnList(activeQuestItem.Id))
                {
                    QMM.enabled = true;
                    QMM.SetStatusType(QuestionMarkStatusType.Avaible, transform.name);
                    info.Set(InteractionInfoType.TakeQuest);
                }
                else
                {
                    // Once the quest is taken, only the taker NPC shows progress or completion;
                    // every other NPC hides its marker.
                    if (activeQuestItem.TakerNpc.Id == npcBehaviour.NpcId)
                    {
                        if (!QuestManager.instance.IsAllCompleted(activeQuestObjectives))
                        {
                            QMM.enabled = true;
                            QMM.SetStatusType(QuestionMarkStatusType.InCompleted, transform.name);
                            info.Set(InteractionInfoType.Talk);
                        }
                        else
                        {
                            QMM.enabled = true;
                            QMM.SetStatusType(QuestionMarkStatusType.Completed, transform.name);
                            info.Set(InteractionInfoType.CompleteQuest);
                        }
                    }
                    else
                    {
                        QMM.enabled = false;
                        info.Set(InteractionInfoType.Disable);
                    }
                }
            }
            else
            {
                QMM.enabled = false;
                info.Set(InteractionInfoType.Disable);
            }
        }
    }

    public void Interaction()
    {
        if (npcBehaviour.NpcItem.Type != NpcType.Object)
        {
            // Scared or sleeping NPCs refuse with a subtitle instead of opening the quest.
            if (npcBehaviour.isScared || npcBehaviour.isSleeping)
            {
                SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true);
            }
            else
            {
                if (!npcBehaviour.referances.itemBase.isDead)
                {
                    npcBehaviour.SetTalking(true);
                    QuestManager.instance.Talk(npcBehaviour.NpcId);
                    QuestDetailManager.instance.Show(activeQuestItem, npcBehaviour);
                    Player.instance.LookAt(transform.position);
                }
            }
        }
        else
        {
            // Object-type NPCs show the quest with no NPC reference and never enter the talking
            // state.
            QuestDetailManager.instance.Show(activeQuestItem, null);
            Player.instance.LookAt(transform.position);
        }
    }
}
