/*
 * Runs the shop window, which sells items from a shared shop inventory resource to the player.
 * _Process toggles the window on a key press, opening pauses the scene tree, and closing unpauses
 * it, with scr_globals.IsShopOpen holding the state. Clicking a slot buys one unit when the player
 * can afford it and has room.
 */
using System.Linq;
using Godot;

public partial class scr_inventory_shop_ui : scr_inventory_ui
{
    public override void _Process(double delta)
    {
        // Toggling is blocked while the player inventory is open, during a fight or outside the
        // shop area; the key is matched against an input action named by its lowercased name.
        if (scr_globals.IsInventoryOpen || scr_globals.player.FightActive || !scr_globals.IsPlayerInShopArea ||
            InputKey == Key.None || !Input.IsActionJustPressed(InputKey.ToString().ToLower())) return;
        
        UpdateSlots();
        
        if (!scr_globals.IsShopOpen)
        {
            Open();
        }
        else
        {
            Close();
        }
    }
    
    public override void _Ready()
    {
        base._Ready();
        
        // Manage Shop Inventory
        Inventory = (scr_inventory) GD.Load("res://Resources/Inventory/rsc_inventory_shop.tres");

        // Manage UI
        Slots = GetNode("GridContainer").GetChildren();
        
        // Starting closed hides the window and unpauses the tree before any toggle.
        Close();
        
        // Any change to the shop inventory resource raises "Update" and redraws the slots; the
        // method is bound by its name string.
        Inventory.Connect("Update", new Callable(this, "UpdateSlots"));
        
        UpdateSlots();
    }
    
    public override void Open()
    {
        UpdateSlots();
        
        Container.GetNode<scr_inventory_player_ui>("GridContainer/sce_inventory_player_ui").Call("UpdateSlots");
        
        // Pausing halts nodes that follow the tree's pause state while the shop is open.
        GetTree().Paused = true;
        
        Container.GetNode<ColorRect>("background").Visible = true;
        Container.Visible = true;
        
        scr_globals.IsShopOpen = true;
    }
    
    public override void Close()
    {
        GetTree().Paused = false;

        Container.GetNode<ColorRect>("background").Visible = false;
        Container.Visible = false;

        scr_globals.IsShopOpen = false;
    }

    protected override void OnSlotClicked(scr_inventory_slot slot)
    {
        if (slot?.Item == null) return;
        
        // check players balance
        if (PlayerOverworld.Balance < slot.Item.Price) return;

        // insert item into player inv
        // only removes shop inventory if item gets inserted
        if (PlayerOverworld.Inventory.Slots.Any(s => PlayerOverworld.Inventory.InsertItem(slot.Item)))
        {
            // remove one item from shop inv slot
            slot.ItemAmount -= 1;
        
            PlayerOverworld.Balance -= slot.Item.Price;
            PlayerOverworld.UpdatePlayerGui();
        
            Container.GetNode<scr_inventory_player_ui>("GridContainer/sce_inventory_player_ui").Call("UpdateSlots");
        }
        
        // Sorting and redrawing run even when the purchase failed.
        Inventory.SortSlots();
        UpdateSlots();
    }
}
