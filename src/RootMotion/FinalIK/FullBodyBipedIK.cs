using UnityEngine;

namespace RootMotion.FinalIK {
    /// <summary>
    /// Body, hands and feet effectors. Hands and feet can be constrained to a position/rotation with a weight.
    /// </summary>
    [System.Serializable]
    public enum FullBodyBipedEffector {
        Body,
        LeftShoulder,
        RightShoulder,
        LeftThigh,
        RightThigh,
        LeftHand,
        RightHand,
        LeftFoot,
        RightFoot
    }

    /// <summary>
    /// The body limb chains, each consisting of three bone transforms.
    /// </summary>
    [System.Serializable]
    public enum FullBodyBipedChain {
        LeftArm,
        RightArm,
        LeftLeg,
        RightLeg
    }
}
