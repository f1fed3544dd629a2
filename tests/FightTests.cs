/*
 * Plays the turn-based fight through the game's own scenes. Each test starts a fight, drags
 * abilities from a phase's list into its slots, moves on with the next-phase control, and then
 * reads stats, effect labels and the scenes left in the tree. Scene paths, the player and the
 * starting helpers come from GameTest. The turn runs from its start through choosing attack and
 * defense abilities, the player's attack and the enemy's attack, to the end of the turn.
 */
using System.Linq;
using Godot;
using Xunit;

public class FightTests : GameTest
{
	/// <summary>
	/// The enemy being fought, as the global holds it; StartFight("BossEnemy") makes it the boss.
	/// </summary>
	private scr_enemy Enemy => scr_globals.collidedEnemy;

	/// <summary>
	/// Asserts that the drop was taken, for slots that must fill; tests of a refused drop call
	/// game.Drag without this.
	/// </summary>
	private void Slot(string phase, string ability, int slot) => Assert.True(game.Drag(Ability(phase, ability), Slot(phase, slot)));

	// Through the attack phase: the slotted attack abilities are cast.
	private void Attack(params string[] abilities)
	{
		// The first call leaves the start phase, in which a drop is refused; the second ends the
		// attack choice, after which the player's attack plays out.
		NextPhase();
		for (int i = 0; i < abilities.Length; i++) Slot(AttackPhase, abilities[i], i + 1);
		NextPhase();
		NextPhase(6);
	}

	[Fact]
	public void TheFightStartsWithTheAbilitiesAndStatsOfBothSides()
	{
		StartFight();
		Assert.False(game.Node<AudioStreamPlayer>(Level + "/LevelBackgroundMusic").Playing);
		Assert.True(game.Node<AudioStreamPlayer>("GameRoot/TurnbasedFight/backgroundMusicTurnbasedFight").Playing);
		Assert.Equal(new[] { "Basic Strike", "All-In Blast", "Precision Bet", "Risky Investment", "Coffee Break" },
			game.Node(AttackPhase + "/Panel1/ScrollContainer/PlayerAbilities").GetChildren().Select(t => ((scr_ability_drag_target)t).Ability.AbilityName));
		Assert.Equal(new[] { "Basic Guard", "Caffeine Shield" },
			game.Node(DefensePhase + "/Panel1/ScrollContainer/PlayerAbilities").GetChildren().Select(t => ((scr_ability_drag_target)t).Ability.AbilityName));
		Assert.Equal("Scratch", ((scr_ability_drag_target)game.Node(Fight + "/EnemyUI/EnemyAbilities").GetChild(0)).Ability.AbilityName);
		Assert.Equal("Health: 100", Text(Fight + "/PlayerUI/Stats/Health"));
		Assert.Equal("Turns: 20", Text(Fight + "/PlayerUI/Stats/Turns"));
		Assert.Equal("Health: 30", Text(Fight + "/EnemyUI/Stats/Health"));
		Assert.Equal("Damage: 8", Text(Fight + "/EnemyUI/Stats/Damage"));
	}

