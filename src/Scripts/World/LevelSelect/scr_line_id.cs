/*
 * Each frame, this line shows only while the globally selectable level id matches its exported
 * linked level id; otherwise it is hidden.
 */
using Godot;

public partial class scr_line_id : Line2D
{
	[Export]
	private int linkedLevelId;

	public int GetLevelId()
	{
		return linkedLevelId;
	}

	public override void _Process(double delta)
	{
		if (scr_globals.GetSelectableLevelId() != linkedLevelId)
		{
			Visible = false;
			return;
		}
		if (scr_globals.GetSelectableLevelId() == linkedLevelId)
		{
			Visible = true;
		}
	}
}
