/*
 * Godot resource holding one inventory item and its amount, which the setter keeps at zero or
 * above.
 */
using Godot;

[GlobalClass]
public partial class scr_inventory_slot : Resource
{
	private int _itemAmount;
	
	[Export]
	public scr_inventory_item Item {get; set;}
	[Export]
	public int ItemAmount {
    get => _itemAmount;
    // Negative input is clamped, so setting -3 stores 0.
    set => _itemAmount = Mathf.Max(0, value);
	}
	

	public scr_inventory_slot() 
	{
		Item = null; 
		ItemAmount = 0;   
	}
}