	[Fact]
	public void SlottingAnAbilitySpendsItsTurnsOnlyWhenTheyAreThereAndTheSlotIsFree()
	{
		StartFight();
		// Still in the start phase, so the drop fails.
		Assert.False(game.Drag(Ability(AttackPhase, "Basic Strike"), Slot(AttackPhase, 1)));
		NextPhase();
		Slot(AttackPhase, "All-In Blast", 1);
		// All-In Blast costs 3 turns, so 20 - 3 = 17, shown both in the fight stats and in the
		// HUD.
		Assert.Equal(17, Player.Turns);
		Assert.Equal("Turns: 17", Text(Fight + "/PlayerUI/Stats/Turns"));
		Assert.Equal("Turns: 17", Text(PlayerPath + "/HUD/Turns"));

		// Slot 1 is taken, so the strike stays out and no turn is spent.
		game.Drag(Ability(AttackPhase, "Basic Strike"), Slot(AttackPhase, 1));
		Assert.Equal(17, Player.Turns);
		Assert.Single(game.Node(Slot(AttackPhase, 1)).GetChildren());

		// With 1 turn left, Risky Investment's cost of 2 is too much and its slot stays empty.
		Player.Turns = 1;
		game.Drag(Ability(AttackPhase, "Risky Investment"), Slot(AttackPhase, 2));
		Assert.Equal(1, Player.Turns);
		Assert.Empty(game.Node(Slot(AttackPhase, 2)).GetChildren());

		// Dropping the blast back on its list returns its 3 turns (1 + 3 = 4), and the list holds
		// all five attack abilities again.
		game.Drag(Ability(AttackPhase, "All-In Blast"), AttackPhase + "/Panel1/ScrollContainer");
		Assert.Equal(4, Player.Turns);
		Assert.Equal(5, game.Node(AttackPhase + "/Panel1/ScrollContainer/PlayerAbilities").GetChildCount());
	}

	[Fact]
	public void DroppingAnAbilityOnTheDescriptionShowsIt()
	{
		StartFight();
		game.Drag(Ability(AttackPhase, "All-In Blast"), Fight + "/AbilityDescription");
		Assert.Equal("All-In Blast", Text(Fight + "/AbilityDescription/Name"));
		Assert.Equal("Hits the enemy for three times your damage.", game.Node<RichTextLabel>(Fight + "/AbilityDescription/Description").Text);
		Assert.Equal("3", Text(Fight + "/AbilityDescription/Turns"));
		// A count of 0 for an ability not yet cast, next to the cooldown of 2 set in the scene.
		Assert.Equal("0", Text(Fight + "/AbilityDescription/CooldownCount"));
		Assert.Equal("2", Text(Fight + "/AbilityDescription/Cooldown"));
		Assert.False(game.Node<CanvasItem>(Fight + "/DragPreview").Visible);
	}

	[Fact]
	public void ThePlayersAttackCastsTheSlottedAbilitiesInOrder()
	{
		StartFight();
		Attack("Precision Bet", "Basic Strike");
		// Precision Bet adds 5 to the strike, so the enemy's 30 health falls by 15.
		Assert.Equal(15, Enemy.Health);
		Assert.Equal("Health: 15", Text(Fight + "/EnemyUI/Stats/Health"));
		Assert.Equal(new[] { "+5 damage for next attack", "- 15 Health" },
			game.Node(Fight + "/VBoxContainer/PlayerAttack/Panel").GetChildren().OfType<scr_ability_effect_label>().Select(l => l.Text));
		Assert.True(game.Node<Label>(Fight + "/VBoxContainer/PlayerAttack/Panel/FinishedLabel").Visible);
	}

	[Fact]
	public void TheEnemyHitsAfterThePlayersDefenseReacts()
	{
		StartFight();
		NextPhase();
		NextPhase();
		Slot(DefensePhase, "Basic Guard", 1);
		NextPhase();
		NextPhase(7);
		// Basic Guard takes 3 off the enemy's 8 damage, so 5 is lost from 100.
		Assert.Equal(95, Player.Health);
		Assert.Equal(new[] { "3 damage blocked", "- 5 Health" },
			game.Node(Fight + "/VBoxContainer/EnemyAttack/Panel").GetChildren().OfType<scr_ability_effect_label>().Select(l => l.Text));
	}

