/*
 * A coffee machine that fades its label in while a node in the "Player" group is inside its
 * Area2D, and out when it leaves. Pressing "E" there breaks it once: it turns off the player's
 * camera and adds a tower scene at the camera's target position under the global root node. After
 * that, `broken` stops every handler.
 */
using Godot;

public partial class scr_coffee_machine : Node2D
{
	Label label;
	bool broken;
	bool playerInside;

	scr_player_overworld player;

	public override void _Ready()
	{
		if (broken)
		{
			return;
		}

		Area2D hitbox = GetNode<Area2D>("Area2D");
		label = GetNode<Label>("Label");

		hitbox.AreaEntered += Area_AreaEntered;
		hitbox.AreaExited += Area_AreaExited;

		// The label starts fully transparent (alpha 00), so it is only seen after a fade-in.
		label.Modulate = new Color("ffffff00");
	}

	private void Area_AreaExited(Area2D area)
	{
		if (broken)
		{
			return;
		}
		if (!area.IsInGroup("Player"))
		{
			return;
		}

		playerInside = false;
		CreateTween().TweenProperty(label, "modulate", new Color("ffffff00"), 0.3f);
	}

	private void Area_AreaEntered(Area2D area)
	{
		if (broken)
		{
			return;
		}
		if (!area.IsInGroup("Player"))
		{
			return;
		}

		playerInside = true;
		// `_Input` uses this cached player, so the entering area's parent must be a
		// `scr_player_overworld`.
		player = area.GetParent() as scr_player_overworld;
		CreateTween().TweenProperty(label, "modulate", new Color("ffffffff"), 0.3f);
	}

	public override void _Input(InputEvent @event)
	{
		if (!playerInside)
		{
			return;
		}
		if (broken)
		{
			return;
		}

		if (!@event.IsActionPressed("E"))
		{
			return;
		}

		// Set first, so further presses cannot spawn a second tower.
		broken = true;

		Camera2D camera = player.GetNode<Camera2D>("Camera2D");
		camera.Enabled = false;

		scr_tower inst = ResourceLoader.Load<PackedScene>("res://Scenes/RandomEvents/sce_tower.tscn").Instantiate() as scr_tower;
		inst.GlobalPosition = camera.GetTargetPosition();
		inst.player = player;
		scr_globals.rootNode.AddChild(inst);

		CreateTween().TweenProperty(label, "modulate", new Color("ffffff00"), 0.3f);
	}
}
