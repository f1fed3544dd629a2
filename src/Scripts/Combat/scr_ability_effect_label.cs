/*
 * Shows a label that starts at the fight's EffectLabelPosition marker, rises 250 pixels over 4.5
 * seconds, then frees itself.
 */
using Godot;

public partial class scr_ability_effect_label : Label {
	
	private Vector2 velocity;
	public scr_turnbased_fight fight;
	
	/// <summary>
	/// The fight field must be set before the label enters the tree, because this reads a node from
	/// it.
	/// </summary>
	public override void _Ready() {
		LayoutMode = 1;
		AnchorsPreset = (int)LayoutPreset.Center;
		var effectLabelPosition = fight.GetNode<Node2D>("Background/VBoxContainer/PlayerAttack/Panel/EffectLabelPosition");
		Position = effectLabelPosition.Position;
		// Shifts left by half the width so the text is centered on the marker.
		Position -= new Vector2(Size.X / 2, 0);
		var tw = CreateTween();
		tw.TweenProperty(this, "position", Position - new Vector2(0,250), 4.5);
		tw.TweenCallback(Callable.From(() => QueueFree()));
		base._Ready();
	}
	public override void _PhysicsProcess(double delta) {
		base._PhysicsProcess(delta);
	}
}
