// The ability assets (found by the game through Resources.FindObjectsOfTypeAll): one per ability type, with its
// name key (the key kept in the save), description key, colour, range and blank icon and sounds.
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using Type = Evdarel.AbilityModel.AbilityTypeEnum;

static partial class Content
{
	public static readonly Dictionary<Type, AbilityModel> Abilities = new Dictionary<Type, AbilityModel>();

	static void CreateAbilityModels()
	{
		Ability(Type.HACK, new Color(0f, 1f, 0.4f), 12f, false);
		Ability(Type.DISTRACT, new Color(1f, 0.8f, 0f), 10f, false);
		Ability(Type.RUN, new Color(1f, 0.3f, 0.3f), -1f, true);
		Ability(Type.WARP, new Color(0.6f, 0.3f, 1f), -1f, true);
		Ability(Type.CAMOUFLAGE, new Color(0.3f, 0.6f, 0.3f), -1f, true);
		Ability(Type.KEYCARD, new Color(1f, 1f, 1f), -1f, false);
		Ability(Type.TERMINAL_ACCESS, new Color(0f, 0.6f, 1f), 8f, false);
		Ability(Type.GRAPPLINGHOOK, new Color(1f, 0.5f, 0f), 20f, false);
		Ability(Type.TRUEINFORMATION, new Color(0.8f, 0.8f, 1f), -1f, false);
	}

	static void Ability(Type type, Color color, float range, bool onPlayer)
	{
		Abilities[type] = Host.Asset<AbilityModel>("AbilityModel_" + type, a =>
		{
			a.AbilityName = "ABILITY_" + type;
			a.Description = "ABILITY_" + type + "_DESC";
			a.MyAbility = type;
			a.AbilityColor = color;
			a.AbilityRange = range;
			a.IsPlayerAbility = onPlayer;
			a.AbilityIcon = Build.BlankSprite;
			a.ActivateAbilityFail = Build.Silent(type + "_Fail", 0.3f);
			a.ActivateAbilitySuccesfull = Build.Silent(type + "_Success", 0.3f);
			a.EndAbility = Build.Silent(type + "_End", 0.3f);
		});
	}
}
