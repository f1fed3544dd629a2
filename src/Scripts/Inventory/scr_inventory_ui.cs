/*
 * Shows an inventory resource's slots on a set of UI slot nodes and routes their presses to a
 * click hook. On ready it loads the player inventory resource and links it with the player node
 * three levels up. UpdateSlots clears all pressed connections, sorts the inventory, fills each UI
 * slot, then reconnects, so handlers never stack across refreshes.
 */
using Godot;
using Godot.Collections;

public partial class scr_inventory_ui : Panel
{
    [Export]
    public Key InputKey;
    
    protected scr_inventory Inventory;
    protected Array<Node> Slots;
    protected scr_player_overworld PlayerOverworld;

    protected CanvasLayer Container;
    
    public override void _Ready()
    {
        // The cast throws unless the panel sits two levels below a CanvasLayer.
        Container = (CanvasLayer) GetParent().GetParent();
        
        // Player
        PlayerOverworld = (scr_player_overworld) GetParent().GetParent().GetParent();
        PlayerOverworld.Inventory = (scr_inventory) GD.Load("res://Resources/Inventory/rsc_inventory_player.tres");
        // Back-reference so the shared resource can reach the player.
        PlayerOverworld.Inventory.PlayerOverworld = PlayerOverworld;
    }

    public void UpdateSlots()
    {
        DisconnectSlots();
        
        Inventory.SortSlots();

        for (var s = 0; s < Slots.Count; s++)
        {
            // With 3 inventory slots and 5 UI slots, the last two UI slots get null.
            scr_inventory_slot slot = s < Inventory.Slots.Length ? Inventory.Slots[s] : null;
            
            ((scr_inventory_ui_slot) Slots[s]).UpdateItem(slot, PlayerOverworld);
        }
        
        ConnectSlots();
    }

    public void ConnectSlots()
    {
        for (var s = 0; s < Mathf.Min(Inventory.Slots.Length, Slots.Count); s++)
        {
            scr_inventory_slot slot = null;
        
            if (s < Inventory.Slots.Length)
            {
                slot = Inventory.Slots[s];
        
                // slot is declared inside the loop, so each lambda captures its own slot, not the
                // last one.
                Slots[s].Connect("pressed", Callable.From(() => OnSlotClicked(slot)));
            }
        }
    }

    public void DisconnectSlots()
    {
        foreach (scr_inventory_ui_slot slot in Slots)
        {
            // Removes every pressed connection on the node, including ones not made by
            // ConnectSlots.
            foreach (Dictionary signal in slot.GetSignalConnectionList("pressed"))
            {
                slot.Disconnect("pressed", (Callable) signal["callable"]);
            }
        }
    }
    
    public virtual void Open()
    {
    }

    public virtual void Close()
    {
    }

    protected virtual void OnSlotClicked(scr_inventory_slot slot)
    {
    }
}
