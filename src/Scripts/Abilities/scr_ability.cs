/*
 * Base node for an ability: editor-set settings, read-only getters, and two entry points. Cast and
 * React each restart the cooldown counter from the exported cooldown, then hand off to the virtual
 * Ability or AbilityReact. Subclasses override these, and the returned string describes the
 * effect. The base versions do nothing and return an empty string. ResetMutators is a hook for
 * subclasses to clear temporary modifiers.
 */
using System;
using Godot;
using Godot.Collections;

public partial class scr_ability : Node
{
	[Export] private int cooldown = 0;

	/// <summary>
	/// Turns remaining before the ability is ready again. Cast and React set it to cooldown, and
	/// DecrementCooldown lowers it.
	/// </summary>
	private int cooldownCount = 0;
	[Export] private string abilityName;

	[Export(PropertyHint.MultilineText)] private string abilityDescription;

	[Export] private AbilityType abilityType = 0;

	[Export] private AttackAbilityType attackAbilityType = 0;

	[Export] private int turnCost = 0;

	// Getter fields

	public int Cooldown => cooldown;
	public int CooldownCount => cooldownCount;
	public String AbilityName => abilityName;
	public String AbilityDescription => abilityDescription;
	public AbilityType AbilityType => abilityType;
	public AttackAbilityType AttackAbilityType => attackAbilityType;
	public int TurnCost => turnCost;


	public String Cast (scr_entity host, Array<scr_entity> target, Array<scr_ability> attackAbilityStack, int index)
	{
		cooldownCount = cooldown;
		return Ability(host,target, attackAbilityStack, index);
	}
	
	
	public String React (scr_entity host,scr_ability ability, Array<scr_ability> defendAbilityStack, int index)
	{
		cooldownCount = cooldown;
		return AbilityReact(host,ability, defendAbilityStack, index);
	}
	
	
	protected virtual string Ability(scr_entity host, Array<scr_entity> target, Array<scr_ability> attackAbilityStack, int index)
	{
		return "";
	}
	
	
	protected virtual string AbilityReact(scr_entity host, scr_ability ability, Array<scr_ability> defendAbilityStack, int index)
	{
		return "";
	}

	public virtual void ResetMutators()
	{
		
	}

	public void DecrementCooldown()
	{
		cooldownCount--;
		cooldownCount = Mathf.Clamp(0, cooldownCount, Cooldown);
	}
}
