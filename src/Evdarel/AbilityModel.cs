namespace Evdarel
{
	using UnityEngine;

	/// <summary>
	/// An ability the player can own and use. The assets are found at run time with
	/// Resources.FindObjectsOfTypeAll; AbilityName is the key kept in the save's Abilities and the
	/// text key of its name.
	/// </summary>
	[System.Serializable]
	[CreateAssetMenu(fileName = "AbilityModel_", menuName = "Model/Ability", order = 1)]
	public class AbilityModel : BaseModel
	{
		public enum AbilityTypeEnum
		{
			HACK,
			DISTRACT,
			RUN,
			WARP,
			CAMOUFLAGE,
			KEYCARD,
			TERMINAL_ACCESS,
			GRAPPLINGHOOK,
			HIDE,
			STEALTH,
			TRUEINFORMATION
		}

		public string AbilityName;
		public AbilityTypeEnum MyAbility;
		/// <summary>
		/// Range in world units; -1 means unlimited.
		/// </summary>
		public float AbilityRange = -1;
		public Color AbilityColor = Color.white;
		public Sprite AbilityIcon;
		/// <summary>
		/// Text key of the description.
		/// </summary>
		public string Description;
		/// <summary>
		/// Used on the player itself when selected, with no target to pick.
		/// </summary>
		public bool IsPlayerAbility;

		public AudioClip ActivateAbilityFail;
		public AudioClip ActivateAbilitySuccesfull;
		public AudioClip EndAbility;
	}
}
