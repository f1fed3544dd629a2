/*
 * A scroll container that takes dragged ability cards, passed as node paths, and moves them
 * between the inactive and active ability lists. On a drop it hides the drag preview, charges or
 * refunds the player's turns by the card's turn cost, and retags the card. It then reparents the
 * card under its first child and refreshes the fight UI. If an activation can't be afforded, it
 * flashes the turns label twice and leaves the card where it was.
 */
using Godot;
using System;

public partial class scr_ability_drop_target : ScrollContainer
{
	[Export] private scr_turnbased_fight fight;
	[Export] private DropTargetType dropTargetType;

	public override bool _CanDropData(Vector2 atPosition, Variant data)
	{
		// Any NodePath payload passes; the path is only resolved against this node later in
		// _DropData.
		if (data.VariantType != Variant.Type.NodePath) return false;
		return true;
	}

	public override void _DropData(Vector2 atPosition, Variant data)
	{
		fight.GetNode<scr_ability_drag_target>("Background/DragPreview").Visible = false;
		scr_ability_drag_target dragTarget = GetNode<scr_ability_drag_target>(data.AsNodePath());
		
		// Example: with Turns 2 and TurnCost 3, 2 < 3, so the label flashes and nothing moves;
		// with Turns 3 the drop goes ahead.
		if (dropTargetType == DropTargetType.AbilitiesActive 
			&& dragTarget.DragTargetType == DragTargetType.Abilities
			&& fight.Player.Turns < dragTarget.Ability.TurnCost)
		{
			Label turnLabel = fight.GetNode<Label>("Background/PlayerUI/Stats/Turns");
			
			Tween dropTargetTween = CreateTween();
			dropTargetTween.TweenProperty(turnLabel, "modulate", new Color("#ed246e"), 0.1).SetTrans(Tween.TransitionType.Back);
			dropTargetTween.TweenProperty(turnLabel, "modulate", Colors.White, 0.1).SetTrans(Tween.TransitionType.Expo);
			dropTargetTween.TweenProperty(turnLabel, "modulate", new Color("#ed246e"), 0.1).SetTrans(Tween.TransitionType.Back);
			dropTargetTween.TweenProperty(turnLabel, "modulate", Colors.White, 0.1).SetTrans(Tween.TransitionType.Expo);
		}
		else
		{
			//Active
			if (dropTargetType == DropTargetType.AbilitiesActive && dragTarget.DragTargetType == DragTargetType.Abilities)
			{
				// The refund at the inactive branch mirrors this deduction, so moving a card in
				// and back out leaves Turns unchanged.
				fight.Player.Turns -= dragTarget.Ability.TurnCost;
				fight.Player.turnUI.UpdateTurnUIInactive(dragTarget.Ability.TurnCost);
				dragTarget.DragTargetType = DragTargetType.AbilitiesActive;
			}
			//Inactive
			else if (dropTargetType == DropTargetType.Abilities && dragTarget.DragTargetType == DragTargetType.AbilitiesActive)
			{
				fight.Player.Turns += dragTarget.Ability.TurnCost;
				fight.Player.turnUI.UpdateTurnUIActive(dragTarget.Ability.TurnCost);
				dragTarget.DragTargetType = DragTargetType.Abilities;
			}
			
			// Same-list drops also reach here and are reparented with no turn change; the card
			// goes under GetChild(0), not directly under this container.
			dragTarget.GetParent().RemoveChild(dragTarget);
			GetChild(0).AddChild(dragTarget);
			
			fight.UpdateUIValues();
		}
	}
}
