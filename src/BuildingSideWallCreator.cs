/*
 * Holds a side wall's mesh renderers and prop groups, with its own serializable GroupProps type
 * and a floor index starting at 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingSideWallCreator : MonoBehaviour
{
    [SerializeField] List<MeshRenderer> meshRenderers;
    [SerializeField] List<GroupProps> groupPropList;

    int activeFloor = 0;

    [Serializable]
    public class GroupProps
    {
        public List<GameObject> Props;
        public bool onlyFor1stFloor;
    }
}
