/*
 * Parries incoming basic strikes by cutting their extra damage with the host's Defense, returning
 * a blocked-damage message, or an empty string for other abilities.
 */
using Godot;
using Godot.Collections;

// A PARRY ABILITY


public partial class scr_ability_caffeine_shield : scr_ability
{	
	protected override string AbilityReact(scr_entity host, scr_ability ability, Array<scr_ability> defendAbilityStack, int index)
	{
		if(ability is scr_ability_basic_strike)
		{
			((scr_ability_basic_strike) ability).additionalDamage -= ability.TurnCost * host.Defense;
			return host.Defense.ToString() + " damage blocked";
		}
		return "";
	}

}
