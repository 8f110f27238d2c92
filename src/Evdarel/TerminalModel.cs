/*
 * Asset-menu settings for terminal actors. They add to ActorModel a direction mode, the colour,
 * height, width and material of a visual line, build-up easing and time, an activation sound and a
 * particle prefab.
 */
using UnityEngine;

namespace Evdarel{
	[CreateAssetMenu(menuName = "Model/Actor/Terminal Model", order = 1, fileName = "GameModel_")]
	public class TerminalModel : ActorModel
	{

        [Header("Terminal Settings")]
		public DirectionEnum Direction;
		public Color VizLineColor;
		public float VizLineHeight = 2f;
		public float LineWidth = 0.1f;

		public Material VizLineMat;

		public AnimationCurve BuildMoveEasing;
		public float BuildUpTime = 1f;

		// AUDIO
		public AudioClip TerminalActivateSound;

		// PARTICLESYSTEM
		public GameObject ActivationParticleSystem;

		public enum DirectionEnum
        {
			FORWARD,
			BACKWARDS,
			PINGPONG,
			LOOP,
			SWITCH

		}

	}

}
