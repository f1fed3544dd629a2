/*
 * Drives the overworld player. Each physics frame it reads one direction key and steps a tile, and
 * each frame it rewrites the HUD labels. When an area in the Enemy group touches it, it stores
 * that enemy in scr_globals, turns off its camera and adds the fight scene under
 * scr_globals.rootNode. FightActive then blocks both movement and a second fight.
 */
using Godot;

public partial class scr_player_overworld : scr_entity
{
	[Export] public int Turns { get; set; } = 20;
	[Export] public int Balance { get; set; } = 20;
	[Export] public scr_turn_ui turnUI;
	public bool FightActive;
	public bool playerTurn = true;
	public scr_inventory Inventory;

	public override void _Ready()
	{
		scr_globals.player = this;
		GetNode<Area2D>("Area2D").AreaEntered += Area_AreaEntered;
	}

	public override void _Process(double delta)
	{
		UpdatePlayerGui();
	}

	public override void _PhysicsProcess(double delta)
	{
		if (!playerTurn || FightActive || scr_globals.IsInventoryOpen || scr_globals.IsShopOpen)
		{
			return;
		}

		// The else-if chain allows at most one step per frame; with several keys pressed, up wins,
		// then down, left and right.
		if (Input.IsActionJustPressed("ui_up")) Step(Vector2.Up);
		else if (Input.IsActionJustPressed("ui_down")) Step(Vector2.Down);
		else if (Input.IsActionJustPressed("ui_left")) Step(Vector2.Left);
		else if (Input.IsActionJustPressed("ui_right")) Step(Vector2.Right);
	}

	public void UpdatePlayerGui()
	{
		GetNode<Label>("HUD/Health").Text = "Health: " + Health + "/" + MaxHealth;
		GetNode<Label>("HUD/Scrap").Text = "Scrap: " + Balance;
		GetNode<Label>("HUD/Turns").Text = "Turns: " + Turns;
	}

	// Touching an enemy starts the turn-based fight with it
	private void Area_AreaEntered(Area2D area)
	{
		if (FightActive || !area.IsInGroup("Enemy"))
		{
			return;
		}

		scr_globals.collidedEnemy = area.GetParent() as scr_enemy;
		FightActive = true;
		GetNode<Camera2D>("Camera2D").Enabled = false;
		scr_globals.rootNode.AddChild(ResourceLoader.Load<PackedScene>("res://Scenes/Combat/sce_turnbased_fight.tscn").Instantiate());
	}
}
