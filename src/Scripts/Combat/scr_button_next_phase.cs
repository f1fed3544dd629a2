/*
 * Advances the exported fight to its next phase when pressed.
 */
using Godot;

public partial class scr_button_next_phase : Button {
	[Export] private scr_turnbased_fight fight;
	
	public override void _Pressed() {
		this.fight.NextPhase();
	}
}
