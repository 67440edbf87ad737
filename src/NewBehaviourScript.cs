/*
 * Puts item models into a character's hand transforms. CarryItem instantiates the item's model
 * under the chosen hand, turns off its physics and colliders, applies per-item hand offsets
 * through FixItemPositionRotation and raises OnSelectedItemChanged. EmptyHand destroys whatever
 * the chosen hands hold and raises the same event.
 */
using Common;
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{
    #region Body Parts

    [Header("Body Parts")]
    public Transform RightHand;

    public Transform LeftHand;
    public Transform Head;
    public Transform Chest;

    #endregion

    [Header("Infos")]

    [SerializeField]
    bool showInfos;

    [SerializeField][DrawIf("showInfos",true)]
    public GameObject RightHandObject;

    [SerializeField] [DrawIf("showInfos", true)]
    public GameObject LeftHandObject;

    GameObject _go;
    ItemBase _itemBase;
    int _childCount;

    /// <summary>
    /// The item's model must carry an ItemBase and a Rigidbody. Assigning the passed Item makes the
    /// held object use it instead of building one from its own itemId. An item with Id None leaves
    /// the hands as EmptyHand left them.
    /// </summary>
    public void CarryItem(Item item, bool isRightHand = true, bool emptyHandBefore = true)
    {
        if (emptyHandBefore)
        {
            EmptyHand();
        }

        if (item.Id != ItemId.None)
        {
            // Spawned at the hand's position with the hand as parent, so its local position starts
            // at zero until the offsets below are applied.
            _go = Instantiate(item.Model, isRightHand ? RightHand.position : LeftHand.position,
                Quaternion.identity, isRightHand ? RightHand : LeftHand);

            if(isRightHand)
            {
                RightHandObject = _go;
            }
            else
            {
                LeftHandObject = _go;
            }

            _itemBase = _go.GetComponent<ItemBase>();
            _itemBase.gameObject.GetComponent<Rigidbody>().isKinematic = true;
            _itemBase.isHanded = true;
            _itemBase.item = item;
            Helper.SetAllCollidersEnable(_itemBase.gameObject, false);
            FixItemPositionRotation(item, _go, isRightHand);
            EventsManager.instance.OnSelectedItemChanged.Invoke();
        }
    }

    /// <summary>
    /// Offsets are stored as strings and parsed by Converter.ToVector3; an empty string keeps the
    /// current local position or rotation.
    /// </summary>
    public void FixItemPositionRotation(Item item, GameObject go, bool isRightHand)
    {
        if(go == null)
        {
            return;
        }
        
        if (isRightHand)
        {
            if (!string.IsNullOrEmpty(item.RightHandPosition))
            {
                go.transform.localPosition = Converter.ToVector3(item.RightHandPosition);
            }

            if (!string.IsNullOrEmpty(item.RightHandRotation))
            {
                go.transform.localEulerAngles = Converter.ToVector3(item.RightHandRotation);
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(item.LeftHandPosition))
            {
                go.transform.localPosition = Converter.ToVector3(item.LeftHandPosition);
            }

            if (!string.IsNullOrEmpty(item.LeftHandRotation))
            {
                go.transform.localEulerAngles = Converter.ToVector3(item.LeftHandRotation);
            }
        }
    }

    /// <summary>
    /// Destroy is deferred, so the children stay in place during the loop and indexing up to the
    /// cached count reaches each one. A hand's object reference is cleared only when that hand had
    /// at least one child.
    /// </summary>
    public void EmptyHand(bool updateSlot = false, bool rightHand = true, bool leftHand = true)
    {
        if(rightHand)
        {
            _childCount = RightHand.childCount;

            for (int i = 0; i < _childCount; i++)
            {
                Destroy(RightHand.GetChild(i).gameObject);
                RightHandObject = null;
            }
        }

        if(leftHand)
        {
            _childCount = LeftHand.childCount;

            for (int i = 0; i < _childCount; i++)
            {
                Destroy(LeftHand.GetChild(i).gameObject);
                LeftHandObject = null;
            }
        }

        EventsManager.instance.OnSelectedItemChanged.Invoke();
    }
}
