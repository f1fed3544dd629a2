/*
 * Opens the tower from the coffee machine and climbs it by clicking tiles. Each of its 5 rows has
 * one walkable tile, and only the lowest open row takes clicks. A right tile lights up and opens
 * the row above; a wrong one reveals the rest and closes the tower with no pay.
 */
using System.Linq;
using Godot;
using Xunit;

public class TowerTests : GameTest
{
	private const string Tower = "GameRoot/Tower";

	private scr_tower Open() => OpenEvent<scr_tower>("CoffeeMachine", "Tower");

	// The rows of tiles, the bottom row first.
	private scr_tower_tile[][] Rows(scr_tower tower) => Enumerable.Reverse(tower.GetNode("PanelContainer/Rows").GetChildren())
		.Select(row => row.GetChildren().Cast<scr_tower_tile>().ToArray()).ToArray();

	private void Climb(scr_tower_tile[] row)
	{
		game.Click(PathOf(row.First(t => t.walkable)));
		// Waits out the climb before the next row can take a click.
		game.Wait(0.6);
	}

	[Fact]
	public void TheCoffeeMachineOpensTheTowerOnce()
	{
		var tower = Open();
		var rows = Rows(tower);
		Assert.Equal(5, rows.Length);
		Assert.All(rows, row => Assert.Single(row, t => t.walkable));
		Assert.All(rows[0], t => Assert.False(t.disabled));
		Assert.All(rows.Skip(1).SelectMany(r => r), t => Assert.True(t.disabled));
		Assert.False(game.Node<Camera2D>(PlayerPath + "/Camera2D").Enabled);
		game.Press("E");
		Assert.Single(game.Node("GameRoot").GetChildren().OfType<scr_tower>());
	}

	[Fact]
	public void TheWalkableTileLightsAndOpensTheRowAbove()
	{
		var tower = Open();
		var rows = Rows(tower);
		Climb(rows[0]);
		Assert.Equal(new Color("f09d51"), rows[0].First(t => t.walkable).SelfModulate);
		Assert.All(rows[0], t => Assert.True(t.disabled));
		Assert.All(rows[1], t => Assert.False(t.disabled));
		// One climb moves currentIndex to 2.
		Assert.Equal(2, tower.currentIndex);
	}

	[Fact]
	public void AWrongTileRevealsTheRowsAboveAndPaysNothing()
	{
		var tower = Open();
		var rows = Rows(tower);
		Climb(rows[0]);
		game.Click(PathOf(rows[1].First(t => !t.walkable)));
		game.Wait(1);
		// After a second the top row shows its walkable tile green and the others red, and within
		// three seconds the tower is gone with nothing paid.
		Assert.Equal(new Color("A5CF59"), rows[4].First(t => t.walkable).SelfModulate);
		Assert.Equal(new Color("D93D3D"), rows[4].First(t => !t.walkable).SelfModulate);
		Assert.NotNull(game.Node(Tower));
		game.Wait(2);
		Assert.Null(game.Node(Tower));
		Assert.Equal(20, Player.Balance);
		Assert.True(game.Node<Camera2D>(PlayerPath + "/Camera2D").Enabled);
	}

	[Fact]
	public void AtTheTopTheButtonPaysTheReward()
	{
		var tower = Open();
		foreach (var row in Rows(tower)) Climb(row);
		game.Wait(1);
		Assert.True(game.Node<Button>(Tower + "/Button").Visible);
		game.Click(Tower + "/Button");
		Assert.Null(game.Node(Tower));
		// Pressing the button at the top pays 30, so 20 becomes 50.
		Assert.Equal(50, Player.Balance);
	}
}
