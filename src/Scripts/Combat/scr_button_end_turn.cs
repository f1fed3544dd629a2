/*
 * Ends the player's turn in the exported fight when pressed.
 */
using Godot;

public partial class scr_button_end_turn : Button {
	[Export] private scr_turnbased_fight fight;
	
	public override void _Pressed() {
		this.fight.EndPlayerTurn();
	}
}
