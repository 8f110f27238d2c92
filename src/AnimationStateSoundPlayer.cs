using UnityEngine;


public class AnimationStateSoundPlayer : StateMachineBehaviour
{

	public enum StateTypeEnum
	{
		ONENTER = 0,
		ONUPDATE = 1,
		ONEXIT = 2
	}

	public StateTypeEnum TriggerPosition;
	public AudioClip[] PossibleSounds;



	/// <summary>
	/// PossibleSounds must hold at least one clip; an empty array throws here.
	/// </summary>
	AudioClip getRandomClip()
	{
		int indx = UnityEngine.Random.Range(0, PossibleSounds.Length);
		return PossibleSounds[indx];
	}

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (TriggerPosition == StateTypeEnum.ONENTER)
		{
			Utils.Helpers.AudioObject.Play(SFXManager.SFXGroup, getRandomClip());
		}
	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Fires on every frame the state is evaluated, so a clip plays each frame while this mode
		// is set.
		if (TriggerPosition == StateTypeEnum.ONUPDATE)
		{
			Utils.Helpers.AudioObject.Play(SFXManager.SFXGroup, getRandomClip());
		}
	}

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (TriggerPosition == StateTypeEnum.ONEXIT)
		{
			Utils.Helpers.AudioObject.Play(SFXManager.SFXGroup, getRandomClip());
		}
	}
}
