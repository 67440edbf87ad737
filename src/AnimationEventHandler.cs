/*
 * Receives animation events and Animator callbacks on an NPC and forwards them to the NPC's
 * behaviour, combat AI and audio player. Animation events call the public Animator_* methods by
 * name, often passing strings that are parsed into booleans, to switch weapon objects, sharp
 * colliders, ragdoll, rope holding and sounds. OnAnimatorMove passes the animator's root-motion
 * delta to the NPC's own Move, and OnAnimatorIK lets the NPC update its body IK. While the
 * component is enabled, CheckSounds runs once per second and starts or stops looping activity
 * sounds based on the NPC's current animating action. Setup can replace the Inspector references
 * with those from the NPC's referances.
 */
using UnityEngine;
using UnityEngine.AI;
using Common;

[RequireComponent(typeof(Animator))]
public class AnimationEventHandler : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private Animator animator;
    [SerializeField] private NpcBehaviour npcBehaviour;
    [SerializeField] private NpcCombatAI npcCombatAI;
    [SerializeField] private RandomAudioPlayer audioPlayer;

    private BasicStoneAxe basicStoneAxe;

    /// <summary>
    /// Set in OnEnable from whether npcBehaviour was assigned, and read only there. A later Setup
    /// call does not change it until the component is enabled again.
    /// </summary>
    private bool checkNpcBehaviour;
    /// <summary>
    /// Scratch values shared across event calls. Each event writes them before reading them.
    /// </summary>
    private bool _boolResult, _isDefending, _isPlayerInMeleeAngle, _newState;
    private string[] _paramArray;
    private float _range;

    private void OnEnable()
    {
        checkNpcBehaviour = npcBehaviour != null;
        // Cancelling first keeps exactly one repeating CheckSounds schedule for this component.
        CancelInvoke(nameof(CheckSounds));
        // Runs CheckSounds immediately and then every second until OnDisable cancels it.
        InvokeRepeating(nameof(CheckSounds), 0f, 1f);
    }

    private void OnDisable()
    {
        CancelInvoke(nameof(CheckSounds));
    }

    private void OnAnimatorIK(int layerIndex)
    {
        npcBehaviour.UpdateBodyIKs();
    }

    private void OnAnimatorMove()
    {
        // Root motion is applied only while the agent is active and enabled; otherwise that
        // frame's deltaPosition is dropped.
        if (npcBehaviour.referances.agent.isActiveAndEnabled)
        {
            npcBehaviour.Move(npcBehaviour.referances.animator.deltaPosition);
        }
    }

    public void Animator_Footstep(string feet)
    {
        // The feet argument is not read, so every foot plays the same default footstep, and only
        // while the NPC is not scared.
        if (!npcBehaviour.isScared)
            audioPlayer.Play(Common.SoundType.FootstepDefault, true, false, false, 0, 1, 25);
    }

    public void Animator_WoodCut()
    {
        // The axe is looked up in the children only once it is needed and is then cached. While it
        // is missing, each event repeats the search and logs the names.
        if (basicStoneAxe == null)
            basicStoneAxe = GetComponentInChildren<BasicStoneAxe>();

        if (basicStoneAxe != null)
            basicStoneAxe.PlayWoodExpotionEffect();
        else
        {
            Common.Helper.Log("basicStoneAxe not found : tr " + transform.name);
            Common.Helper.Log("basicStoneAxe not found : parent " + transform.parent.name);
        }
    }

    public void Animator_Drink()
    {
        if (!npcBehaviour.isScared)
            audioPlayer.Play(Common.SoundType.Drinking, true, false, false, 0, 1, 20);
    }

    public void Animator_HammeringLowHits()
    {
        if (!npcBehaviour.isScared)
            audioPlayer.Play(Common.SoundType.HammeringLowHits, true, false, false, 0, 1, 30);
    }

    /// <summary>
    /// Parses value as a boolean. "True" shows the active melee object, hides the passive one if
    /// assigned, plays the clothing-start sound and then calls Animator_HoldRangedWeapon("False"),
    /// so the two weapons are not drawn together. "False" swaps the melee pair back and leaves the
    /// ranged weapon as it is.
    /// </summary>
    public void Animator_HoldMeleeWeapon(string value)
    {
        _boolResult = Common.Converter.ToBoolean(value);
        npcCombatAI.settings.MeleeWeaponActiveObj.SetActive(_boolResult);
        if (npcCombatAI.settings.MeleeWeaponPassiveObj != null)
            npcCombatAI.settings.MeleeWeaponPassiveObj.SetActive(!_boolResult);

        npcBehaviour.referances.audioPlayer.Play(_boolResult ? SoundType.ClothingStart : SoundType.ClothingEnd, true, false, false, 0f, 1f, 40f);
        if (_boolResult)
            Animator_HoldRangedWeapon("False");      
    }

    public void Animator_HoldRangedWeapon(string value)
    {
        // For NPCs that cannot attack at range this does nothing, so their ranged objects are
        // never touched.
        if (npcCombatAI.settings.canRangedAttack)
        {
            _boolResult = Common.Converter.ToBoolean(value);
            npcCombatAI.settings.RangedWeaponActiveObj.SetActive(_boolResult);
            if (npcCombatAI.settings.RangedWeaponPassiveObj != null)
                npcCombatAI.settings.RangedWeaponPassiveObj.SetActive(!_boolResult);
        }
    }

    public void Animator_TurnGunToPlayer()
    {
        npcCombatAI.rangedWeapon.TurnToPlayer();
    }

    public void Animator_ShootGun()
    {
        npcCombatAI.rangedWeapon.Shoot(npcCombatAI.behaviour.referances.itemBase);
    }

    public void Animator_AttackStarted(string param)
    {
        _range = npcCombatAI.settings.MeleeAttackDistance + npcCombatAI.settings.MeleeAttackDistanceDepth;
        // The coming-attack signal goes to the player's sword ability only when IsLookingThat
        // passes for this NPC towards the target with 0.9; param is passed through unchanged.
        _isPlayerInMeleeAngle = Common.Helper.IsLookingThat(transform,npcCombatAI.target.currentPosition,false,0.9f);
        if (_isPlayerInMeleeAngle)Player.instance.swordAbility.ComingAttackSignal(param);
    }

    public void Animator_SetSharpColliders(string param)
    {
        // param must contain at least two comma-separated booleans. For example, "True,False"
        // turns the sharp colliders on with defending false.
        _paramArray = param.Split(',');
        _newState = Common.Converter.ToBoolean(_paramArray[0]);
        _isDefending = Common.Converter.ToBoolean(_paramArray[1]);
        // The null-conditional calls let this event fire on NPCs that have no combat AI or melee
        // weapon.
        npcCombatAI?.meleeWeapon?.SetSharpCollidersActive(_newState, _isDefending);
    }

    public void Animator_ActivateRagdoll()
    {
        npcBehaviour.referances.ragdollManager.Activate();
    }

    public void Animator_SetRopeHolding(string newState)
    {
        // One parsed flag drives both the first two EmptyHand arguments and the rope-holding
        // state.
        _newState = Common.Converter.ToBoolean(newState);
        npcBehaviour.EmptyHand(_newState, _newState, true);
        npcBehaviour.SetRopeHolding(Common.Converter.ToBoolean(_newState));
    }
        
    public void Animator_PlayAttackSound()
    {
        npcBehaviour.referances.audioPlayer.Play(npcBehaviour.isFemale ? SoundType.FemaleShoutVocal : SoundType.MaleAttackVocal,
            true, false, false, 0f, 0f, 25f);
    }

    /// <summary>
    /// Works only while the NPC is alive, was assigned at enable time and has an Animating action.
    /// If it is neither scared nor paused, it plays the guitar, piano or sleeping sound for those
    /// animation types, and other types play nothing. If it is scared or paused, it stops the
    /// current sound unless that sound is a female or male scream.
    /// </summary>
    private void CheckSounds()
    {
        if (!npcBehaviour.referances.itemBase.isDead && checkNpcBehaviour)
        {
            if (npcBehaviour.activeAction?.actionType == Common.BehaviourType.Animating)
            {
                if (!npcBehaviour.isScared && npcBehaviour.pausedTime == 0f)
                {
                    switch (npcBehaviour.activeAction.animationType)
                    {
                        case NPC_AnimationType.IsPlayingGuitar:
                            audioPlayer.Play(SoundType.LutePerformance, true, true, true, 0f, 1f, 35f);
                            break;
                        case NPC_AnimationType.IsPlayingPiano:
                            audioPlayer.Play(SoundType.PianoPerformance, true, true, false, 0f, 1f, 40f);
                            break;
                        case NPC_AnimationType.IsSleeping:
                        case NPC_AnimationType.IsSleepingOnTable:
                        case NPC_AnimationType.IsSleepingOnChair:
                            audioPlayer.Play(SoundType.Sleeping, true, true, false, 0f, 1f, 30f);
                            break;
                    }
                }
                else
                {
                    if (audioPlayer.GetPlayingSoundType() != SoundType.ScreamFemale &&
                        audioPlayer.GetPlayingSoundType() != SoundType.ScreamMale)
                        audioPlayer.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Copies the animator, combat AI and audio player from the given NPC's referances, so these
    /// handlers and the NPC share the same components.
    /// </summary>
    public void Setup(NpcBehaviour _npcBehaviour)
    {
        npcBehaviour = _npcBehaviour;
        animator = _npcBehaviour.referances.animator;
        npcCombatAI = _npcBehaviour.referances.combatAI;
        audioPlayer = _npcBehaviour.referances.audioPlayer;
    }
}
