/*
 * Moves the enemy one tile toward the player each time canMove is set, and clears the flag at
 * once, so each setting gives a single step.
 */
using Godot;

public partial class scr_enemy : scr_entity
{
	public scr_player_overworld player;
	[Export] public bool chasePlayer = true;
	[Export] public int balanceDrop = 10;
	public bool canMove;

	public override void _PhysicsProcess(double delta)
	{
		if (!canMove)
		{
			return;
		}
		canMove = false;

		// One step toward the player, along the longer distance
		Vector2 distance = player.GlobalPosition - GlobalPosition;
		// A tie goes horizontal: a gap of (-3, 3) steps by (-1, 0).
		if (Mathf.Abs(distance.X) >= Mathf.Abs(distance.Y))
		{
			Step(new Vector2(Mathf.Sign(distance.X), 0));
		}
		else
		{
			Step(new Vector2(0, Mathf.Sign(distance.Y)));
		}
	}
}
