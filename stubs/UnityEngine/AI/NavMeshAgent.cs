// Stand-in for UnityEngine.AI.NavMeshAgent. The whole world is walkable: each frame, after Update, an
// enabled agent goes in a straight line toward its destination at its speed (stopping at the stopping
// distance), turning to face where it goes. The agent and its destination keep to the walkable surface
// (NavMesh.Surface: the top of the solid under them, or over them when inside one), where there is one.
// It gets on an off-mesh link when it stands within its radius of one end and the other end is nearer its
// destination; it then crosses by itself, or waits for CompleteOffMeshLink when autoTraverseOffMeshLink
// is off.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();

        static NavMeshAgent()
        {
            Host.AfterUpdate += StepAll;
        }

        Vector3 target, requested;
        Vector3 surfaceAt;
        float surfaceHeight;
        bool surfaceFound;
        bool moving;
        Vector3 simulated;
        Vector3 currentVelocity;
        Vector3 wantedVelocity;
        OffMeshLink link;
        Vector3 linkFrom, linkTo;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public float baseOffset { get; set; }
        public float radius { get; set; } = 0.5f;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool isStopped { get; set; }

        /// <summary>An enabled agent in an active object stands on the (everywhere) walkable area.</summary>
        public bool isOnNavMesh => live && !destroyed;

        public bool pathPending => false;

        /// <summary>The straight-line distance left to the destination (0 without a path).</summary>
        public float remainingDistance => moving ? Vector3.Distance(Position, target) : 0f;

        public bool isOnOffMeshLink => link != null;

        /// <summary>The link the agent is on, or null.</summary>
        public Object navMeshOwner => link;

        Vector3 Position => updatePosition ? transform.position : simulated;

        /// <summary>How far above and below a walking agent its surface is looked for, and its destination's.</summary>
        const float StepReach = 1f, DestinationReach = 10f;

        /// <summary>The point on the walkable surface under (or over) the position, the agent's base offset
        /// above it; the position itself where there is no surface.</summary>
        Vector3 OnSurface(Vector3 position, float reach) =>
            NavMesh.Surface(position, reach, out var surface) ? surface + Vector3.up * baseOffset : position;

        /// <summary>A walking agent's position on the surface, looked for again each quarter metre it goes.</summary>
        Vector3 KeepOnSurface(Vector3 position)
        {
            var flat = new Vector3(position.x, 0f, position.z);
            if (!surfaceFound || (flat - surfaceAt).sqrMagnitude > 0.0625f)
            {
                surfaceHeight = OnSurface(position, StepReach).y;
                surfaceAt = flat;
                surfaceFound = true;
            }
            position.y = surfaceHeight;
            return position;
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            // The same destination asked again (as every frame) is where it was found on the surface.
            if (!moving || target != requested) this.target = OnSurface(target, DestinationReach);
            requested = target;
            moving = true;
            return true;
        }

        /// <summary>Puts the agent at a position; it goes on to its destination from there.</summary>
        public bool Warp(Vector3 newPosition)
        {
            link = null;
            surfaceFound = false;
            simulated = newPosition;
            transform.position = newPosition;
            return true;
        }

        /// <summary>Moves the agent by an offset (root motion), the transform too while updatePosition is on.</summary>
        public void Move(Vector3 offset)
        {
            simulated = KeepOnSurface(Position + offset);
            if (updatePosition) transform.position = simulated;
        }

        /// <summary>Ends the crossing of the current link: the agent walks on from where it stands.</summary>
        public void CompleteOffMeshLink()
        {
            link = null;
        }

        internal override void OnAwakeInternal()
        {
            simulated = transform.position;
            agents.Add(this);
        }

        internal override void OnDestroyInternal() => agents.Remove(this);

        static void StepAll()
        {
            float dt = Time.deltaTime;
            foreach (var agent in agents.ToList())
                if (agent.isOnNavMesh) agent.Step(dt);
        }

        void Step(float dt)
        {
            currentVelocity = wantedVelocity = Vector3.zero;
            if (updatePosition) simulated = transform.position;

            if (link != null)
            {
                if (!link.Usable) { link = null; return; }
                if (autoTraverseOffMeshLink && !isStopped && dt > 0f)
                {
                    if (Advance(linkTo, 0f, dt)) link = null;
                }
                return;
            }

            if (!moving || isStopped || dt <= 0f) return;
            float distance = Vector3.Distance(simulated, target);
            if (distance < 1e-4f) { moving = false; return; }
            Advance(target, stoppingDistance, dt);
            simulated = KeepOnSurface(simulated);
            if (updatePosition) transform.position = simulated;
            if (Vector3.Distance(simulated, target) < 1e-4f) moving = false;
            TryGetOnLink();
        }

        /// <summary>Goes toward a point at the agent's speed, stopping `stopAt` short of it. True when there.</summary>
        bool Advance(Vector3 goal, float stopAt, float dt)
        {
            var to = goal - simulated;
            float distance = to.magnitude;
            if (distance <= stopAt || distance < 1e-4f) return true;
            var direction = to / distance;
            float step = Math.Min(speed * dt, distance - stopAt);
            simulated += direction * step;
            currentVelocity = direction * (step / dt);
            wantedVelocity = direction * speed;
            if (updatePosition) transform.position = simulated;
            var flat = new Vector3(direction.x, 0f, direction.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
            return distance - step <= stopAt + 1e-4f;
        }

        void TryGetOnLink()
        {
            if (!moving) return;
            foreach (var l in OffMeshLink.all)
            {
                if (!l.Usable) continue;
                Vector3 start = l.startTransform.position, end = l.endTransform.position;
                if (Near(start) && Closer(end, start)) { GetOn(l, start, end); return; }
                if (l.biDirectional && Near(end) && Closer(start, end)) { GetOn(l, end, start); return; }
            }
        }

        bool Near(Vector3 point) => Vector3.Distance(simulated, point) <= radius;

        bool Closer(Vector3 other, Vector3 here) => Vector3.Distance(other, target) < Vector3.Distance(here, target);

        void GetOn(OffMeshLink l, Vector3 from, Vector3 to)
        {
            link = l;
            linkFrom = from;
            linkTo = to;
            currentVelocity = wantedVelocity = Vector3.zero;
        }
    }
}
