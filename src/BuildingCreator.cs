/*
 * Holds the inspector settings for a generated building: variant flags, a floor count, floor
 * anchor transforms, candidate models and materials, and selection state.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;
using System.Collections.Generic;

public class BuildingCreator : MonoBehaviour
{
    [SerializeField] bool isCorner;
    [SerializeField] bool isLong;
    [SerializeField] bool isLeftSideWall;
    [SerializeField] bool isRightSideWall;
    [SerializeField] bool isBackSideWall;

    /// <summary>
    /// The Range attribute only clamps inspector input to 1..3; a script can still assign any int.
    /// </summary>
    [Range(1, 3)] [SerializeField] int totalFloorNumber = 1;

    [SerializeField] List<Transform> floorPositions;
    [SerializeField] List<GameObject> models;
    [SerializeField] List<Material> materials;

    List<int> selectedModelIndexCache = new List<int>();
    int selectedMaterialIndexPrev;
    int maxFloorCounter = 4;
}
