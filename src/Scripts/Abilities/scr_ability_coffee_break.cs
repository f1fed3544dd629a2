/*
 * Heals the host by half its default attack damage, at least 1, and reports the gain; mutator
 * resets do nothing.
 */
using Godot;
using Godot.Collections;

public partial class scr_ability_coffee_break : scr_ability
{	
	public override void ResetMutators()
	{
		return;
	}
	
	protected override string Ability(scr_entity host, Array<scr_entity> target, Array<scr_ability> attackAbilityStack, int index)
	{
		// Integer division: damage 5 heals 2, while damage 1 gives 0, raised to 1.
		host.Health += Mathf.Max(host.DefaultAttackDamage/2, 1);
		return "+ " + Mathf.Max(host.DefaultAttackDamage/2, 1).ToString() + " Health";
	}	
}
