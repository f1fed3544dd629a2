using Godot;
using Godot.Collections;

// THIS IS THE TEMPLATE AND MUST BE COPIED. REPLACE THIS COMMENT WITH INFO ON THE
// ABILITY SO THAT WHEN YOU LOOK AT IT AGAIN YOU KNOW WHAT IT DOES


public partial class scr_ability_template : scr_ability
{	
	protected override string Ability(scr_entity host, Array<scr_entity> target, Array<scr_ability> attackAbilityStack, int index)
	{
		// WHAT THE ABILITY DOES WHEN WHEN USED
		return base.Ability(host, target, attackAbilityStack, index);
	}
	
	protected override string AbilityReact(scr_entity host, scr_ability ability, Array<scr_ability> defendAbilityStack, int index)
	{
		return base.AbilityReact(host, ability, defendAbilityStack, index);
		
	}
}
