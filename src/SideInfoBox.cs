/*
 * Hover box that describes the item or NPC the player is looking at. Callers keep calling Set
 * while an object stays targeted, and each call refills a countdown. Update fades the box out as
 * that countdown drops below one second. Text is rebuilt each frame it is shown but written to the
 * label only when it changes. LockWorking hides the box for a quarter second, and other screens
 * renew that lock every frame while they are open.
 */
using Common;
using Models;
using System;
using TMPro;
using UnityEngine;

public class SideInfoBox : MonoBehaviour
{
    #region Fields

    public static SideInfoBox instance;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private TextMeshProUGUI infoText;

    private ItemId prevItemId;
    private Item item;
    private NpcItem npcItem;
    private ItemBase itemObj;
    private NpcBehaviour npcController;

    private float timeLeft;
    private float lockWorkingTimeLeft;
    private string currentText;
    private string previousText;
    private bool isCurrentItemQuestItem;

    private float _newInstanceId;
    private float _currentIstanceId;
    private bool _isNewItem;

    #endregion

    #region Methods

    private void OnEnable()
    {
        instance = this;
    }
    private void Update()
    {
        UpdateCanvasAlpha();
        UpdateText();
    }
    /// <summary>
    /// Sets the item directly, clears NPC data, and resets the stored instance id so the next
    /// GameObject call is treated as a new target.
    /// </summary>
    public void Set(Item _item, float _timeLeft = 1.1f)
    {
        npcItem = null;
        item = _item;
        timeLeft = _timeLeft;
        _currentIstanceId = 0f;
    }
    public void Set(GameObject _gameObject, float _timeLeft = 1.1f)
    {
        if (_gameObject != null)
        {
            // Component lookups run only when the instance id differs from the stored one.
            // Repeated calls for the same object reuse itemObj and the NPC data.
            _newInstanceId = _gameObject.GetInstanceID();
            _isNewItem = _newInstanceId != _currentIstanceId;
            if (_isNewItem)
            {
                _currentIstanceId = _newInstanceId;
            }

            if (_isNewItem)
            {
                itemObj = Helper.GetComponent<ItemBase>(_gameObject.transform);
            }
            if (itemObj != null)
            {
                // A referencing item base is swapped for the one it points to, and the swap is
                // kept in itemObj for later calls on the same object.
                if (itemObj.isReferenceItemBase)
                {
                    itemObj = itemObj.referencingItemBase;
                }

                if (!itemObj.itemId.Equals(ItemId.None))
                {
                    item = itemObj.item;
                    if (item.ItemType.Equals(ItemType.NPC))
                    {
                        if (_isNewItem)
                        {
                            // The NPC behaviour is searched from the object's root, and its
                            // NpcItem drives the crew or NPC text.
                            npcController = Helper.FindRootComponent<NpcBehaviour>(_gameObject);
                            npcItem = npcController.NpcItem;
                        }
                    }
                    else
                    {
                        npcItem = null;
                    }
                    // The countdown is refilled only when a real item id was found.
                    timeLeft = _timeLeft;
                }
            }
        }
        else
        {
            // A null target clears the stored id, so the same object looked at again counts as
            // new.
            _currentIstanceId = 0f;
        }
    }
    public bool CheckNpc(NpcId _npcId)
    {
        return npcItem != null && npcItem.Id == _npcId;
    }

    public void LockWorking()
    {
        lockWorkingTimeLeft = 0.25f;
    }
    private void UpdateCanvasAlpha()
    {
        // While locked, alpha is forced to zero and the display countdown is paused, not consumed.
        if (lockWorkingTimeLeft > 0)
        {
            lockWorkingTimeLeft -= Time.deltaTime;
            canvas.alpha = 0;
            return;
        }

        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft < 0)
            {
                timeLeft = 0f;
            }

            // With the default 1.1 seconds, alpha stays 1 for the first 0.1 seconds, then falls
            // linearly to 0 over one second.
            if (timeLeft < 1)
            {
                canvas.alpha = timeLeft;
            }
            else
            {
                canvas.alpha = 1;
            }
        }
    }
    private void UpdateText()
    {
        // Text is not rebuilt while the box is fully transparent.
        if (item != null && canvas.alpha > 0)
        {
            if (item.ItemType.Equals(ItemType.NPC))
            {
                if (npcItem.Type.Equals(NpcType.Crew))
                {
                    // Crew NPCs get their translated name and a text that includes the crew state
                    // from their behaviour.
                    item.Title = Helper.Translate(npcItem.NameKeyword);
                    currentText = Helper.GetItemRichInfoText(item, 0, true, npcController.referances.crewState);
                }
                else
                {
                    item.Title = Helper.Translate(npcItem.NameKeyword);
                    item.SpecialInfo = Helper.Translate(npcItem.TypeKeyword);
                    currentText = Helper.GetItemRichInfoText(item, 0, false);
                }
            }
            else
            {
                if (IsQuestItem(item.Id))
                {
                    item.SpecialInfo = Helper.Translate(Keyword.QuestItem);
                }
                currentText = Helper.GetItemRichInfoText(item, 0, false);
            }

            // The label is written only when the built string differs from the last one written.
            if (previousText != currentText)
            {
                previousText = currentText;
                infoText.SetText(currentText);
            }
        }
    }

    /// <summary>
    /// The quest lookup result is cached and redone only when the item id changes.
    /// </summary>
    private bool IsQuestItem(ItemId _itemId)
    {
        if (prevItemId != _itemId)
        {
            prevItemId = _itemId;
            isCurrentItemQuestItem = QuestManager.instance.IsQuestItem(item.Id);

        }
        return isCurrentItemQuestItem;
    }

    #endregion
}
