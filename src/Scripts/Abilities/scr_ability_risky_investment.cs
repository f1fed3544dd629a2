/*
 * Adds half the host's default attack damage to a following basic strike or all-in blast, at a
 * health cost to the host; any other case returns an empty message.
 */
using Godot;
using Godot.Collections;

public partial class scr_ability_risky_investment : scr_ability
{	
	public override void ResetMutators()
	{
		return;
	}
	
	protected override string Ability(scr_entity host, Array<scr_entity> target, Array<scr_ability> attackAbilityStack, int index)
	{
		if (target.Count != 1) { return ""; }
		if (attackAbilityStack.Count <= index + 1) { return ""; }
		if (attackAbilityStack[index + 1] is scr_ability_basic_strike)
		{
			((scr_ability_basic_strike)attackAbilityStack[index + 1]).additionalDamage += (int)(host.DefaultAttackDamage * .5f);
			// Damage 1 halves to 0, but the host still loses 1 health, while the bonus stays 0.
			host.Health -= Mathf.Max(host.DefaultAttackDamage/2, 1);
		}
		else if (attackAbilityStack[index + 1] is scr_ability_all_in_blast)
		{
			((scr_ability_all_in_blast)attackAbilityStack[index + 1]).additionalDamage += (int)(host.DefaultAttackDamage * .5f);
			host.Health -= Mathf.Max(host.DefaultAttackDamage/2, 1);
		}
		else { return ""; }
		return "Next attack deals " + ((int)(host.DefaultAttackDamage * .5f)).ToString() + " more damage";
	}
}
