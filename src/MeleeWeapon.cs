/*
 * Resolves what a melee weapon's trigger touches. It decides who holds the weapon, ignores
 * contacts that should not count, and then applies either a parry or damage with sound, particles
 * and camera shake. Init walks to the root object to find a Player or an NpcCombatAI and caches
 * the holder kind; OnEnable and every OnTriggerEnter call it. SetSharpCollidersActive switches the
 * sharp colliders and trail together and records whether the current swing is defensive. A landed
 * hit turns the colliders off so one swing damages only once.
 */
using UnityEngine;

[RequireComponent(typeof(ItemBase))]
[RequireComponent(typeof(RandomAudioPlayer))]
public class MeleeWeapon : MonoBehaviour
{
    [HeaderAttribute("Referances")]
    [SerializeField] private ItemBase itemBase;
    [SerializeField] private GameObject sharpColliders;
    [SerializeField] private GameObject trailObj;
    [SerializeField] private RandomAudioPlayer audioPlayer;
    [SerializeField] private ParticleSystem hitParticle;
    [SerializeField] private ParticleSystem parrySparkParticle;

    /// <summary>
    /// Holder NPC found by Init; it is passed as the attacker when an NPC-held weapon damages
    /// another NPC, and stays null for a player-held weapon.
    /// </summary>
    private NpcCombatAI holdingNpcCombatAI;

    /// <summary>
    /// Instance ID of the last collider processed; a repeated enter from the same collider is
    /// skipped until a landed hit resets this to 0.
    /// </summary>
    private int LastCheckedInstanceID;
    /// <summary>
    /// Overwritten by every SetSharpCollidersActive call; while true, any contact not tagged Weapon
    /// does nothing.
    /// </summary>
    private bool isDefending;

    [HeaderAttribute("Info")]
    [SerializeField] private bool isLoaded;
    [SerializeField] private bool isHoldingPlayer;
    [SerializeField] private bool isHoldingCrew;
    [SerializeField] private bool isHoldingSoliderOrPirate;

    [HeaderAttribute("Debug")]
    [SerializeField] private bool debugPrintHitInfo;

    //caches
    private bool _isHited;
    private int _damage;
    private Vector3 _hitPosition;
    private NpcCombatAI _hitNpc;

    private void OnEnable()
    {
        // Each enable starts with the sharp colliders and trail off and defending cleared.
        if (trailObj != null)
            TrialSetActive(false);//Initital of trailer...

        Init();
    }

    private void Init()
    {
        if (isLoaded)
            return;

        if (isLoaded == false)
        {
            // A Player component at the root means a player-held weapon; otherwise the root is
            // searched for an NpcCombatAI.
            isHoldingPlayer = Common.Helper.FindRootComponent<Player>(gameObject) != null;

            if (isHoldingPlayer.Equals(false)) //Behaviour...
            {
                holdingNpcCombatAI = Common.Helper.FindRootComponent<NpcCombatAI>(gameObject);

                if(holdingNpcCombatAI != null) 
                {
                    // Pirate and Soldier share one flag and Crew has its own; any other type sets
                    // neither, so that NPC's weapon damages no NPC.
                    switch (holdingNpcCombatAI.behaviour.NpcItem.Type)
                    {
                        case Common.NpcType.Pirate:
                        case Common.NpcType.Soldier:
                            isHoldingSoliderOrPirate = true;
                            break;

                        case Common.NpcType.Crew:
                            isHoldingCrew = true;
                            break;
                    }


                    // Set only when an NPC holder was found, so a weapon with no holder yet
                    // resolves again on the next enable or trigger.
                    isLoaded = true;
                    return;
                }
            }

            else //Player...
                isLoaded = true;
        }
    }

    /// <summary>
    /// Same as SetSharpCollidersActive with defending cleared.
    /// </summary>
    public void TrialSetActive(bool newValue)
    {
        SetSharpCollidersActive(newValue, false);
    }

