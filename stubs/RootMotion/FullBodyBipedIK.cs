// Stand-in for FinalIK's FullBodyBipedIK: a component whose solver keeps its effectors' targets and weights (no IK is solved).
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	[Serializable]
	public class IKEffector
	{
		public Transform target;
		public float positionWeight, rotationWeight;
	}

	[Serializable]
	public class IKSolverFullBodyBiped
	{
		public IKEffector bodyEffector = new IKEffector(), leftHandEffector = new IKEffector(), rightHandEffector = new IKEffector(), leftFootEffector = new IKEffector(), rightFootEffector = new IKEffector();
	}

	public class FullBodyBipedIK : MonoBehaviour
	{
		public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
	}
}
