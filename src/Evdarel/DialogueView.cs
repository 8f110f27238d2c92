/*
 * Serializable dialogue data. Each option pairs its text with an action that either closes or goes
 * to a target MessageView. DialogueView adds an image, the list of options and a voice clip.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DialogueOption
{
	public string DialogueOptionText;
	public DialogueOptionAction DialogueAction;
}

[System.Serializable]
public class DialogueOptionAction
{
	public Evdarel.MessageView TargetView;
	public DialogueActionEnum DialogueActionType;

	public enum DialogueActionEnum
	{
		CLOSE,
		GOTO,
	}
}
namespace Evdarel
{



	/// <summary>
	/// Dialogue view.
	/// </summary>
	[System.Serializable]
	[CreateAssetMenu(fileName = "DialogueView_", menuName = "View/Dialogue", order = 2)]
	public class DialogueView : MessageView
	{
		public Sprite DialogueImage;
		public List<DialogueOption> DialogueOptions;
		public AudioClip Voice;
	}
}
