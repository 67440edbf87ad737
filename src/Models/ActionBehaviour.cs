using System;
using System.Collections.Generic;
using Common;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// One step of an NPC's schedule. actionType says which fields it uses: Moving walks the
    /// waypoints, Rotating turns to rotationPoint, Animating plays animationType (for
    /// animationTime seconds, repeated or not; 0 keeps it until the schedule part ends), and
    /// Activation slides to startPosition and applies the listed states.
    /// </summary>
    [Serializable]
    public class ActionBehaviour
    {
        public BehaviourType actionType;

        public List<Waypoint> waypoints = new List<Waypoint>();
        public bool isRunning;
        public Transform rotationPoint;
        public NPC_AnimationType animationType;
        public float animationTime;
        public bool animationRepeat;
        public bool usePositionLock;
        public Transform animPosStaticTrans;
        public bool rootMotion;
        public bool stopAfter;
        public Transform startPosition;
        public bool isMainColliderActive;
        public bool isAgentActive;
        public bool isSphareCasterActive;
        public bool isHeadTurningActive;
        public bool isSleeping;
        public bool isModelHidden;
        public List<GameObjectActivation> gameObjectActivations = new List<GameObjectActivation>();
        public List<MonoBehaviourActivation> monoActivations = new List<MonoBehaviourActivation>();
        public bool useRightHandIk;
        public Transform rightHandIkTarget;
        public bool useLeftHandIk;
        public Transform leftHandIkTarget;
        public ItemId rightHandItem;
        public float rightItemDelay;
        public ItemId leftHandItem;
        public float leftItemDelay;
    }

}
