/*
 * Prints a placeholder message when an area in the "Player" group enters this area; other areas
 * are ignored.
 */
using Godot;

public partial class scr_player_spawn_area : Area2D
{
	
	public void _OnAreaEnteredSpawnArea(Area2D area)
	{
		if (area.IsInGroup("Player"))
		{
			GD.Print("Here Should will be able to return to the level selection!");
		}
	}
}
