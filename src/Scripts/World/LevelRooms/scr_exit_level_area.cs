/*
 * Pressing "E" while a "player" body overlaps this area sets the global changeScene flag, or opens
 * the main menu instead when the parent is the tutorial level.
 */
using Godot;
using System;
using static scr_globals;

public partial class scr_exit_level_area : Area2D
{
  bool canExit = false;

  public override void _Process(double delta)
  {
    if (canExit && Input.IsActionJustPressed("E"))
    {
      // Compares the parent's node name to tell the tutorial level apart.
      if(!GetParent<Node2D>().Name.Equals("SceLevelTutorial"))
        changeScene = true;
      else
      {
        var root = rootNode as scr_game_root;
        root.ShowMainMenu();
      }
    }
  }

  public void _on_body_entered(Node2D body)
  {
    if (body.IsInGroup("player"))
    {
      // The ColorRect acts as the exit prompt and is visible only while canExit is true.
      GetNode<ColorRect>("ColorRect").Visible = true;
      canExit = true;
    }
  }


  public void _on_body_exited(Node2D body)
  {
    if(body.IsInGroup("player"))
    {
      GetNode<ColorRect>("ColorRect").Visible = false;
      canExit= false;
    }
  }
}
