/*
 * Opens the slot machine from the terminal and then reseeds Godot's random generator, so the spins
 * and picks that the asserts trace come out the same each run. A test either spins through the
 * slider and waits out the reels, or places symbols on the reels and calls FinishSpin to score a
 * chosen board. Counters are read from their labels, and when no games are left the machine closes
 * and pays the total win.
 */
using System.Linq;
using Godot;
using Godot.Collections;
using Xunit;

public class SlotMachineTests : GameTest
{
	private const string Machine = "GameRoot/SlotMachine";

	private scr_slot_machine OpenMachine()
	{
		var machine = OpenEvent<scr_slot_machine>("Terminal", "SlotMachine");
		// Seeding after the machine opens fixes what the spins draw: with seed 1 a spin wins 8.
		GD.Seed(1);
		return machine;
	}

	private scr_reel Reel(int n) => game.Node<scr_reel>(Machine + "/Panel/ReelContainer/Reel" + n);
	/// <summary>
	/// Only the first space-separated word is parsed, so any text after it is ignored; a label
	/// whose first word is not a number throws.
	/// </summary>
	private int Label(string path) => int.Parse(Text(Machine + "/" + path).Split(' ')[0]);
	private int TotalWin => Label("UI/VBoxContainer/HBoxContainer2/TotalWin");
	private int GamesLeft => Label("UI/VBoxContainer/HBoxContainer/FreeGamesLeft2");

	// Puts the rows' symbols (top row first, a word a reel) on the reels.
	private void SetReels(params string[] rows)
	{
		for (int reel = 0; reel < 5; reel++)
		{
			// Each reel keeps three symbols: index 2 takes the top row and index 0 the bottom.
			var symbols = Reel(reel + 1).Get("symbols").As<Array<scr_symbol>>();
			for (int row = 0; row < 3; row++)
			{
				// Copies of the named template are added under the reel's Symbols node before they
				// go into its list.
				var symbol = (scr_symbol)game.Node(Machine + "/SymbolTemplates/" + rows[row].Split(' ')[reel]).Duplicate();
				Reel(reel + 1).GetNode("Symbols").AddChild(symbol);
				symbols[2 - row] = symbol;
			}
		}
	}

	// Three stars on the reels: the spin wins 4 and the free-games picks open.
	private void OpenFreeGames(scr_slot_machine machine)
	{
		SetReels("Star Carrot Star Coffee Cherry", "Carrot Coffee Carrot Star Carrot", "Coffee Carrot Coffee Carrot Coffee");
		// Three stars score 4, and the 2.1-second wait lets the picks panel open.
		machine.FinishSpin();
		Assert.Equal(4, TotalWin);
		game.Wait(2.1);
	}

	[Fact]
	public void TheTerminalOpensTheSlotMachineWhereThePlayerLooksOnce()
	{
		var machine = OpenMachine();
		var camera = game.Node<Camera2D>(PlayerPath + "/Camera2D");
		Assert.Equal(camera.GetTargetPosition(), machine.GlobalPosition);
		Assert.False(camera.Enabled);
		Assert.Same(machine.GetNode("Camera2D"), scr_globals.currentCamera);
		game.Press("E");
		Assert.Single(game.Node("GameRoot").GetChildren().OfType<scr_slot_machine>());
	}

	[Fact]
	public void ASpinRunsTheReelsAndStopsThemInTurn()
	{
		OpenMachine();
		game.Click(Machine + "/SpinSlider/Panel");
		// Spinning disables the slider and takes a game, from 5 to 4.
		Assert.True(game.Node<scr_spin_slider>(Machine + "/SpinSlider/Panel").disabled);
		Assert.Equal(4, GamesLeft);
		// The reels stop in turn: after 1.1 seconds the first has stopped and the fifth still
		// spins, and all have stopped within about six seconds.
		game.Wait(1.1);
		Assert.False(Reel(1).IsSpinning);
		Assert.True(Reel(5).IsSpinning);
		game.Wait(5);
		Assert.All(Enumerable.Range(1, 5), n => Assert.False(Reel(n).IsSpinning));
		Assert.Equal(8, TotalWin);
		Assert.All(Enumerable.Range(1, 5), n => Assert.Equal(3, Reel(n).GetShowingSymbols().Count));
		Assert.False(game.Node<scr_spin_slider>(Machine + "/SpinSlider/Panel").disabled);
	}

