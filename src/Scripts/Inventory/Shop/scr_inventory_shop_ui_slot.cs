/*
 * Draws one shop slot: its item texture, the amount when above one, and a price check that
 * disables the button for items the player can't afford.
 */
using Godot;

public partial class scr_inventory_shop_ui_slot : scr_inventory_ui_slot
{
    public override void UpdateItem(scr_inventory_slot slot, scr_player_overworld playerOverworld)
    {
        // no item
        if (slot?.Item == null)
        {
            ItemVisual.Visible = false;
            ItemAmount.Visible = false;
            return;
        }
        
        ItemVisual.Visible = true;
        ItemVisual.Texture = slot.Item.Texture;
        
        // An amount of 1 or less shows no number; an amount of 3 shows "3".
        if (slot.ItemAmount <= 1)
        {
            ItemAmount.Visible = false;
        }
        else
        {
            ItemAmount.Visible = true;
            ItemAmount.Text = slot.ItemAmount.ToString();
        }

        // check price
        if (slot.Item.Price > playerOverworld.Balance)
        {
            MouseDefaultCursorShape = CursorShape.Arrow;
            Disabled = true;
            TooltipText = "Get more scrap!!!";
        }
        else
        {
            MouseDefaultCursorShape = CursorShape.PointingHand;
            Disabled = false;
            TooltipText = $"{slot.Item.Name}" + $"\n{slot.Item.Price} scrap";
        }
    }
}
