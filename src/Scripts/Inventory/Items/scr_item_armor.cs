using Godot;

/// <summary>
/// Inventory item for Armor.
/// </summary>
[GlobalClass]
public partial class scr_item_armor : scr_inventory_item
{
    /// <summary>
    /// Backing field for Armor's Armor Value. Restricted to an int value of 0 or higher.
    /// </summary>
    private int _armorValue;

    /// <summary>
    /// Exported Armor Value for Armor. Restricted to an int value of 0 or higher.
    /// </summary>
    [Export]
    public int ArmorValue
    {
        get { return _armorValue; }
        // Negative values are stored as 0, so -5 becomes 0; the int.MaxValue bound leaves every
        // non-negative value unchanged.
        set { _armorValue = Mathf.Clamp(value, 0, int.MaxValue); }
    }

    public scr_item_armor() : base()
    {
        // The category is set in the constructor, so every armor item starts as Armor.
        Category = Category.Armor;
    }

    public override void UseItem(scr_player_overworld playerOverworld)
    {
        base.UseItem(playerOverworld);
    }
}