	[Theory]
	[InlineData("Cherry Cherry Cherry Carrot Coffee", 2)]
	[InlineData("Wild Carrot Carrot Carrot Carrot", 16)]
	[InlineData("Cherry Carrot Cherry Coffee Cherry", 0)]
	public void ALineOfOneSymbolOrWildWinsItsMultiplier(string topRow, int win)
	{
		OpenMachine();
		// Only the top row changes between cases: three cherries win 2, a wild with four carrots
		// wins 16, and a broken line wins nothing.
		SetReels(topRow, "Carrot Coffee Carrot Coffee Carrot", "Coffee Carrot Coffee Carrot Coffee");
		game.Node<scr_slot_machine>(Machine).FinishSpin();
		Assert.Equal(win, TotalWin);
		// The symbols' textures dim, a line's light up again
		game.Wait(0.3);
		var topLeft = Reel(1).GetShowingSymbols()[0];
		Assert.Equal(1, topLeft.Modulate.A);
		// After a spin the textures dim to 0.3 alpha and those on a winning line return to 1,
		// while the symbol node itself stays opaque.
		Assert.Equal(win > 0 ? 1 : 0.3f, topLeft.symbolTexture.Modulate.A, 0.01f);
	}

	[Fact]
	public void ThreeStarsOpenTheFreeGamesWhosePicksPayScrapOrSpins()
	{
		var machine = OpenMachine();
		OpenFreeGames(machine);
		Assert.True(game.Node<CanvasItem>(Machine + "/FreeGamesPanel").Visible);
		Assert.Equal(3, Label("FreeGamesPanel/PicksLeft"));

		for (int pick = 1; pick <= 3; pick++)
		{
			game.Click(Machine + "/FreeGamesPanel/Picks/Pick" + pick);
			Assert.True(game.Node<BaseButton>(Machine + "/FreeGamesPanel/Picks/Pick" + pick).Disabled);
			Assert.Equal(3 - pick, Label("FreeGamesPanel/PicksLeft"));
		}
		var picked = Enumerable.Range(1, 3).Select(pick => Text(Machine + "/FreeGamesPanel/Picks/Pick" + pick + "/Label")).ToList();
		// Scrap picks are plain numbers summed into Multiplier, and spin picks end in FG and are
		// summed into FreeGames.
		Assert.Equal(picked.Where(t => !t.EndsWith("FG")).Sum(int.Parse), Label("FreeGamesPanel/Multiplier"));
		Assert.Equal(picked.Where(t => t.EndsWith("FG")).Sum(t => int.Parse(t.Replace("FG", ""))), Label("FreeGamesPanel/FreeGames"));
		int wonScrap = Label("FreeGamesPanel/Multiplier"), wonSpins = Label("FreeGamesPanel/FreeGames");
		Assert.True(wonSpins > 0);
		game.Wait(3.2);
		Assert.False(game.Node<CanvasItem>(Machine + "/FreeGamesPanel").Visible);
		// The won spins add to the 5 games left, and the picked scrap adds to the star win of 4.
		Assert.Equal(5 + wonSpins, GamesLeft);
		Assert.Equal(4 + wonScrap, TotalWin);

		game.Click(Machine + "/SpinSlider/Panel");
		Assert.Equal(4 + wonSpins, GamesLeft);
		// A free spin still takes a game, and its reels cannot stagger.
		Assert.All(Enumerable.Range(1, 5), n => Assert.False(Reel(n).canStagger));
	}

	[Fact]
	public void WhenTheGamesRunOutTheMachineClosesAndPaysTheTotalWin()
	{
		var machine = OpenMachine();
		game.Node<Label>(Machine + "/UI/VBoxContainer/HBoxContainer/FreeGamesLeft2").Text = "1";
		game.Node<Label>(Machine + "/UI/VBoxContainer/HBoxContainer2/TotalWin").Text = "7";
		// The labels are set to one game left and 7 won, so the last spin's 8 makes a total of 15
		// and a balance of 20 plus 15.
		game.Click(Machine + "/SpinSlider/Panel");
		game.Wait(8);
		Assert.Null(game.Node(Machine));
		Assert.True(game.Node<Camera2D>(PlayerPath + "/Camera2D").Enabled);
		Assert.Same(game.Node(PlayerPath + "/Camera2D"), scr_globals.currentCamera);
		Assert.Equal(15, machine.GetNode<Label>("UI/VBoxContainer/HBoxContainer2/TotalWin").Text.ToInt());
		Assert.Equal(20 + 15, Player.Balance);
	}

	[Fact]
	public void WhenTheLastGamesPicksWinNoSpinsTheMachineClosesAndPaysTheTotalWin()
	{
		var machine = OpenMachine();
		// With no games left, only spins won from the picks could keep the machine open.
		game.Node<Label>(Machine + "/UI/VBoxContainer/HBoxContainer/FreeGamesLeft2").Text = "0";
		OpenFreeGames(machine);
		GD.Seed(2); // the three picks pay scrap
		for (int pick = 1; pick <= 3; pick++) game.Click(Machine + "/FreeGamesPanel/Picks/Pick" + pick);
		Assert.Equal(0, Label("FreeGamesPanel/FreeGames"));
		int totalWin = 4 + Label("FreeGamesPanel/Multiplier");
		game.Wait(3.2);
		Assert.Null(game.Node(Machine));
		Assert.True(game.Node<Camera2D>(PlayerPath + "/Camera2D").Enabled);
		// The balance gains the star win of 4 plus the picked scrap.
		Assert.Equal(20 + totalWin, Player.Balance);
	}
}
