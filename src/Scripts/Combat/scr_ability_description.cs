/*
 * Panel that shows an ability's details when one is dragged onto it. A drop slides the panel out
 * 110 pixels and fills its labels, and the close button slides it back and clears the name and
 * description. A hover highlight is set in _CanDropData and cleared on mouse exit or drop.
 */
using Godot;
using System;

public partial class scr_ability_description : Panel
{
	/// <summary>
	/// Supplies the drag preview node that is hidden when a drop lands here.
	/// </summary>
	[Export] private scr_turnbased_fight fight;
	private bool hovered = false;
	/// <summary>
	/// Records whether the panel is slid out, so repeated drops or close presses don't shift it
	/// further.
	/// </summary>
	private bool isOut = false;
	private Vector2 initialPosition;
	public override void _Ready()
	{
		var closeButton = GetNode<Button>("Button");
		closeButton.Pressed += () =>
		{
			if (isOut)
			{
				CreateTween().TweenProperty(this, "position", new Vector2(Position.X - 110, Position.Y), .3).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
				isOut = false;
				Label n = GetNode<Label>("Name");
				RichTextLabel d = GetNode<RichTextLabel>("Description");
				n.Text = "";
				d.Text = "";
			}
		};
		initialPosition = Position;
		MouseExited += () => {
			// Only dims the panel after a drag hover has lit it.
			if (!hovered) { return; }
			hovered = false;
			CreateTween().TweenProperty(this, "self_modulate", new Color("#141718"), .1).SetTrans(Tween.TransitionType.Quad);
		};
		base._Ready();
	}

	public override bool _CanDropData(Vector2 atPosition, Variant data)
	{
		// Accepts only node paths, which _DropData resolves to the dragged ability target.
		if (data.VariantType != Variant.Type.NodePath) { return false; }
		if (!hovered)
		{
			CreateTween().TweenProperty(this, "self_modulate", new Color("#808080"), .1).SetTrans(Tween.TransitionType.Quad);
			hovered = true;
		}
		return true;
	}

	public override void _DropData(Vector2 atPosition, Variant data)
	{
		fight.GetNode<scr_ability_drag_target>("Background/DragPreview").Visible = false;
		
		scr_ability_drag_target dropped = GetNode<scr_ability_drag_target>(data.AsNodePath());
		hovered = false;

		Tween tween = CreateTween();
		tween.TweenProperty(this, "self_modulate", new Color("#141718"), .1).SetTrans(Tween.TransitionType.Quad);
		if (!isOut)
		{
			tween.TweenProperty(this, "position", new Vector2(Position.X + 110, Position.Y), .3).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
			isOut = true;
		}

		Label n = GetNode<Label>("Name");
		RichTextLabel d = GetNode<RichTextLabel>("Description");
		Label t = GetNode<Label>("Turns");
		Label cc = GetNode<Label>("CooldownCount");
		Label c = GetNode<Label>("Cooldown");
		n.Text = dropped.Ability.AbilityName;
		d.Text = dropped.Ability.AbilityDescription;
		t.Text = dropped.Ability.TurnCost.ToString();
		cc.Text = dropped.Ability.CooldownCount.ToString();
		c.Text = dropped.Ability.Cooldown.ToString();			
	}
}
