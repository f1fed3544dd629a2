/*
 * A panel that serves as a drop slot for dragged ability cards, passed as node paths. _CanDropData
 * turns on a hover highlight and the MouseExited handler clears it. The hovered flag keeps either
 * tween from being restarted on every call. A drop into an active slot charges turns and fits the
 * card to the panel. It is refused with a flash when turns are short or the slot already has a
 * child. A drop into an inactive panel refunds the card's cost. Every accepted drop reparents the
 * card here and refreshes the fight UI.
 */
using Godot;
using System;
using System.Reflection.Metadata.Ecma335;

public partial class scr_ability_drop_target_panel : Panel
{
	[Export] private scr_turnbased_fight fight;
	[Export] private DropTargetType dropTargetType;
	/// <summary>
	/// True from the first _CanDropData call of a hover until the mouse leaves.
	/// </summary>
	private bool hovered;

	public override void _Ready()
	{
		MouseExited += () =>
		{
			// Skips the fade when no highlight was applied.
			if (!hovered) return;
			
			hovered = false;
			CreateTween().TweenProperty(this, "self_modulate", new Color("#E8E9EB"), 0.1).SetTrans(Tween.TransitionType.Quad);
		};
		
		base._Ready();
	}

	public override void _Process(double delta)
	{
		base._Process(delta);
	}

	public override bool _CanDropData(Vector2 atPosition, Variant data)
	{
		if (data.VariantType != Variant.Type.NodePath) return false;
		
		// The engine calls _CanDropData repeatedly while a drag is over the panel, so the
		// highlight tween starts only once per hover.
		if (!hovered)
		{
			CreateTween().TweenProperty(this, "self_modulate", new Color("#F09D51"), 0.1)
				.SetTrans(Tween.TransitionType.Quad);

			hovered = true;
		}
		
		return true;
	}

	public override void _DropData(Vector2 atPosition, Variant data)
	{
		fight.GetNode<scr_ability_drag_target>("Background/DragPreview").Visible = false;
		scr_ability_drag_target dragTarget = GetNode<scr_ability_drag_target>(data.AsNodePath());
		
		if (dropTargetType == DropTargetType.AbilitiesActive
			&& dragTarget.DragTargetType == DragTargetType.Abilities)
		{
			// This check runs before the occupancy check, so a player who is short on turns sees
			// the turns label flash even when the slot is full.
			if (fight.Player.Turns < dragTarget.Ability.TurnCost)
			{
				Label turnLabel = fight.GetNode<Label>("Background/PlayerUI/Stats/Turns");
			
				Tween dropTargetTween = CreateTween();
				dropTargetTween.TweenProperty(turnLabel, "modulate", new Color("#ed246e"), 0.1).SetTrans(Tween.TransitionType.Back);
				dropTargetTween.TweenProperty(turnLabel, "modulate", Colors.White, 0.1).SetTrans(Tween.TransitionType.Expo);
				dropTargetTween.TweenProperty(turnLabel, "modulate", new Color("#ed246e"), 0.1).SetTrans(Tween.TransitionType.Back);
				dropTargetTween.TweenProperty(turnLabel, "modulate", Colors.White, 0.1).SetTrans(Tween.TransitionType.Expo);
				
				return;
			}
			// Any child counts as occupied, so this slot holds at most one card.
			if (GetChildCount() >= 1)
			{
				Tween dropTargetTween = CreateTween();
				dropTargetTween.TweenProperty(this, "modulate", new Color("#969696"), 0.1).SetTrans(Tween.TransitionType.Expo);
				dropTargetTween.TweenProperty(this, "modulate", Colors.White, 0.1).SetTrans(Tween.TransitionType.Expo);
				dropTargetTween.TweenProperty(this, "modulate", new Color("#969696"), 0.1).SetTrans(Tween.TransitionType.Expo);
				dropTargetTween.TweenProperty(this, "modulate", Colors.White, 0.1).SetTrans(Tween.TransitionType.Expo);
				
				return;
			}
			
			fight.Player.Turns -= dragTarget.Ability.TurnCost;
			fight.Player.turnUI.UpdateTurnUIInactive(dragTarget.Ability.TurnCost);
			dragTarget.DragTargetType = DragTargetType.AbilitiesActive;
			// Pins the card to the slot's origin and stretches it to the panel's size.
			dragTarget.Position = new Vector2(0, 0);
			dragTarget.Size = Size;
		}
		else if (dropTargetType == DropTargetType.Abilities && dragTarget.DragTargetType == DragTargetType.AbilitiesActive)
		{
			fight.Player.Turns += dragTarget.Ability.TurnCost;
			fight.Player.turnUI.UpdateTurnUIActive(dragTarget.Ability.TurnCost);
			dragTarget.DragTargetType = DragTargetType.Abilities;
		}
		else if (dropTargetType == DropTargetType.AbilitiesActive && dragTarget.DragTargetType == DragTargetType.AbilitiesActive)
		{
			// A card dropped back on the slot it already occupies is itself a child here, so that
			// drop also flashes and is refused.
			if (GetChildCount() >= 1)
			{
				Tween dropTargetTween = CreateTween();
				dropTargetTween.TweenProperty(this, "modulate", new Color("#969696"), 0.1).SetTrans(Tween.TransitionType.Expo);
				dropTargetTween.TweenProperty(this, "modulate", Colors.White, 0.1).SetTrans(Tween.TransitionType.Expo);
				dropTargetTween.TweenProperty(this, "modulate", new Color("#969696"), 0.1).SetTrans(Tween.TransitionType.Expo);
				dropTargetTween.TweenProperty(this, "modulate", Colors.White, 0.1).SetTrans(Tween.TransitionType.Expo);
				
				return;
			}
			
			dragTarget.Position = new Vector2(0, 0);
			dragTarget.Size = Size;
		}
		
		// Drops that match none of the branches also land here and are reparented with no turn
		// change or resize.
		dragTarget.GetParent().RemoveChild(dragTarget);
		AddChild(dragTarget);
		
		fight.UpdateUIValues();
	}
}
