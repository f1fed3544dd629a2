/*
 * A reaction that, against a basic strike only, lowers that strike's damage bonus by the defending
 * host's defense.
 */
using Godot;
using Godot.Collections;
using System;

public partial class scr_ability_basic_guard : scr_ability
{
	protected override string AbilityReact(scr_entity host, scr_ability ability, Array<scr_ability> defendAbilityStack, int index)
	{
		if (ability is scr_ability_basic_strike BasicStrike)
		{
			BasicStrike.additionalDamage -= host.Defense;
			return host.Defense + " damage blocked";
		}
		return "";
	}
}
