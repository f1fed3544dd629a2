/*
 * Takes one turn from a Player-group body passed in, then refreshes that body's turn display.
 */
using Godot;

public partial class scr_turn_decrease_room : Node2D
{
	public void _on_body_entered_turn_loss(Node2D body)
	{
		if (body.IsInGroup("Player"))
		{
			scr_player_overworld playerScript = body as scr_player_overworld;
			playerScript.Turns--;
			playerScript.turnUI.UpdateTurnUIInactive();
		}
	}
}
