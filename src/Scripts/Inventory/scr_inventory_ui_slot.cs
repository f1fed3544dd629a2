/*
 * Base slot button that caches its sprite and label children in _Ready; UpdateItem is an empty
 * hook that subclasses override to draw a slot.
 */
using Godot;

public partial class scr_inventory_ui_slot : Button
{
    protected Sprite2D ItemVisual;
    protected Label ItemAmount;

    public override void _Ready()
    {
        ItemVisual = (Sprite2D) GetNode("CenterContainer/Panel/item_visual");
        ItemAmount = (Label) GetNode("CenterContainer/Panel/item_amount");
    }

    public virtual void UpdateItem(scr_inventory_slot slot, scr_player_overworld playerOverworld)
    {
    }
}
