/*
 * Walks the menus and level flow through clicks, key presses and emitted body signals, checking
 * which screens sit under GameRoot after each step. Later tests cover the turn counter, whose HUD
 * label and marks update a short wait after the turn value changes. They also cover the game-over
 * and game-won screens that follow from setting the global flags.
 */
using System.Linq;
using Godot;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void TheStartShowsTheMainMenuAndQuitEndsTheRun()
	{
		// At the start GameRoot holds only the main menu.
		Assert.Single(game.Node("GameRoot").GetChildren());
		Assert.NotNull(game.Node("GameRoot/MainMenu/Play"));
		game.Click("GameRoot/MainMenu/Quit");
		Assert.True(game.Tree.QuitRequested);
	}

	[Fact]
	public void TheOptionsSliderShowsItsValueAndBackReturnsToTheMainMenu()
	{
		game.Click("GameRoot/MainMenu/Options");
		game.Slide("GameRoot/OptionsMenu/Volume/HSlider", 42);
		Assert.Equal("42", Text("GameRoot/OptionsMenu/Volume/Label"));
		game.Click("GameRoot/OptionsMenu/Back");
		Assert.NotNull(game.Node("GameRoot/MainMenu"));
		Assert.Null(game.Node("GameRoot/OptionsMenu"));
	}

	[Fact]
	public void TheTutorialShowsEachHintInItsAreaAndItsExitReturnsToTheMainMenu()
	{
		game.Click("GameRoot/MainMenu/Tutorial");
		const string tutorial = "GameRoot/SceLevel/SceLevelTutorial";
		for (int i = 1; i <= 5; i++)
		{
			game.Emit($"{tutorial}/Hint{i}/Area2D", "body_entered", tutorial + "/playerBody");
			Assert.True(game.Node<Node2D>($"{tutorial}/Hint{i}").Visible);
			game.Emit($"{tutorial}/Hint{i}/Area2D", "body_exited", tutorial + "/playerBody");
			Assert.False(game.Node<Node2D>($"{tutorial}/Hint{i}").Visible);
		}
		game.Emit(tutorial + "/ExitArea", "body_entered", tutorial + "/playerBody");
		game.Press("E");
		Assert.NotNull(game.Node("GameRoot/MainMenu"));

		StartLevel();
		// After the tutorial, level 1 uses the same player object that scr_globals holds.
		Assert.Same(Player, game.Node(PlayerPath));
	}

	[Fact]
	public void PlayShowsTheSelectableLevelAndLevelOnePutsEveryoneOnTheirSpawns()
	{
		game.Click("GameRoot/MainMenu/Play");
		Assert.True(game.Node<Line2D>("GameRoot/LevelSelect/Line1").Visible);
		Assert.False(game.Node<Line2D>("GameRoot/LevelSelect/Line2").Visible);

		game.Click("GameRoot/LevelSelect/Level1");
		Assert.Equal(game.Node<Node2D>(Level + "/PlayerSpawn").GlobalPosition, Player.GlobalPosition);
		Assert.Equal(game.Node<Node2D>(Level + "/EnemySpawn1").GlobalPosition, Enemies[0].GlobalPosition);
		Assert.Equal(game.Node<Node2D>(Level + "/EnemySpawn2").GlobalPosition, Enemies[1].GlobalPosition);
	}

	[Fact]
	public void TheTurnDecreaseRoomCostsOneTurn()
	{
		StartLevel();
		Enter(Level + "/TurnDecreaseRoom/Area2D");
		// Entering the room takes the turns from 20 to 19; the label and the visible marks catch
		// up after the short wait.
		Assert.Equal(19, Player.Turns);
		game.Wait(0.1);
		Assert.Equal("Turns: 19", Text(PlayerPath + "/HUD/Turns"));
		Assert.Equal(19, Player.turnUI.GetChildren().Count(mark => ((CanvasItem)mark).Visible));
	}

	[Fact]
	public void TheExitReturnsToTheLevelSelectWithTheTurnsBack()
	{
		StartLevel();
		Player.Turns = 5;
		// Five turns and fifteen hidden marks are set by hand so that the exit has something to
		// restore.
		Player.turnUI.UpdateTurnUIInactive(15);
		Enter(Level + "/ExitArea");
		Assert.True(game.Node<ColorRect>(Level + "/ExitArea/ColorRect").Visible);
		game.Press("E");
		game.Wait(0.1);
		Assert.NotNull(game.Node("GameRoot/LevelSelect"));
		Assert.Null(game.Node("GameRoot/SceLevel"));
		// Leaving resets both the turns and the visible marks to 20.
		Assert.Equal(20, Player.Turns);
		Assert.Equal(20, Player.turnUI.GetChildren().Count(mark => ((CanvasItem)mark).Visible));
	}

	[Theory]
	[InlineData(true, "GameOver")]
	[InlineData(false, "GameWon")]
	public void TheEndOfARunShowsItsScreenWhoseButtonReturnsToTheMainMenu(bool lost, string screen)
	{
		StartLevel();
		var oldPlayer = Player;
		// Setting the flag is enough: within a tenth of a second the screen opens, both flags are
		// cleared and a new player scene instance is made.
		if (lost) scr_globals.gameOver = true; else scr_globals.gameWon = true;
		game.Wait(0.1);
		Assert.NotNull(game.Node("GameRoot/" + screen));
		Assert.False(scr_globals.gameOver || scr_globals.gameWon);
		Assert.NotSame(oldPlayer, scr_globals.playerSceneInstance);
		game.Click($"GameRoot/{screen}/MainMenu");
		Assert.NotNull(game.Node("GameRoot/MainMenu"));
	}
}
