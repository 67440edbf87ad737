/*
 * Simulates one fired cannonball and what it does when it lands. Throw resets the physics, the
 * model and the collider, stores the damage and whose cannon fired it, then starts the fire
 * effects and a coroutine that polls the ocean height. A trigger contact damages a ship, a land
 * NPC or the on-foot player and explodes. A contact on the Building or Ground layer explodes and
 * then runs the same target check over nearby colliders with explosions turned off. PlayExplosions
 * freezes and hides the ball and stops the ocean poll, so whichever comes first, a hit or the
 * water check, ends the flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonBallItem : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] Renderer modelRenderer;
    [SerializeField] Rigidbody rb;
    [SerializeField] Collider col;

    [SerializeField] RandomAudioPlayer audioPlayer;
    [SerializeField] List<ParticleSystem> waterHitEffects;
    [SerializeField] List<ParticleSystem> shipHitEffects;
    [SerializeField] List<ParticleSystem> groundHitEffects;
    [SerializeField] List<ParticleSystem> fireBallEffects;

    [Header("Info")]
    [SerializeField] float hitDamage = 0;
    [SerializeField] bool isPlayerShipCannonBall;

    Vector3 _tempPos;
    PlayerShipController _playerShip;
    NpcShipController _npcShip;
    NpcCombatAI _npcCombatAI;
    /// <summary>
    /// Handle from Throw, kept so PlayExplosions can stop the ocean poll.
    /// </summary>
    Coroutine oceanCheckCoroutine = null;

    /// <summary>
    /// One sampler reused on every poll to read the Crest wave height under the ball.
    /// </summary>
    Crest.SampleHeightHelper waterSampler = new Crest.SampleHeightHelper();
    Collider[] _colliders;
    /// <summary>
    /// Holds the root unit components rather than colliders, so several colliders that belong to
    /// one ship map to a single entry.
    /// </summary>
    readonly HashSet<object> _splashTargets = new HashSet<object>();

    /// <summary>
    /// Picks the effect list and sound in PlayExplosions; Others is used for the Building and
    /// Ground layer hits.
    /// </summary>
    public enum ExplosionType
    {
        Others,
        Ship,
        Water,
    }

    private void OnTriggerEnter(Collider collider)
    {
        // The struck collider is checked first, with explosions on, so a direct unit hit explodes
        // as Ship before the layer test below runs.
        CheckEnvorimentalEffect(collider, true);

        if (collider.transform.gameObject.layer.Equals(LayerMask.NameToLayer("Building")) // Don't hit npc, its layer couldn't change from NpcModel so I can't detect it
            || collider.transform.gameObject.layer.Equals(LayerMask.NameToLayer("Ground")) // Don't hit animals
                                                                                           // No need for Terrain layer
                                                                                           // Dont hit water, since it has seperate explosion function
        )
        {
            PlayExplosions(ExplosionType.Others);
            // Every collider within 5 units of the closest bounds point is checked, and each unit
            // is damaged at most once however many of its colliders are in range.
            _colliders = Physics.OverlapSphere(collider.ClosestPointOnBounds(transform.position), 5);
            // Cleared on every impact, so duplicates are only filtered within one splash.
            _splashTargets.Clear();
            for (int i = 0; i < _colliders.Length; i++)
            {
                // Passing false damages splash targets without playing extra explosions.
                CheckEnvorimentalEffect(_colliders[i], false);
            }
        }
    }

    /// <summary>
    /// Tries the unit kinds in a fixed order: player ship, NPC ship, non-naval NpcCombatAI, then
    /// the on-foot Player by tag. The first match returns. The dedupe set is only consulted when
    /// playExplosion is false.
    /// </summary>
    void CheckEnvorimentalEffect(Collider collider, bool playExplosion)
    {
        _playerShip = Common.Helper.FindRootComponent<PlayerShipController>(collider.gameObject);
        if (_playerShip != null)
        {
            // For example, a ship with hull and mast colliders both in the sphere: the first is
            // added and damaged, and the second fails Add and returns.
            if (!playExplosion && !_splashTargets.Add(_playerShip)) return;
            _playerShip.GetDamaged(GameMode.GetDamageAmount(hitDamage));
            if (playExplosion)
                PlayExplosions(ExplosionType.Ship);
            return;
        }

        _npcShip = Common.Helper.FindRootComponent<NpcShipController>(collider.gameObject);
        if (_npcShip != null)
        {
            if (!playExplosion && !_splashTargets.Add(_npcShip)) return;
            // A ship whose sails are broken is damaged only by player shots; an enemy ball neither
            // damages it nor explodes, yet still returns here.
            if ((_npcShip.isSailsBroken.Equals(false) || isPlayerShipCannonBall)) // If ship is not destroyed yet or It's players cannon
            {
                // Player shots are scaled through GameMode.GetHitAmount; NPC shots apply the raw
                // hitDamage.
                _npcShip.Damaged(isPlayerShipCannonBall ? GameMode.GetHitAmount(hitDamage) : hitDamage);
                if (playExplosion)
                    PlayExplosions(ExplosionType.Ship);
            }
            return;
        }

        _npcCombatAI = Common.Helper.FindRootComponent<NpcCombatAI>(collider.gameObject);
        // Naval NpcCombatAI units skip this branch and fall through to the player check.
        if (_npcCombatAI != null && !_npcCombatAI.isNavalUnit)
        {
            if (!playExplosion && !_splashTargets.Add(_npcCombatAI)) return;
            // Deals damage equal to the unit's current Health, independent of hitDamage.
            _npcCombatAI.GetDamaged(_npcCombatAI.behaviour.Health); // hit animal or non-shipped npc
            if (playExplosion)
                PlayExplosions(ExplosionType.Ship);
            return;
        }

        // The player is damaged directly only while isInOurShip is false.
        if (collider.CompareTag("Player") && !Player.instance.isInOurShip)
        {
            if (!playExplosion && !_splashTargets.Add(Player.instance)) return;
            Player.instance.GetDamaged(hitDamage, true, true, true, 1f);
            if (playExplosion)
                PlayExplosions(ExplosionType.Ship);
            return;
        }
    }

    /// <summary>
    /// Disabling the collider stops further trigger calls, and making the body kinematic stops the
    /// fall, so the ball stays where it hit while the effects play.
    /// </summary>
    void PlayExplosions(ExplosionType explosionType)
    {
        modelRenderer.enabled = false;
        col.enabled = false;
        rb.isKinematic = true;

        switch (explosionType)
        {
            case ExplosionType.Ship:
                foreach (var item in shipHitEffects)
                {
                    item.Play();
                }
                audioPlayer.Play(Common.SoundType.ShipExplosion, true, false, false, 0, 1, 100);
                break;
            case ExplosionType.Water:
                foreach (var item in waterHitEffects)
                {
                    item.Play();
                }
                audioPlayer.Play(Common.SoundType.WaterExplosion, true, false, false, 0, 1, 100);
                break;
            case ExplosionType.Others:
                foreach (var item in groundHitEffects)
                {
                    item.Play();
                }
                audioPlayer.Play(Common.SoundType.GroundExplosion, true, false, false, 0, 1, 100);
                break;
            default:
                break;
        }

        // Stops the poll so the ball cannot also explode as Water later.
        StopCoroutine(oceanCheckCoroutine);
    }

    /// <summary>
    /// Undoes every change PlayExplosions made, so the same object can be thrown again.
    /// </summary>
    internal void Throw(Vector3 startingVelocity, Vector3 startingPosition, float damage, bool isPlayerShipCannon)
    {
        rb.isKinematic = false;
        rb.useGravity = true;
        rb.velocity = startingVelocity;
        modelRenderer.enabled = true;
        col.enabled = true;
        hitDamage = damage;
        isPlayerShipCannonBall = isPlayerShipCannon;


        foreach (var item in fireBallEffects)
        {
            item.Play();
        }

        // The first water check waits 0.5 s.
        oceanCheckCoroutine = StartCoroutine(OceanCheckAsync(0.5f));
    }


    /// <summary>
    /// Samples once per physics step until the ball reaches the surface, then explodes as Water and
    /// exits.
    /// </summary>
    IEnumerator OceanCheckAsync(float delay)
    {
        yield return new WaitForSeconds(delay);
        while (true)
        {
            _tempPos = transform.position;
            waterSampler.Init(_tempPos, 0f, true);
            // Only y is replaced, so the comparison is vertical. For example, a ball at (3, 10.6,
            // 7) with a sample of 0.3 and a sea level of 10 is compared against (3, 10.3, 7), a
            // gap of 0.3.
            _tempPos.y = waterSampler.GetSampleHeight() + Crest.OceanRenderer.Instance.SeaLevel;

            if (Common.Helper.CheckDistance(transform.position, _tempPos, 0.5f))
            {
                PlayExplosions(ExplosionType.Water);
                break;
            }
            yield return new WaitForFixedUpdate();
        }
    }
}
