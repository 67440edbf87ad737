/*
 * Runs a sword-focus combat mode for the player. While a sword is held, it periodically picks the
 * nearby living combat NPC that the camera points at most directly, and it enters only while the
 * player is focusing. Each frame it faces that target and turns stick input into camera-relative
 * strafe speeds for the animator. It also chooses between walking, chained attacks, roll, block
 * and hit reactions. Hits build a decaying damagedPower that picks a normal or knock-down
 * reaction, and animation events call the public Animator_ methods to warn the target, toggle the
 * weapon trail, and play sounds or slow motion.
 */
using Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelraTo.ThirdPersonSystem.ClimbingSystem
{
	public class SwordAbility : ThirdPersonAbility
	{
		[Header("Settings")]
		[SerializeField] float searchTargetIntervalSec;
		[SerializeField] LayerMask targetLayerMask;

		[Header("Debug")]
		[SerializeField] bool ShowGizmos;
		[SerializeField] bool ShowAlways;
		[SerializeField] bool debugPauseWhenAttack;
		[SerializeField] bool debugShowAttackName;
		[SerializeField, Range(0, 4)] int fixedAttackTypeDebug = 0;

		[Header("Melee")]
		[SerializeField] float MeleeTargetDistance = 10;
		[SerializeField] float MeleeHitDistance = 3;
		[SerializeField] Color GizmoColor = Color.red;

		[Header("Prefabs")]
		[SerializeField] ParticleSystem MeleeHitEffect;

		/// <summary>
		/// Gains 2 per hit in OnPlayerDamaged and loses 0.25 per second in UpdateAbility, never
		/// going below 0. Two hits one second apart give 2, then 1.75, then 3.75, which is above 3
		/// and causes a knock-down.
		/// </summary>
		[HideInInspector] public float damagedPower;
		[HideInInspector] public NpcCombatAI target;
		[HideInInspector] public MeleeWeapon meleeWeapon;
		/// <summary>
		/// Point the player turns toward; it is set to zero when no target is found.
		/// </summary>
		[HideInInspector] public Vector3 targetPos;

		private AnimationData currentAttackData;
		private AnimationData lastAttackData;

		#region Animation Datas
		AnimationData
			WalkingSword = new AnimationData("Combat.WalkingSword", 0.2f),

			AttackSword_01 = new AnimationData("Combat.AttackSword_01", 0.2f),
			AttackSword_02 = new AnimationData("Combat.AttackSword_02", 0.2f),
			AttackSword_03 = new AnimationData("Combat.AttackSword_03", 0.2f),
			AttackSword_04 = new AnimationData("Combat.AttackSword_04", 0.2f),

			Sword_Roll = new AnimationData("Action.Roll", 0.2f),
			Sword_Block = new AnimationData("SwordBlock", 0.2f),
			Damaged = new AnimationData("Combat.Damaged", 0.2f),
			DamagedKnockDown = new AnimationData("Combat.DamagedKnockDown", 0.2f)
			;
		#endregion

		NpcCombatAI foundCombatNpc;
		Vector3 newDirection;
		Vector3 camF, camR;
		float targetSpeedVertical;
		float targetSpeedHorizontal;
		float speedVertical;
		float speedHorizontal;
		/// <summary>
		/// True for 0.7 seconds after a swing starts, so attack presses in that window don't start
		/// another swing.
		/// </summary>
		bool isAttackLocked;

		List<NpcCombatAI> _targets;
		NpcCombatAI _foundTarget;
		Collider _activeCollider2;
		RagdollHelper.BodyPart _bodyPart;
		BodyType _bodyType;
		DirectionSide _direction;
		Vector3 _targetPos;
		private string[] _paramArray;
		float _float;
		float _percentage;
		float _bestPercentage;
		float _nextActionTime;
		bool isPlayerDamaged;

		public override bool TryEnterAbility()
		{
			// Returns false without touching focus state while the sword isn't held or the search
			// interval hasn't passed.
			if (Player.instance.isHoldingSword && Time.time > _nextActionTime)
			{
				_nextActionTime = Time.time + searchTargetIntervalSec;
				Player.instance.isSwordFocusAvaible = false;
				foundCombatNpc = null;
				target = null;
				targetPos = Vector3.zero;

				foundCombatNpc = SearchTarget();
				if (foundCombatNpc != null)
				{
					// Focus is offered as soon as a target exists, but the ability is entered only
					// once the player is actually focusing.
					Player.instance.isSwordFocusAvaible = true;
					if (Player.instance.IsSwordFocusing())
					{
						target = foundCombatNpc;
						targetPos = target.transform.position;
						return true;
					}
				}
			}
			return false;
		}

		public override void OnEnterAbility()
		{
			base.OnEnterAbility();
			Player.instance.FixItemPositionRotation(Player.instance.selectedItem, Player.instance.RightHandObject, false);
		}

		public override void FixedUpdateAbility()
		{
			base.FixedUpdateAbility();
		}
		public override void UpdateAbility()
		{
			base.UpdateAbility();
			AddDamagePower(-Time.deltaTime * 0.25f);

			// Look at
			if (Player.instance.isRolling == false)
				Player.instance.LookAt(targetPos);
			else
				Player.instance.StopRotating();

			// Zeroing these first lets the smoothed speeds fall back to zero when there is no
			// input.
			targetSpeedVertical = targetSpeedHorizontal = 0;
			if (KeyHandler.instance.Move != Vector3.zero)
			{
				camF = CameraController.trans.forward.normalized;
				camR = CameraController.trans.right.normalized;
				// Zeroing y keeps the direction on the ground plane. The dot products then split
				// it along the player's own axes: pushing forward while the camera looks along the
				// player's right gives vertical 0 and horizontal 1.
				camF.y = camR.y = 0;
				newDirection = camF * KeyHandler.instance.Move.y + camR * KeyHandler.instance.Move.x;
				targetSpeedVertical = Vector3.Dot(newDirection, transform.forward);
				targetSpeedHorizontal = Vector3.Dot(newDirection, transform.right);
			}

			// Eases 10% of the remaining gap each frame, so going from 0 toward 1 reads 0.1, 0.19,
			// 0.271.
			speedVertical = Mathf.Lerp(speedVertical, targetSpeedVertical, 0.1f);
			speedHorizontal = Mathf.Lerp(speedHorizontal, targetSpeedHorizontal, 0.1f);

			m_AnimatorManager.SetFloatParameter(Keys.Animator.Player.SpeedVertical, speedVertical);
			m_AnimatorManager.SetFloatParameter(Keys.Animator.Player.SpeedHorizontal, speedHorizontal);


			// A pending hit takes priority, and the return skips attack, roll and block input for
			// this frame.
			if (isPlayerDamaged)
			{
				isPlayerDamaged = false;

				if (damagedPower > 3)
				{
					damagedPower = 0;
					SetState(DamagedKnockDown);
				}
				else
					SetState(Damaged);

				return;
			}

			if (Player.instance.isDamaging == false)
			{
				// When nothing is playing or the last action finished, the character goes back to
				// walking. While idle, this is set again every frame.
				if (currentAttackData == null || m_AnimatorManager.HasFinishedAnimation(currentAttackData))
				{
					SetState(WalkingSword);
					currentAttackData = null;
				}

				if (Player.instance.isHoldingSword)
					if (InputListener.instance.attackButton.IsPressedDown)
					{
						// An attack may interrupt a block only after the BothHands layer is past
						// half of its animation.
						if (Player.instance.isBlockingSwordAttack == false ||
							m_AnimatorManager.GetNormalizedTime(Keys.Animator.Player.Layers.BothHands) > 0.5f
							)
						{
							if(!isAttackLocked)
							{
								currentAttackData = GetNextAttackType();
								SetState(currentAttackData, Keys.Animator.Player.Layers.UpperBody);
								StartCoroutine(UnlockAttack(0.7f));
							}

							// Feeds the combo in GetNextAttackType. If the current action is a
							// roll, a block or null, the next attack starts again at
							// AttackSword_01.
							lastAttackData = currentAttackData;

							if (debugShowAttackName)
							{
								Debug.Log("Attack Name : " + currentAttackData.name);
							}
							if (debugPauseWhenAttack)
							{
								Debug.Break();
							}
						}
					}

				// Roll
				if (InputListener.instance.rollButton.IsPressedDown && Player.instance.isAttacking.Equals(false))
				{
					// In the editor, holding Left Control suppresses the roll.
					if (!Application.isEditor || !Input.GetKey(KeyCode.LeftControl)) // for testing ride
					{
						currentAttackData = Sword_Roll;
						SetState(currentAttackData);

						// With stick input the roll snaps to the input direction; without it, the
						// current facing is kept.
						if (!Mathf.Approximately(m_Engine.InputManager.RelativeInput.magnitude, 0f))
						{
							Player.instance.StopRotating();
							transform.rotation = Quaternion.LookRotation(m_Engine.InputManager.RelativeInput);
						}
					}
				}

				// Block
				if (InputListener.instance.jumpButton.IsPressedDown && !Player.instance.isBlockingSwordAttack && !Player.instance.isRolling)
				{
					currentAttackData = Sword_Block;
					SetState(currentAttackData, Keys.Animator.Player.Layers.BothHands);
				}
			}

			// Runs even while isDamaging, so a finished hit reaction always returns to walking.
			if (m_AnimatorManager.HasFinishedAnimation(Damaged) || m_AnimatorManager.HasFinishedAnimation(DamagedKnockDown))
				SetState(WalkingSword);
		}

		/// <summary>
		/// WaitForSeconds uses scaled time, so slow motion lengthens the lock.
		/// </summary>
		IEnumerator UnlockAttack(float delay)
		{
			isAttackLocked = true;
			yield return new WaitForSeconds(delay);
			isAttackLocked = false;
		}

		/// <summary>
		/// Cycles the attacks 01, 02, 03, 04, then back to 01. Any other previous action starts at
		/// 01. The debug override applies only in the editor.
		/// </summary>
		AnimationData GetNextAttackType()
		{
			if (fixedAttackTypeDebug > 0 && Application.isEditor)
			{
				switch (fixedAttackTypeDebug)
				{
					case 1:
						return AttackSword_01;
					case 2:
						return AttackSword_02;
					case 3:
						return AttackSword_03;
					case 4:
					default:
						return AttackSword_04;
				}
			}

			if (lastAttackData == AttackSword_01)
				return AttackSword_02;

			if (lastAttackData == AttackSword_02)
				return AttackSword_03;

			if (lastAttackData == AttackSword_03)
				return AttackSword_04;

			return AttackSword_01;
		}

		/// <summary>
		/// Stays in the ability while focusing, not swimming and a target remains. This search
		/// isn't throttled, and it refreshes targetPos on every call.
		/// </summary>
		public override bool TryExitAbility()
		{
			if (Player.instance.IsSwordFocusing() == false)
				return true;

			if (Player.instance.isSwimming)
				return true;

			target = SearchTarget();
			if (target != null)
			{
				Player.instance.isSwordFocusAvaible = true;
				targetPos = target.transform.position;
				return false;
			}

			Player.instance.isSwordFocusAvaible = false;
			targetPos = Vector3.zero;
			return true;
		}

		public override void OnExitAbility()
		{
			base.OnExitAbility();
			Player.instance.StopRotating();
			currentAttackData = null;
			m_AnimatorManager.SetFloatParameter(Keys.Animator.Player.SpeedVertical, 0);
			m_AnimatorManager.SetFloatParameter(Keys.Animator.Player.SpeedHorizontal, 0);
			Player.instance.FixItemPositionRotation(Player.instance.selectedItem, Player.instance.RightHandObject, true);
		}

		private NpcCombatAI SearchTarget()
		{
			_targets = Common.Helper.GetComponents<NpcCombatAI>(Player.instance.position, MeleeTargetDistance, targetLayerMask);
			_foundTarget = null;
			// Starting the best score at 0 means a target whose look score isn't positive is never
			// chosen. An empty result returns null.
			_bestPercentage = 0;

			foreach (var item in _targets)
			{
				_percentage = Common.Helper.GetPercentageOfLook(CameraController.trans, item.transform.position);
				if (_percentage > _bestPercentage && item.behaviour.referances.itemBase.isDead == false)
				{
					_bestPercentage = _percentage;
					_foundTarget = item;
				}
			}
			return _foundTarget;
		}

		private void AddDamagePower(float val)
		{
			damagedPower += val;
			if (damagedPower < 0)
				damagedPower = 0;
		}

		//called from animator
		public void ComingAttackSignal(string param)
		{
			// Expects "bodyType,direction" as integers; "1,2" sets CombatVertical to 1 and
			// CombatHorizontal to 2. An empty string is ignored.
			if (param != "")
			{
				_paramArray = param.Split(',');
				_bodyType = (BodyType)Converter.ToInt32(_paramArray[0]);
				_direction = (DirectionSide)Converter.ToInt32(_paramArray[1]);
				Player.instance.animator.SetFloat(Keys.Animator.Player.CombatVertical, (int)_bodyType);
				Player.instance.animator.SetFloat(Keys.Animator.Player.CombatHorizontal, (int)_direction);
			}
		}

		/// <summary>
		/// Only records the hit; the next UpdateAbility picks the reaction after decaying
		/// damagedPower.
		/// </summary>
		internal void OnPlayerDamaged()
		{
			isPlayerDamaged = true;
			AddDamagePower(2);
		}

		/// <summary>
		/// Uses the same "bodyType,direction" format. The target is warned only when it is within
		/// MeleeHitDistance and the player is facing it.
		/// </summary>
		public void Animator_AttackStarted(string param)
		{
			if (target != null)
			{
				_paramArray = param.Split(',');
				_bodyType = (BodyType)Converter.ToInt32(_paramArray[0]);
				_direction = (DirectionSide)Converter.ToInt32(_paramArray[1]);
				_targetPos = target.transform.position;

				if (Helper.CheckDistance(Player.instance.position, _targetPos, MeleeHitDistance) &&
					Helper.IsLookingThat(transform, _targetPos))
				{
					target.ComingAttackSignal(_bodyType, _direction);
				}
			}
		}

		public void Animator_TrailSetActive(string boolean)
		{
			if (meleeWeapon != null)
			{
				meleeWeapon.TrialSetActive(Converter.ToBoolean(boolean));
			}
		}

		public void Animator_StartSlowMotion(float time)
		{
			SettingsManager.instance.StartSlowMotion(time);
		}

		/// <summary>
		/// The string "true" plays the single-swing sound; anything else plays the double.
		/// </summary>
		public void Animator_PlaySwordAttack(string isSingleStr)
		{
			if (Converter.ToBoolean(isSingleStr))
				SoundManager.instance.ItemAudioPlayer.Play(SoundType.SwordAttackSingle, true, false, false, 0, 0, 25);
			else
				SoundManager.instance.ItemAudioPlayer.Play(SoundType.SwordAttackDouble, true, false, false, 0, 0, 25);

		}

		public void Animator_PlayPlayerAttack()
		{
			SoundType soundtype = SettingsManager.instance.gameSetting.IsFemale ? SoundType.SoldierFemaleAttack : SoundType.SoldierMaleAttack;
			SoundManager.instance.HumanAudioPlayer.Play(soundtype, true, false, false, 0, 0, 25);
		}

		/// <summary>
		/// Waits waitTime seconds of scaled game time, then disables the given collider.
		/// </summary>
		IEnumerator DisableColliderAfterTime(Collider collider, float waitTime)
		{
			yield return new WaitForSeconds(waitTime);
			collider.enabled = false;
		}
	}
}
