/*
 * Checks each ability's numbers by calling Cast and React directly on a player with 50 of 100
 * health, 10 damage and 3 defense, and on an enemy with 100 health. xUnit builds a new instance
 * for each test, so every test starts from these fields unchanged. Abilities are made with their
 * exported values set by name, and each cast is given the abilities slotted that turn, so effects
 * on the following ability can be checked.
 */
using Godot;
using Godot.Collections;
using Xunit;

// Each ability's rule, through Cast and React as the fight calls them.
public class AbilityTests
{
	private readonly scr_player_overworld player = new scr_player_overworld { MaxHealth = 100, Health = 50, DefaultAttackDamage = 10, Defense = 3 };
	private readonly scr_enemy enemy = new scr_enemy { MaxHealth = 100, Health = 100, DefaultAttackDamage = 8 };

	/// <summary>
	/// The exported fields are set through Set by their script names, as the scenes do; every
	/// ability here gets a cooldown of 2 turns.
	/// </summary>
	private static T Ability<T>(int turnCost = 1) where T : scr_ability, new()
	{
		var ability = new T();
		ability.Set("turnCost", turnCost);
		ability.Set("cooldown", 2);
		return ability;
	}

	/// <summary>
	/// The ability's place in the stack is its index there, so an ability that acts on the next one
	/// sees the ability listed after it.
	/// </summary>
	private string Cast(scr_ability ability, params scr_ability[] stack) =>
		ability.Cast(player, new Array<scr_entity> { enemy }, new Array<scr_ability>(stack), System.Array.IndexOf(stack, ability));

	[Fact]
	public void BasicStrikeHitsForTheDamageAndItsMutatorsAtLeastOne()
	{
		var strike = Ability<scr_ability_basic_strike>();
		Assert.Equal("- 10 Health", Cast(strike, strike));
		Assert.Equal(90, enemy.Health);
		Assert.Equal(2, strike.CooldownCount);
		// 10 damage minus 20 is -10, which the strike raises to 1, so the enemy goes from 90 to
		// 89.
		strike.additionalDamage = -20;
		Assert.Equal("- 1 Health", Cast(strike, strike));
		Assert.Equal(89, enemy.Health);
		strike.ResetMutators();
		// With two targets the strike gives an empty text and leaves the enemy's health as it was.
		Assert.Equal("", strike.Cast(player, new Array<scr_entity> { enemy, player }, new Array<scr_ability> { strike }, 0));
		Assert.Equal(89, enemy.Health);
	}

	[Fact]
	public void BasicGuardBlocksTheDefenseFromABasicStrikeOnly()
	{
		var guard = Ability<scr_ability_basic_guard>();
		var strike = Ability<scr_ability_basic_strike>();
		Assert.Equal("3 damage blocked", guard.React(player, strike, new Array<scr_ability> { guard }, 0));
		// The guard lowers the incoming strike's damage by the player's defense of 3, while an
		// All-In Blast is left alone.
		Assert.Equal(-3, strike.additionalDamage);
		Assert.Equal("", guard.React(player, Ability<scr_ability_all_in_blast>(), new Array<scr_ability> { guard }, 0));
	}

	[Fact]
	public void AllInBlastHitsForThreeTimesTheDamage()
	{
		var blast = Ability<scr_ability_all_in_blast>();
		Assert.Equal("- 30 Health", Cast(blast, blast));
		Assert.Equal(70, enemy.Health);
	}

	[Fact]
	public void CaffeineShieldBlocksTheDefenseForEachTurnTheStrikeCost()
	{
		var shield = Ability<scr_ability_caffeine_shield>();
		var strike = Ability<scr_ability_basic_strike>(turnCost: 2);
		Assert.Equal("3 damage blocked", shield.React(player, strike, new Array<scr_ability> { shield }, 0));
		// The damage blocked is defense 3 times the strike's 2 turns, giving -6, though the text
		// still names 3.
		Assert.Equal(-6, strike.additionalDamage);
	}

	[Fact]
	public void CoffeeBreakHealsHalfTheDamageUpToTheMaximum()
	{
		var coffee = Ability<scr_ability_coffee_break>();
		// Half of the 10 damage is 5, so 50 becomes 55; from 98 the heal stops at the maximum of
		// 100.
		Assert.Equal("+ 5 Health", Cast(coffee, coffee));
		Assert.Equal(55, player.Health);
		player.Health = 98;
		Cast(coffee, coffee);
		Assert.Equal(100, player.Health);
	}

	[Fact]
	public void PrecisionBetStrengthensOnlyAFollowingBasicStrike()
	{
		var bet = Ability<scr_ability_precision_bet>();
		var strike = Ability<scr_ability_basic_strike>();
		var blast = Ability<scr_ability_all_in_blast>();
		// With nothing after it the bet does nothing; half of 10 is the 5 added to a following
		// strike.
		Assert.Equal("", Cast(bet, bet));
		Assert.Equal("+5 damage for next attack", Cast(bet, bet, strike));
		Assert.Equal(5, strike.additionalDamage);
		Cast(bet, bet, blast);
		Assert.Equal(0, blast.additionalDamage);
		// The strike still carries the 5 from the earlier bet, so it deals 10 + 5 = 15.
		Assert.Equal("- 15 Health", Cast(strike, bet, strike));
	}

	[Fact]
	public void RiskyInvestmentStrengthensTheNextAttackForSomeHealth()
	{
		var risky = Ability<scr_ability_risky_investment>();
		var blast = Ability<scr_ability_all_in_blast>();
		Assert.Equal("Next attack deals 5 more damage", Cast(risky, risky, blast));
		Assert.Equal(5, blast.additionalDamage);
		// The boost costs the player 5 health, 50 to 45; when the next ability is a Coffee Break
		// nothing is taken.
		Assert.Equal(45, player.Health);
		Cast(risky, risky, Ability<scr_ability_coffee_break>());
		Assert.Equal(45, player.Health);
	}
}