    public void SetSharpCollidersActive(bool _newState, bool _isDefending)
    {
        // Recorded even when switching off, so the last call decides whether later contacts are
        // treated as defensive.
        isDefending = _isDefending;

        sharpColliders.SetActive(_newState);
        trailObj.SetActive(_newState);
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Trigger messages also reach disabled MonoBehaviours, so this check keeps a disabled
        // weapon from acting.
        if (enabled.Equals(false))
            return;

        if (debugPrintHitInfo)
            Debug.Log("MeleeWeapon Hit : " + collider.name);

        // Called here as well because the holder may be attached after the weapon was enabled.
        Init();

        if (collider.CompareTag("Weapon"))
        {
            // Weapon-on-weapon contact ends the swing but keeps the defending state; no damage is
            // dealt either way.
            SetSharpCollidersActive(false, isDefending);
            DoParryAction(collider);
        }

        else if (isDefending.Equals(false))
        {
            _isHited = false;
            _damage = 0;
            _hitPosition = Vector3.zero;

            // The same collider re-entering after a miss or a block is skipped, because the ID is
            // cleared only on a landed hit.
            if (LastCheckedInstanceID != collider.GetInstanceID())
            {
                LastCheckedInstanceID = collider.GetInstanceID();

                // Nearest point on the target's bounds to the weapon, used to place the hit
                // particle.
                _hitPosition = collider.ClosestPointOnBounds(transform.position);
                // Computed before the target is known; player hits use it as is and player-held
                // hits pass it through GameMode.GetHitAmount.
                _damage = Common.Helper.GetInRange(itemBase.item.Damage, 25);

                if (collider.CompareTag("Player"))
                {
                    // A player-held weapon never damages the player.
                    if (isHoldingPlayer.Equals(false))
                    {
                        if (Player.instance.actionType.Equals(Common.ActionType.Damaged) || Player.instance.actionType.Equals(Common.ActionType.Death))
                            return;

                        // Easy lets both attacking and rolling avoid the hit, Normal only rolling,
                        // and other difficulties neither.
                        if (GameMode.Difficulty.Equals(Common.GameDifficulty.Easy))
                        {
                            if (Player.instance.isAttacking || Player.instance.isRolling)
                                return;
                        }

                        if (GameMode.Difficulty.Equals(Common.GameDifficulty.Normal))
                        {
                            if (Player.instance.isRolling)
                                return;
                        }

                        if (Player.instance.isBlockingSwordAttack)
                        {
                            // Blocking turns the hit into a parry costing 1 damage; _isHited stays
                            // false, so the colliders stay on and the ID stays set.
                            DoParryAction(collider);

                            if (Player.instance.isDying.Equals(false))
                                Player.instance.GetDamaged(1);

                            CameraController.instance.ShakeCamera(1.25f, 0.5f);
                            Player.instance.UseSelectedItem();

                            PlayerData.instance.HasBeenBlocked = true;
                        }

                        else
                        {
                            _isHited = true;
                            Player.instance.GetDamaged(_damage, true, true, true);
                        }
                    }
                }

                else if ((_hitNpc = Common.Helper.GetComponent<NpcCombatAI>(collider.transform)) != null && _hitNpc.behaviour.referances.itemBase.isDead.Equals(false))
                {
                    // Reached only for a collider whose NpcCombatAI owner is not dead.
                    if (isHoldingPlayer)
                    {
                        // The player hits any non-crew NPC, and crew only while the player is in
                        // their own ship.
                        if(_hitNpc.behaviour.NpcItem.Type.Equals(Common.NpcType.Crew).Equals(false) || Player.instance.isInOurShip)
                        {
                            //with effect ..
                            _hitNpc.GetDamaged(GameMode.GetHitAmount(_damage), Player.instance.itemBase);
                            CameraController.instance.ShakeCamera(0.75f, 0.25f);
                            Player.instance.UseSelectedItem();

                            PlayerData.instance.HasBeenAttacked = true;
                            _isHited = true;
                        }
                    }

                    else //holdign by npc...
                    {
                        // Crew-held weapons hit only non-crew and use the ship's crew melee power
                        // instead of _damage; soldier or pirate weapons hit only crew and use the
                        // item's base damage. Same-side contact does nothing.
                        if (isHoldingCrew && _hitNpc.behaviour.NpcItem.Type.Equals(Common.NpcType.Crew).Equals(false))
                        {
                            //no effect...
                            _hitNpc.GetDamaged(GameMode.GetHitAmount(PlayerData.instance.Ship.Stats.CrewMeleePower), holdingNpcCombatAI.behaviour.referances.itemBase);
                            _isHited = true;
                        }
                        else if (isHoldingSoliderOrPirate && _hitNpc.behaviour.NpcItem.Type.Equals(Common.NpcType.Crew))
                        {
                            //no effect...
                            _hitNpc.GetDamaged(GameMode.GetDamageAmount(itemBase.item.Damage), holdingNpcCombatAI.behaviour.referances.itemBase);
                            _isHited = true;
                        }
                    }
                }

            }

            if (_isHited)
            {
                // Clearing the ID lets the next swing hit the same collider again, and switching
                // off ends this swing.
                LastCheckedInstanceID = 0;
                SetSharpCollidersActive(false, isDefending);

                audioPlayer.Play(Common.SoundType.SwordHit);

                //Particle...
                hitParticle.transform.position = _hitPosition;
                hitParticle.Play();
            }
        }
    }

    /// <summary>
    /// Sparks go to the nearest bounds point of the other collider; only a player-held weapon
    /// shakes the camera.
    /// </summary>
    private void DoParryAction(Collider collider)
    {
        audioPlayer.Play(Common.SoundType.SwordParry);
        parrySparkParticle.transform.position = collider.ClosestPointOnBounds(transform.position);
        parrySparkParticle.Play();

        if (isHoldingPlayer)
            CameraController.instance.ShakeCamera(1.25f, 1);
    }
}
