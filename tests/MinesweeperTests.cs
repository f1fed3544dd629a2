/*
 * Opens the minesweeper from the trashcan and clicks its tile panels by node path. The 16 tiles
 * hold 3 mines, so 13 are safe, and each safe tile is worth 2 scrap. The loot reaches the player's
 * balance, which starts at 20, only on cash-out or once every safe tile is found.
 */
using System.Linq;
using Godot;
using Xunit;

public class MinesweeperTests : GameTest
{
	private const string Board = "GameRoot/Minesweeper";

	private scr_minesweeper Open() => OpenEvent<scr_minesweeper>("Trashcan", "Minesweeper");

	private static scr_minesweeper_tile[] Tiles(scr_minesweeper board) => board.GetNode("Tiles").GetChildren().Cast<scr_minesweeper_tile>().ToArray();
	private void Click(scr_minesweeper_tile tile) => game.Click(PathOf(tile.panel));

	[Fact]
	public void TheTrashcanOpensTheMinesweeperOnce()
	{
		var board = Open();
		Assert.Equal(16, Tiles(board).Length);
		Assert.Equal(3, Tiles(board).Count(t => t.mine));
		Assert.All(Tiles(board), t => Assert.False(t.disabled));
		Assert.False(game.Node<Camera2D>(PlayerPath + "/Camera2D").Enabled);
		Assert.Same(board.GetNode("Camera2D"), scr_globals.currentCamera);
		// Pressing E again does not open a second board.
		game.Press("E");
		Assert.Single(game.Node("GameRoot").GetChildren().OfType<scr_minesweeper>());
	}

	[Fact]
	public void ASafeTileAddsItsWinOnce()
	{
		var board = Open();
		var safe = Tiles(board).First(t => !t.mine);
		Click(safe);
		Assert.Equal("+2", safe.GetNode<Label>("Panel/Label").Text);
		Assert.Equal(2, board.lootedScrab);
		// A second click on the same tile neither adds loot nor counts as a click.
		Click(safe);
		Assert.Equal(2, board.lootedScrab);
		Assert.Equal(1, board.clickCount);
	}

	[Fact]
	public void CashingOutPaysTheLoot()
	{
		var board = Open();
		foreach (var safe in Tiles(board).Where(t => !t.mine).Take(2)) Click(safe);
		game.Click(Board + "/CashOut");
		Assert.Null(game.Node(Board));
		// Two safe tiles loot 4, so 20 becomes 24, and the player's camera is back.
		Assert.Equal(24, Player.Balance);
		Assert.True(game.Node<Camera2D>(PlayerPath + "/Camera2D").Enabled);
	}

	[Fact]
	public void AMineRevealsTheBoardAndEndsWithoutPay()
	{
		var board = Open();
		Click(Tiles(board).First(t => !t.mine));
		Click(Tiles(board).First(t => t.mine));
		Assert.Equal(GameState.InActive, board.state);
		// Within a second the mines turn red while the board stays; by the third second the board
		// is removed and nothing is paid.
		game.Wait(1);
		Assert.All(Tiles(board).Where(t => t.mine), t => Assert.Equal(new Color("D93D3D"), new Color(t.panel.SelfModulate.R, t.panel.SelfModulate.G, t.panel.SelfModulate.B)));
		Assert.NotNull(game.Node(Board));
		game.Wait(2);
		Assert.Null(game.Node(Board));
		Assert.Equal(20, Player.Balance);
	}

	[Fact]
	public void FindingEverySafeTileEndsItWithTheLoot()
	{
		var board = Open();
		foreach (var safe in Tiles(board).Where(t => !t.mine)) Click(safe);
		Assert.Null(game.Node(Board));
		// 13 safe tiles at 2 each: 20 plus 26 makes 46, paid without a cash-out.
		Assert.Equal(20 + 13 * 2, Player.Balance);
	}
}
