// Stand-in for FinalIK's FullBodyBipedIK: a component holding its solver's weights; nothing is solved.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class FullBodyBipedIK : MonoBehaviour
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
    }
}
