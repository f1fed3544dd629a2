/*
 * Toggles the player's overworld inventory panel on a key press and lets consumable items be used
 * by clicking their slot. _Process ignores the key while a shop or a fight is active. Open and
 * Close pause or unpause the scene tree and keep scr_globals.IsInventoryOpen in step with the
 * panel's visibility. Slots are redrawn before each toggle and whenever the inventory emits
 * Update.
 */
using Godot;
using System;

/// <summary>
/// Script for the Player Overworld Inventory UI.
/// </summary>
public partial class scr_inventory_player_ui : scr_inventory_ui
{
    public override void _Process(double delta)
    {
        if (scr_globals.IsShopOpen || scr_globals.player.FightActive) return;

        // The action name is the key's enum name in lower case, for example Key.I is looked up as
        // "i".
        if (InputKey != Key.None && Input.IsActionJustPressed(InputKey.ToString().ToLower()))
        {
            UpdateSlots();

            if (!scr_globals.IsInventoryOpen) Open();
            else Close();
        }
    }

    public override void _Ready()
    {
        base._Ready();
        // Slot clicks and the Update signal act on the player's own inventory, so PlayerOverworld
        // must already be set here.
        Inventory = PlayerOverworld.Inventory;
        Slots = GetNode("GridContainer").GetChildren();

        //Prevent the inventory UI from appearing on game load.
        Close();

        //Use a Callable to avoid error CS0123.
        var callable = new Callable(this, "UpdateSlots");
        Inventory.Connect("Update", callable);
        UpdateSlots();
    }

    public override void Open()
    {
        UpdateSlots();

        var slotNode = Container.GetNode<scr_inventory_player_ui>("GridContainer/sce_inventory_player_ui");
        slotNode.Call("UpdateSlots");
        GetTree().Paused = true;
        ((ColorRect)Container.GetNode("background")).Visible = true;
        Container.Visible = true;
        scr_globals.IsInventoryOpen = true;
    }

    public override void Close()
    {
        GetTree().Paused = false;
        ((ColorRect)Container.GetNode("background")).Visible = false;
        Container.Visible = false;
        scr_globals.IsInventoryOpen = false;
    }

    protected override void OnSlotClicked(scr_inventory_slot slot)
    {
        // Empty slots and non-consumables return early, leaving the inventory unsorted and the
        // display unchanged.
        if (slot?.Item == null)
        {
            return;
        }
        else if (slot.Item.Category != Category.Consumable)
        {
            return;
        }
        else
        {
            slot.Item.UseItem(PlayerOverworld);
            // Each click uses one item; the inventory is then re-sorted before the slots are
            // redrawn.
            slot.ItemAmount -= 1;
        }

        Inventory.SortSlots();
        UpdateSlots();
    }
}
