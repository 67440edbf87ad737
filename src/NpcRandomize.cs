/*
 * Finds the character model and material currently shown on an NPC and re-applies them. Reload
 * first runs RefreshIndex, which scans the active children, matches a child's name against
 * Characters and its first shared material's name against Materials, and records both indices. It
 * then hands those indices to Run as overrides: first for the model, then for the material.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using System;

public class NpcRandomize : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] List<CharacterModels> Characters;
    [SerializeField] List<Material> Materials;

    [Header("Info")]
    [SerializeField] int materialIndex;
    [SerializeField] int modelIndex;
    
    GameObject activeModel;
    NpcBehaviour npcBehaviour;
    NpcCombatAI npcCombatAI;
    Material selectedMaterial;

    [SerializeField] bool test;
    /// <summary>
    /// Ticking test in the inspector triggers OnValidate, which clears it straight away.
    /// </summary>
    void OnValidate()
    {
        if (test)
        {
            test = false;
        }
    }

    public void Reload()
    {
        RefreshIndex();

        Run(Common.NpcRandomizeType.ModelForward, modelIndex);
        Run(Common.NpcRandomizeType.MaterialForward, materialIndex);
    }
    
    public void RefreshIndex()
    {
        // Both indices fall back to 0 when no active child matches, so an unmatched setup reads
        // the same as the first model and material.
        modelIndex = 0;
        materialIndex = 0;
        
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                for (int j = 0; j < Characters.Count; j++)
                {
                    if (transform.GetChild(i).name == Characters[j].name)
                    {
                        modelIndex = j;
                        // The matched child needs a SkinnedMeshRenderer with at least one shared
                        // material for the name check below.
                        var renderer = transform.GetChild(i).GetComponentInChildren<SkinnedMeshRenderer>();
                        
                        for (int a = 0; a < Materials.Count; a++)
                        {
                            // The loop does not break, so if several Materials entries share a
                            // name, the last one wins.
                            if (renderer.sharedMaterials[0].name == Materials[a].name)
                            {
                                materialIndex = a;
                            }
                        }

                        // Stops at the first active child whose name matches, so later active
                        // children are not examined.
                        return;
                    }
                }
            }
        }
    }

    public void Run(Common.NpcRandomizeType randomizeType, int overrideIndex = -1)
    {

    }
    
    [Serializable]
    public class CharacterModels
    {
        public string name;
        public bool isFemale;

        public GameObject prefab;
    }
}
