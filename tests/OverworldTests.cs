/*
 * Checks overworld movement in 16-pixel steps, and that a fight with a met enemy stops both player
 * and enemy from moving while the level stays loaded.
 */
using Godot;
using Xunit;

public class OverworldTests : GameTest
{
	[Fact]
	public void AStepOfThePlayerIsFollowedByAStepOfEachChasingEnemy()
	{
		StartLevel();
		// With chasing turned off, the second enemy stays on its spawn while the first comes 16
		// pixels closer each step, from 64 to 48 to 32.
		Enemies[1].chasePlayer = false;
		var boss = game.Node<scr_enemy>(Level + "/BossEnemy");

		game.Press("ui_right");
		Assert.Equal(new Vector2(16, 0), Player.Position);
		game.Wait(0.1);
		Assert.Equal(new Vector2(48, 0), Enemies[0].Position);
		Assert.Equal(new Vector2(0, 64), Enemies[1].Position);
		Assert.Equal(new Vector2(160, 0), boss.Position);
		Assert.True(Player.playerTurn);

		game.Press("ui_down");
		game.Wait(0.1);
		Assert.Equal(new Vector2(16, 16), Player.Position);
		Assert.Equal(new Vector2(32, 0), Enemies[0].Position);
	}

	[Fact]
	public void MeetingAnEnemyStartsTheFightWithItAndHoldsTheTurns()
	{
		StartLevel();
		var enemy = Enemies[0];
		game.Emit(PlayerPath + "/Area2D", "area_entered", PathOf(enemy) + "/Sprite");

		Assert.Same(enemy, scr_globals.collidedEnemy);
		Assert.True(Player.FightActive);
		Assert.False(game.Node<Camera2D>(PlayerPath + "/Camera2D").Enabled);
		var fight = game.Node<scr_turnbased_fight>("GameRoot/TurnbasedFight");
		Assert.Same(enemy, fight.enemy);
		Assert.NotNull(game.Node("GameRoot/SceLevel"));

		game.Press("ui_right");
		game.Wait(0.1);
		// During the fight neither the player nor the enemy moves.
		Assert.Equal(Vector2.Zero, Player.Position);
		Assert.Equal(new Vector2(64, 0), enemy.Position);
	}
}
