/*
 * Fires hitscan shots along each bullet trail. It animates every trail to its end point and deals
 * a share of the weapon's damage at each hit. Awake records each trail's local pose and reads the
 * damage from DataLayer. Shoot returns the trails to those poses, raycasts along each one and
 * starts a FireBullet coroutine per trail. Each coroutine detaches its trail, moves it at
 * bulletSpeed, damages any ItemBase at the hit whose itemId differs from the attacker's, and hides
 * the trail after bulletDuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RangedWeapon : MonoBehaviour
{
    [HeaderAttribute("Referances")]
    [SerializeField] private ParticleSystem fireEffect;
    [SerializeField] private RandomAudioPlayer audioPlayer;
    /// <summary>
    /// One trail per pellet; their count divides the damage.
    /// </summary>
    [SerializeField] private List<TrailRenderer> bullets;
    public Transform leftHandPoint;
    public Transform aimTransform;
    public ItemBase itemBase;

    [HeaderAttribute("Settings")]
    [SerializeField] private LayerMask hitMask;
    [SerializeField] private float bulletSpeed = 100;
    [SerializeField] private float bulletDuration = 0.2f;
    [SerializeField] private float range = 100;

    [HeaderAttribute("Info")]
    [SerializeField] private float damage;

    [HeaderAttribute("Debug")]
    [SerializeField] private bool testInit;
    [SerializeField] private bool testShoot;

    private RaycastHit hit;
    private ItemBase _itemBase;

    /// <summary>
    /// Indexed like bullets. Because FireBullet detaches each trail, ResetBullets uses these local
    /// poses to place the trails in world space without reparenting them.
    /// </summary>
    private List<Vector3> bulletStartLocPos;
    private List<Quaternion> bulletStartLocRot;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        bulletStartLocPos = new List<Vector3>();
        bulletStartLocRot = new List<Quaternion>();

        for (int i = 0; i < bullets.Count; i++)
        {
            bulletStartLocPos.Add(bullets[i].transform.localPosition);
            bulletStartLocRot.Add(bullets[i].transform.localRotation);
        }

        damage = DataLayer.GetItem(itemBase.itemId).Damage;
    }

    private IEnumerator FireBullet(TrailRenderer renderer, Vector3 StartPoint, Vector3 EndPoint, RaycastHit raycastHit, ItemBase attackerItemBase)
    {
        renderer.transform.SetParent(null);
        renderer.gameObject.SetActive(true);

        renderer.Clear();
        yield return null;

        // Speed 100 over 50 units at 60 fps advances about 1.67 units per frame; a zero distance
        // skips the loop.
        float distance = Vector3.Distance(StartPoint, EndPoint);
        float remainingDistance = distance;
        while (remainingDistance > 0)
        {
            renderer.transform.position = Vector3.Lerp(StartPoint, EndPoint, Mathf.Clamp01(1 - remainingDistance / distance));
            remainingDistance -= bulletSpeed * Time.deltaTime;
            yield return null;
        }

        renderer.transform.position = EndPoint;

        // A missed shot passes a default RaycastHit with no collider, so it deals no damage.
        if (raycastHit.collider != null)
        {
            _itemBase = raycastHit.transform.GetComponent<ItemBase>();

            // Each pellet deals the weapon damage divided by the pellet count (50 over 5 pellets
            // is 10), and hits on an item with the attacker's own itemId are skipped.
            if (_itemBase != null && attackerItemBase.itemId != _itemBase.itemId)
                _itemBase.GetDamaged(damage / GetBulletsCount(), attackerItemBase);
        }

        // The trail stays visible for bulletDuration plus one frame, then hides until the next
        // shot.
        yield return new WaitForSeconds(bulletDuration);
        yield return null;

        renderer.gameObject.SetActive(false);
    }

    public void Shoot(ItemBase attackerItemBase)
    {
        fireEffect.Play();
        audioPlayer.Play(Common.SoundType.GunFire, true, false, false, 0f, 1f, 40f);

        ResetBullets();

        for (int i = 0; i < bullets.Count; i++)
        {
            // Spread comes from each trail's saved rotation; the shared hit struct is copied into
            // each coroutine call.
            if (Physics.Raycast(bullets[i].transform.position, bullets[i].transform.forward, out hit, range, hitMask))
                StartCoroutine(FireBullet(bullets[i], bullets[i].transform.position, hit.point, hit, attackerItemBase));

            else StartCoroutine(FireBullet(bullets[i], bullets[i].transform.position, bullets[i].transform.position + bullets[i].transform.forward * range, default(RaycastHit), attackerItemBase));
        }
    }

    public void ResetBullets()
    {
        for (int i = 0; i < bullets.Count; i++)
        {
            // Restores each trail's pose from the weapon's current transform, so a weapon that has
            // moved or turned fires from its new place.
            bullets[i].transform.position = transform.TransformPoint(bulletStartLocPos[i]);
            bullets[i].transform.rotation = transform.rotation * bulletStartLocRot[i];
        }
    }

    public void TurnToPlayer()
    {
        // Turns the whole weapon toward the player's chest; the trails follow on the next
        // ResetBullets.
        transform.LookAt(Player.instance.Chest.position, Vector3.up);
    }

    public int GetBulletsCount()
    {
        return bullets.Count;
    }

    public float GetRange()
    {
        return range;
    }
}
