using Godot;

// An ability in the fight's lists and slots, dragged by its path.
public partial class scr_ability_drag_target : Panel
{
	public scr_ability Ability { get; set; }
	public DragTargetType DragTargetType { get; set; }
	public scr_turnbased_fight Fight { get; set; }
	public bool Draggable { get; set; }

	public override Variant _GetDragData(Vector2 atPosition)
	{
		if (!Draggable)
		{
			return default;
		}

		scr_ability_drag_target preview = Fight.GetNode<scr_ability_drag_target>("Background/DragPreview");
		preview.GetNode<Label>("Label").Text = Ability.AbilityName;
		preview.Visible = true;
		return GetPath();
	}
}
