using Godot;

/// <summary>
/// Inventory item for Health Recovery.
/// </summary>
[GlobalClass]
public partial class scr_item_health : scr_inventory_item
{
    /// <summary>
    /// Backing field for Health's Health Restored Value. Restricted to an int value of 0 or more.
    /// </summary>
    private int _healthRestored;

    /// <summary>
    /// Exported Health Restored Value for Health Items. Restricted to an int value of 0 or more.
    /// </summary>
    [Export]
    public int HealthRestored
    {
        get { return _healthRestored; }
        // Clamps negative input to 0, so an item configured as -10 restores 0 instead of reducing
        // Health.
        set { _healthRestored = Mathf.Clamp(value, 0, int.MaxValue); }
    }

    public scr_item_health() : base()
    {
        Category = Category.Consumable;
    }

    public override void UseItem(scr_player_overworld playerOverworld)
    {
        base.UseItem(playerOverworld);
        // Runs after the base handling and adds a non-negative amount to the player's Health.
        playerOverworld.Health += HealthRestored;
    }
}
