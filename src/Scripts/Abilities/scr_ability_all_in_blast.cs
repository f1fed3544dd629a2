/*
 * A single-target attack that deals three times the host's default attack damage plus a resettable
 * bonus, and never less than 1.
 */
using Godot;
using Godot.Collections;
using System;

public partial class scr_ability_all_in_blast : scr_ability
{
	public int additionalDamage = 0;


	public override void ResetMutators()
	{
		additionalDamage = 0;
	}

	protected override string Ability(scr_entity host, Array<scr_entity> target, Array<scr_ability> attackAbilityStack, int index)
	{
		if (target.Count != 1)
		{
			return "";
		}
		// Example: a default of 4 with a bonus of 0 deals 12. With any target count other than
		// one, it does nothing.
		target[0].Health -= Mathf.Max(host.DefaultAttackDamage * 3 + additionalDamage, 1);
		return "- " + Mathf.Max(host.DefaultAttackDamage * 3 + additionalDamage, 1) + " Health";
	}
}
