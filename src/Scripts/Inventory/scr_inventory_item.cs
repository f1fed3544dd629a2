/*
 * Holds an item's name, texture, category and price, which the setter clamps to zero or above;
 * UseItem is a no-op hook for subclasses.
 */
using Godot;

[GlobalClass]
public partial class scr_inventory_item : Resource
{
	private int _price;

	[Export]
	public string Name {get; set;}
	[Export]
	public Texture2D Texture {get; set;}
	public Category Category {get; set;}
	[Export]
	public int Price 
	{ 
    get => _price;
    set 
    {
        _price = Mathf.Clamp(value, 0, int.MaxValue);
    }
}

	public scr_inventory_item()
	{
		Name = "";
		Texture = null;
	}

	public virtual void UseItem(scr_player_overworld playerOverworld){}

}
