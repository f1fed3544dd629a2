/*
 * Boosts a following basic strike in the attack stack by half the host's default attack damage;
 * otherwise returns an empty message.
 */
using Godot;
using Godot.Collections;

public partial class scr_ability_precision_bet : scr_ability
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
		}
		else { return ""; }
		// With DefaultAttackDamage 7, the bonus and the message show 3, because the cast truncates
		// 3.5.
		return "+" + ((int)(host.DefaultAttackDamage * .5f)).ToString() + " damage for next attack";
	}
}
