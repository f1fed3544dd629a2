using Godot;

/// <summary>
/// Inventory Item for Weapons.
/// </summary>
[GlobalClass]
public partial class scr_item_weapon : scr_inventory_item
{
    /// <summary>
    /// Backing field for Weapon's Damage Value. Restricted to an int value of 0 or more.
    /// </summary>
    private int _damageValue;

    /// <summary>
    /// Exported Damage Value for Weapons. Restricted to an int value of 0 or more.
    /// </summary>
    [Export]
    public int DamageValue
    {
        get { return _damageValue; }
        // Negative values are stored as 0, so -3 becomes 0; positive damage values pass through
        // unchanged.
        set { _damageValue = Mathf.Clamp(value, 0, int.MaxValue); }
    }

    public scr_item_weapon() : base()
    {
        // With the Weapon category, the player inventory UI disables the slot and ignores clicks
        // on it.
        Category = Category.Weapon;
    }

    public override void UseItem(scr_player_overworld playerOverworld)
    {
        base.UseItem(playerOverworld);
    }
}
