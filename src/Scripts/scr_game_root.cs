/*
 * Every screen change goes through ShowScreen. Each frame it polls gameOver, then gameWon, and
 * clears the flag before ending the run, so a run ends only once.
 */
using Godot;

// The main scene: shows one screen at a time under it.
public partial class scr_game_root : Node
{
	public override void _Ready()
	{
		scr_globals.rootNode = this;
		NewPlayer();
		scr_globals.levelSelectSceneInstance = scr_globals.levelSelectScene.Instantiate();
		ShowMainMenu();
	}

	public override void _Process(double delta)
	{
		if (scr_globals.gameOver)
		{
			scr_globals.gameOver = false;
			EndRun(scr_globals.gameOverSceneInstance);
		}
		else if (scr_globals.gameWon)
		{
			scr_globals.gameWon = false;
			EndRun(scr_globals.gameWonSceneInstance);
		}
	}

	public void ShowMainMenu()
	{
		ShowScreen(scr_globals.mainMenuSceneInstance);
	}

	public void ShowLevelSelect()
	{
		ShowScreen(scr_globals.levelSelectSceneInstance);
	}

	public void ShowOptionsMenu()
	{
		ShowScreen(scr_globals.optionsMenuSceneInstance);
	}

	public void StartLevel(PackedScene levelScene)
	{
		// The player instance may still hang under the previous level, and a Godot node can have
		// only one parent.
		scr_globals.playerSceneInstance.GetParent()?.RemoveChild(scr_globals.playerSceneInstance);
		scr_level level = new scr_level();
		level.Name = "SceLevel";
		level.level = levelScene;
		ShowScreen(level);
	}

	private void ShowScreen(Node screen)
	{
		// Children are only detached, not freed, so the cached menu instances can be shown again;
		// the level is freed in EndRun instead.
		foreach (Node child in GetChildren())
		{
			RemoveChild(child);
		}
		AddChild(screen);
	}

	// A run ends: its level goes, the screen shows, the next run gets a new player
	private void EndRun(Node screen)
	{
		GetNodeOrNull("SceLevel")?.QueueFree();
		ShowScreen(screen);
		NewPlayer();
	}

	private void NewPlayer()
	{
		scr_globals.playerSceneInstance = scr_globals.playerScene.Instantiate<CharacterBody2D>();
		scr_globals.playerSceneInstance.Name = "playerBody";
	}
}
