/*
 * Holds one building floor's settings: role flags, links to its left, right and back side-wall
 * creators, mesh renderers, prop groups and materials, with the active floor index starting at 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingFloorCreator : MonoBehaviour
{
    public bool isRoof;
    public bool isCorner;
    public bool isLong;
    public bool isEnterance;
    public bool isSideWall;
	
    public BuildingSideWallCreator leftSideWall;
    public BuildingSideWallCreator rightSideWall;
    public BuildingSideWallCreator backSideWall;
	
    [SerializeField] List<MeshRenderer> meshRenderers;
    [SerializeField] List<GroupProps> groupPropList;
    [SerializeField] List<Material> materials;

    int activeFloor = 0;
    int selectedMaterialIndexPrev;

    /// <summary>
    /// Marked Serializable so each group's prop list and first-floor flag can be edited in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class GroupProps
    {
        public List<GameObject> Props;
        public bool onlyFor1stFloor;
    }
}
