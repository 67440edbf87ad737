/*
 * Runs a wall puzzle in which the player hangs items on nail points and then pulls a lever to
 * check them. UsePuzzleItem places the selected item on one nail, hides that nail, uses up the
 * item and records the piece in placedObjects at the same index. PullTheTrigger checks each slot
 * against validItemIds by position and calls Failed or Success, and each of these plays its own
 * timeline.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class StoryTemplePuzzleManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] List<Transform> wallNailTransforms;
    /// <summary>
    /// This list serves two purposes: membership decides whether an item may be hung at all, and
    /// order decides the answer, since slot i needs validItemIds[i].
    /// </summary>
    [SerializeField] List<Common.ItemId> validItemIds;

    [Header("Lever Handle")]
    [SerializeField] InteractionInfo infoLever;
    [SerializeField] CustomNavIcon navIconLever;

    [Header("Cinematic")]
    [SerializeField] PlayableDirector director;
    [SerializeField] TimelineAsset timelineSucceed;
    [SerializeField] TimelineAsset timelineFailed;

    [Header("Infos")]
    [SerializeField] List<GameObject> placedObjects;

    [Header("Debug")]
    [SerializeField] bool testSuccessed = false;

    [Header("Debug")]
    [SerializeField] bool testCameraShake = false;

    Item _item;
    GameObject _puzzlePieceObj;
    ItemBase _itemBase;

    private void OnValidate()
    {
        // This inspector toggle acts as a button: it clears itself and runs Success whenever the
        // inspector validates with it ticked.
        if (testSuccessed)
        {
            testSuccessed = false;
            Success();
        }

        if (testCameraShake)
        {
            // This flag is not cleared, so the camera shakes on every validation while it stays
            // ticked.
            CameraController.instance.ShakeCamera(1);
        }
    }

    public void UsePuzzleItem(int index)
    {
        _item = Player.instance.selectedItem;

        if (_item != null)
        {
            if (validItemIds.Contains(_item.Id))
            {
                // The piece is spawned under this object's parent and made kinematic so it stays
                // on the nail.
                _puzzlePieceObj = Instantiate(Player.instance.selectedItem.Model, wallNailTransforms[index].position, wallNailTransforms[index].rotation, transform.parent);
                _puzzlePieceObj.GetComponent<Rigidbody>().isKinematic = true;
                placedObjects[index] = _puzzlePieceObj;

                wallNailTransforms[index].GetComponent<Renderer>().enabled = false;
                wallNailTransforms[index].GetComponent<ItemBase>().hidenForPointer = true;
                wallNailTransforms[index].GetComponentInChildren<CustomNavIcon>().enabled = false;

                SoundManager.instance.GameAudioPlayer.Play(Common.SoundType.StructurePlaced);

                // The selected slot number is shifted down by one to address the inventory slot.
                Inventory.instance.UseSlot(Player.instance.selectedSlotIndex - 1);

                _itemBase = _puzzlePieceObj.GetComponent<ItemBase>();
                _itemBase.hidenForPointer = true;
                _itemBase.UpdateSaveDataObject(Common.ItemDataType.Insert);

                // This is re-checked after each placement, so the lever icon shows only when no
                // slot is null.
                navIconLever.enabled = IsAllItemPlaced();
            }
            else
            {
                SubTitleManager.instance.Show(Common.Keyword.ICantDoThat, true);
            }
        }
    }

    bool IsAllItemPlaced()
    {
        for (int i = 0; i < placedObjects.Count; i++)
        {
            if (placedObjects[i] == null)
            {
                return false;
            }
        }
        return true;
    }

    public void PullTheTrigger()
    {
        for (int i = 0; i < placedObjects.Count; i++)
        {
            if (placedObjects[i] == null)
            {
                Failed();
                return;
            }
            else
            {
                // Example: valid ids A, B, C with pieces B, A, C fail at slot 0. An empty slot
                // fails at once.
                if (placedObjects[i].GetComponent<ItemBase>().itemId != validItemIds[i])
                {
                    Failed();
                    return;
                }
            }
        }
        Success();
    }

    void Failed()
    {
        Debug.Log("Puzzle Failed");
        for (int i = 0; i < placedObjects.Count; i++)
        {
            if (placedObjects[i] != null)
            {
                // Each piece is moved half a unit along its forward axis, handed to physics and
                // made pointer-visible again. Its nail is shown again and the slot is cleared.
                placedObjects[i].transform.position += placedObjects[i].transform.forward * 0.5f;
                placedObjects[i].GetComponent<Rigidbody>().isKinematic = false;
                placedObjects[i].GetComponent<ItemBase>().hidenForPointer = false;

                wallNailTransforms[i].GetComponent<Renderer>().enabled = true;
                wallNailTransforms[i].GetComponent<ItemBase>().hidenForPointer = false;
                // Passing true lets the search also find the icon on an inactive child.
                wallNailTransforms[i].GetComponentInChildren<CustomNavIcon>(true).enabled = true;

                placedObjects[i] = null;
            }
        }
        director.Play(timelineFailed, DirectorWrapMode.Hold);
        navIconLever.enabled = false;
    }

    void Success()
    {
        Debug.Log("Puzzle Success");

        for (int i = 0; i < wallNailTransforms.Count; i++)
        {
            wallNailTransforms[i].gameObject.SetActive(false);
        }

        director.Play(timelineSucceed, DirectorWrapMode.Hold);

        infoLever.isDisabled = true;
        navIconLever.enabled = false;

        for (int i = 0; i < placedObjects.Count; i++)
        {
            // The pieces stay in the scene but are marked as unique moving items and deleted from
            // save data, which reverses the Insert done when they were placed.
            placedObjects[i].GetComponent<ItemBase>().isUniqueMovingItem = true;

            placedObjects[i].GetComponent<ItemBase>().UpdateSaveDataObject(Common.ItemDataType.Delete);
        }
    }
}
