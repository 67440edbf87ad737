// Stand-in for the full-body IK asset: FullBodyBipedIK and AimIK with their solvers and effectors. They
// keep their targets and weights; no bones are solved. AimIK does the one thing its users wait for: after
// the frame's updates it turns what holds the aim transform (its parent: the held gun) so that the aim
// transform points at the target.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public enum FullBodyBipedEffector
    {
        Body,
        LeftHand,
        RightHand,
        LeftFoot,
        RightFoot,
    }

    [Serializable]
    public class IKEffector
    {
        public Transform target;
        public float positionWeight;
        public float rotationWeight;
    }

    [Serializable]
    public class IKSolver
    {
    }

    [Serializable]
    public class IKSolverFullBodyBiped : IKSolver
    {
        public IKEffector bodyEffector = new IKEffector();
        public IKEffector leftHandEffector = new IKEffector();
        public IKEffector rightHandEffector = new IKEffector();
        public IKEffector leftFootEffector = new IKEffector();
        public IKEffector rightFootEffector = new IKEffector();

        public IKEffector GetEffector(FullBodyBipedEffector effector)
        {
            switch (effector)
            {
                case FullBodyBipedEffector.Body: return bodyEffector;
                case FullBodyBipedEffector.LeftHand: return leftHandEffector;
                case FullBodyBipedEffector.RightHand: return rightHandEffector;
                case FullBodyBipedEffector.LeftFoot: return leftFootEffector;
                case FullBodyBipedEffector.RightFoot: return rightFootEffector;
                default: return null;
            }
        }

        public void SetEffectorWeights(FullBodyBipedEffector effector, float positionWeight, float rotationWeight)
        {
            var e = GetEffector(effector);
            e.positionWeight = Mathf.Clamp01(positionWeight);
            e.rotationWeight = Mathf.Clamp01(rotationWeight);
        }
    }

    [Serializable]
    public class IKSolverAim : IKSolver
    {
        public Transform target;
        public Transform transform;
    }

    public class FullBodyBipedIK : MonoBehaviour
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
    }

    public class AimIK : MonoBehaviour
    {
        public IKSolverAim solver = new IKSolverAim();

        void LateUpdate()
        {
            var aim = solver.transform;
            if (aim == null || solver.target == null || aim.parent == null) return;
            var direction = solver.target.position - aim.position;
            if (direction.sqrMagnitude > 1e-6f) aim.parent.rotation = Quaternion.LookRotation(direction) * Quaternion.Inverse(aim.localRotation);
        }
    }
}
