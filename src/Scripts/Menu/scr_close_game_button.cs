/*
 * Logs the press, then asks the scene tree to quit the game.
 */
using Godot;

public partial class scr_close_game_button : Button
{
    public void _OnCloseGameButtonDown()
    {
        GD.Print("Close Button Pressed!");
        GetTree().Quit();
    }
}
