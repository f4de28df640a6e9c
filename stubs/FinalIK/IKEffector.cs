// Stand-in for FinalIK's IKEffector: the pull weight of one end effector.
using System;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKEffector
    {
        public float positionWeight;
    }
}
