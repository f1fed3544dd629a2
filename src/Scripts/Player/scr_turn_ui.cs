/*
 * Shows or hides turn marks among this container's children: activation reveals the first n hidden
 * marks from the start, and deactivation hides visible ones from the end.
 */
using Godot;

// The player's turn marks: one for each turn left.
public partial class scr_turn_ui : HBoxContainer
{
	public void UpdateTurnUIActive(int n)
	{
		foreach (CanvasItem mark in GetChildren())
		{
			if (n > 0 && !mark.Visible)
			{
				mark.Visible = true;
				n--;
			}
		}
	}

	public void UpdateTurnUIInactive(int n = 1)
	{
		for (int i = GetChildCount() - 1; i >= 0 && n > 0; i--)
		{
			CanvasItem mark = GetChild<CanvasItem>(i);
			if (mark.Visible)
			{
				mark.Visible = false;
				n--;
			}
		}
	}
}
