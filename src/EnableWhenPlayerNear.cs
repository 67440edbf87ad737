/*
 * Each frame, turns each listed object on or off from a distance check between the player and this
 * object, using that entry's own distance.
 */
using System;
using Common;
using UnityEngine;

public class EnableWhenPlayerNear : MonoBehaviour
{
    public ControlObject[] controlObjects = new ControlObject[ 0 ];

    [Serializable]
    public class ControlObject
    {
        public GameObject gameObject;
        /// <summary>
        /// Threshold passed to Helper.CheckDistance for this entry only.
        /// </summary>
        public float distance;
    }

    void Update ()
    {
        foreach (var item in controlObjects)
        {
            item.gameObject.SetActive (Helper.CheckDistance (Player.instance.position, transform.position, item.distance));
        }
    }
}
