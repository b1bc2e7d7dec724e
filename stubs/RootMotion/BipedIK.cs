// Stand-in for FinalIK's BipedIK and its solvers: components and settings that keep the targets and weights they are given (no IK is solved).
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	[Serializable]
	public class IKSolver
	{
		public float IKPositionWeight = 1f;
		public void SetIKPositionWeight(float weight) { IKPositionWeight = Math.Clamp(weight, 0f, 1f); }
	}

	[Serializable]
	public class IKSolverFABRIK : IKSolver
	{
		public Transform target;
		public float tolerance;
		public bool useRotationLimits = true;
	}

	[Serializable]
	public class IKSolverLimb : IKSolver
	{
		/// <summary>
		/// Only Target exists here, so a new solver's bendModifier is Target; FinalIK's enum lists
		/// Animation first, which makes Animation its default.
		/// </summary>
		public enum BendModifier { Target }

		public Transform target;
		public float IKRotationWeight = 1f;
		public BendModifier bendModifier;
		public float bendModifierWeight = 1f;
		public void SetIKRotationWeight(float weight) { IKRotationWeight = Math.Clamp(weight, 0f, 1f); }
	}

	[Serializable]
	public class IKSolverLookAt : IKSolver
	{
		public Transform target;
		public float bodyWeight = 0.5f, headWeight = 0.5f, eyesWeight = 1f;
	}

	[Serializable]
	public class BipedIKSolvers
	{
		public IKSolverLimb leftFoot = new IKSolverLimb(), rightFoot = new IKSolverLimb(), leftHand = new IKSolverLimb(), rightHand = new IKSolverLimb();
		public IKSolverFABRIK spine = new IKSolverFABRIK();
		public IKSolverLookAt lookAt = new IKSolverLookAt();
	}

	public class BipedIK : MonoBehaviour
	{
		public BipedIKSolvers solvers = new BipedIKSolvers();
	}
}
