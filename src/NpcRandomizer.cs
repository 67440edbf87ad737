/*
 * Picks a random NPC mesh, material and scale from inspector lists and rewires the NPC's
 * components to the chosen rig. Randomize filters meshes by set, gender and type, using only the
 * criteria whose randomize flag is off and whose list is non-empty. It then switches on the one
 * model object that matches the chosen set and points NpcBehaviour and NpcCombatAI at that model's
 * animator, renderer, ragdoll parts, hand and hip points and weapons before swapping the mesh. The
 * material step depends on selectedMesh from this or an earlier call, because it picks only from
 * the material group of that mesh's set.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using System;
using System.Linq;

[ExecuteInEditMode]
public class NpcRandomizer : MonoBehaviour
{
    [Header("Referances")] public GameObject defaultModel;
    public GameObject westernModel;
    public GameObject westernFrontierModel;
    public GameObject kingdomModel;

    [Header("Sources")] public List<NpcEditorMesh> meshes;
    public List<NpcEditorMaterial> materials;

    /// <summary>
    /// Cached because Randomize sets this to the model object that belongs to the chosen mesh's
    /// set.
    /// </summary>
    private GameObject activeModel;

    private int randMesh;
    private NpcEditorMesh selectedMesh;
    private int randMat;
    private Material selectedMaterial;
    private NpcBehaviour npcBehaviour;

    /// <summary>
    /// For each criterion, true means any value is allowed and false limits picks to the paired
    /// list, unless that list is empty.
    /// </summary>
    [Header("Criterias")] public bool randomizeGender = true;
    public List<Common.Gender> genders = new List<Common.Gender>();
    public bool randomizeType = true;
    public List<Common.CharacterType> types = new List<Common.CharacterType>();
    public bool randomizeSet = true;
    public List<SetName> sets = new List<SetName>();

    List<NpcEditorMesh> suitableMeshes;
    NpcEditorMaterial suitableMaterial;
    float scaleRand;
    NpcCombatAI npcCombatAI;

    /// <summary>
    /// x and y are the inclusive lower and upper bounds of the uniform scale applied at the end of
    /// every Randomize call.
    /// </summary>
    public Vector2 randomizeScale = new Vector2(0.1f, 5f);

    [Serializable]
    public class NpcEditorMesh
    {
        public string name;
        public Mesh mesh;
        public Common.Gender gender;
        public Common.CharacterType type;
        public SetName setName;
    }

    [Serializable]
    public class NpcEditorMaterial
    {
        public SetName setName;
        public List<Material> materials;
    }

    [Serializable]
    public enum SetName
    {
        PiratePack = 0,
        FantacyPack = 1,
        Western = 2,
        WesternFrontier = 3,
        Dungeon = 4,
        FantasyKingdom = 5,
        DungeonRealms = 6
    }

    public void Randomize(bool mesh, bool material)
    {
        // Components are fetched lazily and kept, so later calls reuse them.
        if (npcBehaviour == null)
        {
            npcBehaviour = GetComponent<NpcBehaviour>();
        }

        if (npcCombatAI == null)
        {
            npcCombatAI = GetComponent<NpcCombatAI>();
        }

        if (mesh)
        {
            // Works on a copy, so the filters never change the meshes list.
            suitableMeshes = new List<NpcEditorMesh>();
            suitableMeshes.AddRange(meshes);

            if (!randomizeSet && sets.Count > 0)
            {
                suitableMeshes = suitableMeshes.Where(x => sets.Contains(x.setName)).ToList();
            }

            if (!randomizeGender && genders.Count > 0)
            {
                suitableMeshes = suitableMeshes.Where(x => genders.Contains(x.gender)).ToList();
            }

            if (!randomizeType && types.Count > 0)
            {
                suitableMeshes = suitableMeshes.Where(x => types.Contains(x.type)).ToList();
            }

            // A mesh-only reroll stays within the current set so the existing material still fits;
            // this applies only when an earlier call set selectedMesh.
            if (mesh && !material && selectedMesh != null)
            {
                suitableMeshes = suitableMeshes.Where(x => x.setName == selectedMesh.setName).ToList();
            }


            if (suitableMeshes.Count > 0)
            {
                // All four model objects are switched off before the one for the picked set is
                // switched on.
                defaultModel.gameObject.SetActive(false);
                westernModel.gameObject.SetActive(false);
                kingdomModel.gameObject.SetActive(false);
                westernFrontierModel.gameObject.SetActive(false);

                // The int overload of Random.Range excludes its maximum, so this yields 1..Count
                // and the index 0..Count-1; with 3 meshes it picks index 0, 1 or 2.
                randMesh = Random.Range(1, suitableMeshes.Count + 1);
                selectedMesh = suitableMeshes[randMesh - 1];

                // Western and WesternFrontier have their own rigs, DungeonRealms and
                // FantasyKingdom share the kingdom rig, and the remaining sets use the default
                // rig.
                switch (selectedMesh.setName)
                {
                    case SetName.Western:
                        activeModel = westernModel;
                        break;
                    case SetName.WesternFrontier:
                        activeModel = westernFrontierModel;
                        break;
                    case SetName.DungeonRealms:
                    case SetName.FantasyKingdom:
                        activeModel = kingdomModel;
                        break;
                    default:
                        activeModel = defaultModel;
                        break;
                }

                activeModel.SetActive(true);
                // Every reference below must point at the newly active rig; otherwise animation,
                // ragdoll and weapon handling would act on a hidden model.
                npcBehaviour.referances.animator = activeModel.GetComponent<Animator>();
                npcBehaviour.referances.renderer = activeModel.GetComponentInChildren<SkinnedMeshRenderer>();
                npcBehaviour.referances.ragdollManager.NormalAnimator = npcBehaviour.referances.animator;
                npcBehaviour.referances.ragdollManager.RagdollBodies =
                    activeModel.GetComponent<RagdollManager>().RagdollBodies;
                npcBehaviour.referances.ragdollManager.RagdollColliders =
                    activeModel.GetComponent<RagdollManager>().RagdollColliders;
                npcBehaviour.referances.RightHand =
                    Extensions.FindObjectWithTag(activeModel.transform, "RightHandPoint");
                npcBehaviour.referances.LeftHand = Extensions.FindObjectWithTag(activeModel.transform, "LeftHandPoint");
                npcBehaviour.referances.Hips = Extensions.FindObjectWithTag(activeModel.transform, "HipsPoint");
                // Must come after RightHand is assigned, because the active weapon is searched
                // under the right hand's parent.
                npcCombatAI.settings.MeleeWeaponActiveObj =
                    Extensions.FindObjectWithTag(npcBehaviour.referances.RightHand.transform.parent, "Weapon");
                npcCombatAI.settings.MeleeWeaponPassiveObj =
                    Extensions.FindObjectWithTag(activeModel.transform, "WeaponPassive");

                // Redraws while the pick equals the mesh already on the renderer and another mesh
                // of the same set differs, so a reroll changes the look whenever the set allows
                // it; with only one mesh in the set, the loop is skipped.
                while (selectedMesh.mesh == npcBehaviour.referances.renderer.sharedMesh &&
                       suitableMeshes.Any(x => x.setName == selectedMesh.setName &&
                                               x.mesh != npcBehaviour.referances.renderer.sharedMesh))
                {
                    suitableMeshes = suitableMeshes.Where(x => x.setName == selectedMesh.setName).ToList();
                    randMesh = Random.Range(1, suitableMeshes.Count + 1);
                    selectedMesh = suitableMeshes[randMesh - 1];
                }

                npcBehaviour.referances.renderer.sharedMesh = selectedMesh.mesh;
                // Gender comes from the chosen mesh entry, so it matches the body now shown.
                npcBehaviour.isFemale = selectedMesh.gender == Common.Gender.Female;
            }
            else
            {
                Common.Helper.LogError(
                    "Not found any suitable meshes! Plase check your filters.");
                // Cleared so the material step below logs instead of using a set from an earlier
                // pick, and so a later mesh-only call is not limited to a set.
                selectedMesh = null;
            }
        }

        if (material)
        {
            if (selectedMesh != null)
            {
                // Takes the first material group for the mesh's set, or null when no group has
                // that set.
                suitableMaterial =
                    materials.Where(x => x.setName == selectedMesh.setName).FirstOrDefault();

                if (suitableMaterial != null)
                {
                    randMat = Random.Range(1, suitableMaterial.materials.Count + 1);
                    selectedMaterial = suitableMaterial.materials[randMat - 1];
                    // The same reroll-until-different rule as for meshes, compared against the
                    // renderer's first current material.
                    while (selectedMaterial == npcBehaviour.referances.renderer.sharedMaterials[0] &&
                           suitableMaterial.materials.Any(x => x != npcBehaviour.referances.renderer.sharedMaterials[0]))
                    {
                        randMat = Random.Range(1, suitableMaterial.materials.Count + 1);
                        selectedMaterial = suitableMaterial.materials[randMat - 1];
                    }

                    // Replaces the whole material array with this single material, dropping any
                    // extra slots.
                    npcBehaviour.referances.renderer.sharedMaterials = new Material[] { selectedMaterial };
                }
                else
                {
                    Common.Helper.Log(
                        "Could not find any suitable mesh! Plase renew mesh.");
                }
            }
            else
            {
                Common.Helper.Log("Could not find any suitable mesh! Plase renew mesh.");
            }
        }

        // Runs whatever the flags are, even when no mesh was found, and the float overload
        // includes both bounds, so scale lands anywhere from 0.1 to 5 by default.
        scaleRand = Random.Range(randomizeScale.x, randomizeScale.y);
        transform.localScale = new Vector3(scaleRand, scaleRand, scaleRand);
    }
}
