/*
 * Logs the press, then has the global root node, cast to scr_game_root, show the main menu.
 */
using Godot;

public partial class scr_main_menu_button : Button
{

    public void _OnMainMenuButtonDown()
    {
        GD.Print("Main Menu Button Pressed!");
        (scr_globals.rootNode as scr_game_root).ShowMainMenu();
    }
}
