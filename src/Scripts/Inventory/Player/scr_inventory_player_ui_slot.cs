/*
 * Draws one slot of the player's inventory: icon, stack count and tooltip for a filled slot. Only
 * consumable slots are clickable, which matches the UI's click handler.
 */
using Godot;

/// <summary>
/// Script for UI Slots on the Player Overworld Inventory UI.
/// </summary>
public partial class scr_inventory_player_ui_slot : scr_inventory_ui_slot
{
    public override void UpdateItem(scr_inventory_slot slot, scr_player_overworld playerOverworld)
    {
        if (slot?.Item is not null)
        {
            ItemVisual.Visible = true;
            ItemVisual.Texture = slot.Item.Texture;

            // A stack of one hides its count, so a number appears only from 2 up; a stack of 3
            // shows "3".
            if (slot.ItemAmount <= 1) ItemAmount.Visible = false;
            else
            {
                ItemAmount.Visible = true;
                ItemAmount.Text = slot.ItemAmount.ToString();
            }

            if (slot.Item.Category != Category.Consumable)
            {
                MouseDefaultCursorShape = CursorShape.Arrow;
                Disabled = true;
            }
            else
            {
                MouseDefaultCursorShape = CursorShape.PointingHand;
                Disabled = false;
            }
            TooltipText = slot.Item.Name;
        }

        else
        {
            // An empty slot hides its icon and count but keeps its earlier cursor, Disabled and
            // tooltip values.
            ItemVisual.Visible = false;
            ItemAmount.Visible = false;
        }
    }
}
