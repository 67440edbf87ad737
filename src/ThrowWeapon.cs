using Common;
using Crest;
using UnityEngine;

/// <summary>
/// The flight of a thrown weapon, added by Spear when it leaves the hand (its colliders are
/// triggers by then). Init launches the body along the weapon's forward and the weapon keeps
/// pointing along its path. The first creature it reaches (shark, snake, fish, crab or NPC) takes
/// the item's damage, scaled like the player's other hits, and the weapon sticks in it, hidden
/// from the pointer: it is taken back from the body's loot. The first solid collider stops it
/// where it hit, and it lies there as an item to pick up again, saved like a dropped item. Falling
/// deeper than sinkDepth under the sea loses it: the model is hidden and the object destroyed.
/// </summary>
public class ThrowWeapon : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float sinkDepth = 2f;

    [Header("Info")]
    [SerializeField] private bool isFlying;

    private ItemBase itemBase;
    private Rigidbody rb;
    private Renderer model;

    private ItemBase _target;
    private InteractionInfo _info;

    public void Init(ItemBase itemBase, Rigidbody rb, float force, ForceMode forceMode, Renderer model)
    {
        this.itemBase = itemBase;
        this.rb = rb;
        this.model = model;

        rb.isKinematic = false;
        rb.useGravity = true;
        rb.velocity = Vector3.zero;
        rb.AddForce(transform.forward * force, forceMode);
        isFlying = true;
    }

    private void FixedUpdate()
    {
        if (isFlying.Equals(false))
        {
            return;
        }

        if (rb.velocity.sqrMagnitude > 0.01f)
        {
            transform.rotation = Quaternion.LookRotation(rb.velocity);
        }

        if (OceanRenderer.Instance != null && transform.position.y < OceanRenderer.Instance.SeaLevel - sinkDepth)
        {
            Sink();
        }
    }

    /// <summary>
    /// The thrower, items held in hands and triggers that are not creatures are passed through. On
    /// solid ground its colliders turn solid and its interaction comes back, as for a drop.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (isFlying.Equals(false))
        {
            return;
        }

        if (other.GetComponentInParent<Player>() != null)
        {
            return;
        }

        _target = other.GetComponentInParent<ItemBase>();
        if (_target != null && _target != itemBase && _target.isHanded.Equals(false) && _target.isDead.Equals(false) && IsCreature(_target.itemId))
        {
            Stop(other.transform);
            itemBase.hidenForPointer = true;
            _target.GetDamaged(GameMode.GetHitAmount(itemBase.item.Damage), Player.instance.itemBase);
        }
        else if (other.isTrigger.Equals(false))
        {
            Stop(other.transform);
            Helper.SetAllCollidersTriger(gameObject, false);
            _info = GetComponent<InteractionInfo>();
            if (_info != null)
            {
                _info.isDisabled = false;
            }
            itemBase.UpdateSaveDataObject(ItemDataType.Insert);
        }
    }

    /// <summary>
    /// The ids whose damage ItemBase hands to the creature's own component, less the player.
    /// </summary>
    private bool IsCreature(ItemId id)
    {
        return id == ItemId.Shark || id == ItemId.Snake || id == ItemId.Fish || id == ItemId.Crab || id == ItemId.NPC;
    }

    /// <summary>
    /// Held still under what it hit, so it moves with a raft or a creature.
    /// </summary>
    private void Stop(Transform hitTransform)
    {
        isFlying = false;
        rb.velocity = Vector3.zero;
        rb.isKinematic = true;
        transform.SetParent(hitTransform);
    }

    private void Sink()
    {
        isFlying = false;
        rb.velocity = Vector3.zero;
        rb.isKinematic = true;
        model.enabled = false;
        Destroy(gameObject);
    }
}
