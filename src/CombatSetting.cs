/*
 * Serializable bundle of per-character combat tuning, grouped in the inspector as Melee, Range,
 * Defence, Other and Gizmo. It holds whether melee and ranged attacks are allowed, the active and
 * passive weapon objects for each, surrender, attack and defence distances, wait times, and gizmo
 * look.
 */
using System;
using UnityEngine;

[Serializable]
public class CombatSetting
{
    [Header ("Melee")]
    public bool canMeleeAttack;
    public GameObject MeleeWeaponActiveObj;
    public GameObject MeleeWeaponPassiveObj;

    [Header ("Range")]
    public bool canRangedAttack;
    public GameObject RangedWeaponActiveObj;
    public GameObject RangedWeaponPassiveObj;

    public bool CanSurrender;

    [Range (0f, 10f)] public float MeleeAttackDistance = 3f;
    [Range (0f, 10f)] public float MeleeAttackDistanceDepth = 3f;

    [Header ("Defence")]
    [Range (0f, 15f)] public float DefenceDistance = 5f;
    [Range (0f, 10f)] public float DefenceDistanceDepth = 3f;

    public float aimWaitTimeSecMinDef = 2f;
    public float aimWaitTimeSecMaxDef = 5f;
    public float gunReloadWaitTimeSecDef = 90f;

    [Header ("Other")]
    public float MinWaitTime = .5f;
    public float MaxWaitTime = 1.5f;

    [Header ("Gizmo")]
    public Color gizmoColor = Color.red;
    public bool gizmoDrawing = true;
    public float gizmoDiscBold = 1f;
}
