/*
 * Controls a held spear and its throw. While held, the spear sits at a fixed local offset and
 * points at a spot in front of the camera. Throw waits for the end of the frame, then detaches the
 * spear, uses up ammunition and hands the spear to a new ThrowWeapon component before this
 * component removes itself.
 */
using System.Collections;
using Common;
using UnityEngine;

public class Spear : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private ItemBase itemBase;
    [SerializeField] private Rigidbody rb;
    [SerializeField] private Renderer model;
    [SerializeField] private float throwDelay = 0.15f;

    [Header("Setting")]
    [SerializeField] private Vector3 holdingOffset;

    [Header("Debug")]
    [SerializeField] private bool showGizmos;
    [SerializeField] private bool stopWhenThrow = false;
    [SerializeField] private bool infiniteAmmo = false;

    private Vector3 targetPosition;
    private Vector2 aimingOffset;
    private ThrowWeapon throwWeapon;

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Copies the debug flags and aim offset, resets the holding position and re-aims; aim and
    /// position change only when this is called.
    /// </summary>
    public void ManuelUpdate(bool _showGizmos, bool _stopWhenThrow, bool _infiniteAmmo, Vector2 _aimingOffset)
    {
        showGizmos = _showGizmos;
        stopWhenThrow = _stopWhenThrow;
        infiniteAmmo = _infiniteAmmo;
        aimingOffset = _aimingOffset;
        transform.localPosition = holdingOffset;
        TurnSpearToTarget();
    }
    private void TurnSpearToTarget()
    {
        // The aim point lies aimingOffset.x along the camera's forward and aimingOffset.y along
        // its up; for example, (10, 1) is 10 units ahead and 1 up.
        targetPosition = CameraController.position + CameraController.forward * aimingOffset.x + CameraController.up * aimingOffset.y;
        transform.LookAt(targetPosition);
    }

    public void Throw(float throwingForce, ForceMode forceMode, float mass)
    {
        if (stopWhenThrow)
        {
            // Pauses the editor at the moment of throwing when stopWhenThrow is set.
            Debug.Break();
        }

        itemBase.isHanded = false;
        Debug.Log("Throw StartCoroutine");
        StartCoroutine(ThrowNow(throwingForce, forceMode, throwDelay, mass));
    }
    IEnumerator ThrowNow(float throwingForce, ForceMode forceMode, float delay, float mass)
    {
        yield return new WaitForEndOfFrame();
        // After the frame ends, the colliders are switched on as triggers, and the spear is
        // unparented and re-aimed.
        Helper.SetAllCollidersEnable(gameObject, true);
        Helper.SetAllCollidersTriger(gameObject, true);
        transform.SetParent(null);
        TurnSpearToTarget();
        SoundManager.instance.ItemAudioPlayer.Play(SoundType.Throw);
        // With infinite ammo the active item is carried again instead of the selected slot being
        // used up.
        if (infiniteAmmo)
        {
            Player.instance.CarryActiveItem();
        }
        else
        {
            Inventory.instance.UseSlot(Player.instance.selectedSlotIndex - 1);
        }

        itemBase.item = new Item(itemBase.item, 1);
        throwWeapon = gameObject.AddComponent<ThrowWeapon>();
        rb.mass = mass;
        // Throw force is scaled by the aim manager's force percentage, and ThrowWeapon takes over
        // the flight.
        throwWeapon.Init(itemBase, rb, throwingForce * AimManager.instance.aimForcePercent, forceMode, model);
        // Removing this component stops further aiming and holding updates.
        Destroy(this);
    }
}