	[Fact]
	public void AnEnemyWithoutAbilitiesEndsTheDefensePhaseWithNoHit()
	{
		StartLevel();
		// Removing the enemy's Abilities node before the player's area meets its sprite starts a
		// fight against an enemy with nothing to cast.
		var abilities = game.Node(Level + "/Enemy/Abilities");
		abilities.GetParent().RemoveChild(abilities);
		game.Emit(PlayerPath + "/Area2D", "area_entered", Level + "/Enemy/Sprite");
		NextPhase();
		NextPhase();
		NextPhase();
		NextPhase(7);
		Assert.True(game.Node<CanvasItem>(Fight + "/VBoxContainer/EnemyAttack/Panel/FinishedLabel").Visible);
		Assert.True(game.Node<CanvasItem>(Fight + "/NextPhase").Visible);
		Assert.Equal(100, Player.Health);
	}

	[Fact]
	public void EndTurnStartsANewTurnAndACastAbilityWaitsForItsCooldown()
	{
		StartFight();
		for (int turn = 1; turn <= 3; turn++)
		{
			string risky = Ability(AttackPhase, "Risky Investment");
			var target = game.Node<scr_ability_drag_target>(risky);
			// Risky Investment is cast on turn 1, and on turn 2 only it is dimmed to half alpha
			// and cannot be dragged.
			Assert.Equal(turn != 2, target.Draggable);
			Assert.Equal(turn == 2 ? 0.5f : 1f, target.Modulate.A);
			if (turn == 1) Attack("Risky Investment");
			else Attack();
			NextPhase(7);
			NextPhase();
			game.Click(Fight + "/VBoxContainer/EndTurn/Panel/EndTurnButton");
			Assert.Empty(game.Node(Slot(AttackPhase, 1)).GetChildren());
		}
		// Only the first turn's Risky Investment spent turns (20 - 2 = 18), so ending a turn does
		// not refill them.
		Assert.Equal(18, Player.Turns);
	}

	[Fact]
	public void AnEnemyAtNoHealthLeavesTheLevelAndPaysItsScrap()
	{
		StartFight();
		var enemy = Enemy;
		// One point of health, so a single Basic Strike is enough to defeat the enemy.
		enemy.Health = 1;
		Attack("Basic Strike");
		Assert.Null(game.Node("GameRoot/TurnbasedFight"));
		Assert.DoesNotContain(enemy, Enemies);
		// The player's balance is expected at 30 once the defeated enemy's drop is paid.
		Assert.Equal(30, Player.Balance);
		Assert.False(Player.FightActive);
		Assert.True(game.Node<Camera2D>(PlayerPath + "/Camera2D").Enabled);
		Assert.True(game.Node<AudioStreamPlayer>(Level + "/LevelBackgroundMusic").Playing);
	}

	[Fact]
	public void TheBossAtNoHealthWinsTheGame()
	{
		StartFight("BossEnemy");
		Enemy.Health = 1;
		Attack("Basic Strike");
		Assert.NotNull(game.Node("GameRoot/GameWon"));
	}

	[Fact]
	public void ThePlayerAtNoHealthLosesTheGame()
	{
		StartFight();
		// With 1 health and no defense slotted, the enemy's hit ends the game for the player.
		Player.Health = 1;
		NextPhase();
		NextPhase();
		NextPhase();
		NextPhase(7);
		Assert.NotNull(game.Node("GameRoot/GameOver"));
	}

	[Fact]
	public void ThePlayerOutOfTurnsAfterTheAttackLosesTheGame()
	{
		StartFight();
		// The strike's cost of 1 turn leaves 0 after the attack.
		Player.Turns = 1;
		Attack("Basic Strike");
		Assert.NotNull(game.Node("GameRoot/GameOver"));
	}

	[Fact]
	public void TheInventoryButtonOpensTheInventoryAndIClosesIt()
	{
		StartFight();
		game.Click(Fight + "/InventoryButton");
		Assert.True(scr_globals.IsInventoryOpen);
		Assert.True(game.Tree.Paused);
		Assert.False(game.Node<CanvasItem>(Fight).Visible);
		game.Press("i");
		Assert.False(scr_globals.IsInventoryOpen);
		Assert.False(game.Tree.Paused);
		Assert.True(game.Node<CanvasItem>(Fight).Visible);
	}
}
