// Stand-in for FinalIK's IKSolverFullBodyBiped: the master weight and the foot effectors.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKSolverFullBodyBiped
    {
        /// <summary>The solver's master weight, 0..1.</summary>
        public float IKPositionWeight = 1f;

        public IKEffector leftFootEffector = new IKEffector();
        public IKEffector rightFootEffector = new IKEffector();

        public void SetIKPositionWeight(float weight)
        {
            IKPositionWeight = Mathf.Clamp(weight, 0f, 1f);
        }
    }
}
