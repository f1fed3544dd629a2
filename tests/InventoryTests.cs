/*
 * Drives the running game to check the inventory and shop through key presses, clicks and emitted
 * area signals. It then checks scr_inventory's insertion and sorting rules on a bare player and a
 * three-slot inventory with no scene. The game tests read the shop's stock from its loaded
 * resource, so a slot's number in the shop grid is its index in Shop.Slots plus one. The balances
 * in the asserts start from the 20 scrap a new player has here.
 */
using System.Linq;
using Godot;
using Xunit;

public class InventoryTests : GameTest
{
	private const string Ui = PlayerPath + "/player_inventory/GridContainer/";
	private const string ShopArea = Level + "/Shopkeeper/ShopArea";

	private scr_inventory Inventory => Player.Inventory;
	private scr_inventory Shop => (scr_inventory)GD.Load("res://Resources/Inventory/rsc_inventory_shop.tres");
	/// <summary>
	/// Skips empty slots, and yields null once the named item has left the shop, which the Hoodie
	/// assert relies on.
	/// </summary>
	private scr_inventory_slot ShopSlot(string item) => Shop.Slots.FirstOrDefault(s => s?.Item.Name == item);

	// Clicks the shop's slot that holds the item.
	private void Buy(string item) => game.Click(Ui + "sce_inventory_shop_ui/GridContainer/Slot" + (System.Array.IndexOf(Shop.Slots, ShopSlot(item)) + 1));

	private void OpenShop()
	{
		StartLevel();
		Enter(ShopArea);
		game.Press("p");
	}

	[Fact]
	public void IOpensAndClosesTheInventoryButNotDuringAFight()
	{
		StartLevel();
		game.Press("i");
		Assert.True(game.Node<CanvasLayer>(PlayerPath + "/player_inventory").Visible);
		Assert.True(game.Tree.Paused);
		game.Press("i");
		Assert.False(game.Node<CanvasLayer>(PlayerPath + "/player_inventory").Visible);
		Assert.False(game.Tree.Paused);

		game.Emit(PlayerPath + "/Area2D", "area_entered", PathOf(Enemies[0]) + "/Sprite");
		game.Press("i");
		Assert.False(scr_globals.IsInventoryOpen);
	}

	[Fact]
	public void ClickingAConsumableUsesItAndOnlyConsumablesCanBeClicked()
	{
		StartLevel();
		// Slot 0 of the shop holds the coffee that the next line finds; setting ItemAmount
		// directly makes a stack of two without a second insertion.
		Inventory.InsertItem(Shop.Slots[0].Item);
		Inventory.InsertItem(ShopSlot("Hoodie").Item);
		Inventory.Slots.First(s => s?.Item.Name == "Coffee").ItemAmount = 2;
		Player.Health = 50;
		game.Press("i");
		// The Hoodie in slot 2 is armor, so its button is disabled.
		Assert.True(game.Node<BaseButton>(Ui + "sce_inventory_player_ui/GridContainer/Slot2").Disabled);

		game.Click(Ui + "sce_inventory_player_ui/GridContainer/Slot1");
		// Each coffee heals 20, so 50 becomes 70 and then 90, while the stack goes from 2 to 1 and
		// then away.
		Assert.Equal(70, Player.Health);
		Assert.Equal(1, Inventory.Slots[0].ItemAmount);
		game.Click(Ui + "sce_inventory_player_ui/GridContainer/Slot1");
		Assert.Equal(90, Player.Health);
		// With the coffee used up, the Hoodie moves to the first slot and slot 2's visual is
		// hidden.
		Assert.Equal(new[] { "Hoodie" }, Inventory.Slots.Where(s => s != null).Select(s => s.Item.Name));
		Assert.False(game.Node<CanvasItem>(Ui + "sce_inventory_player_ui/GridContainer/Slot2/CenterContainer/Panel/item_visual").Visible);

		// Slot 1 now holds the armor, so this click leaves health at 90.
		game.Click(Ui + "sce_inventory_player_ui/GridContainer/Slot1");
		Assert.Equal(90, Player.Health);
	}

	[Fact]
	public void PTradesOnlyNearTheShopkeeper()
	{
		StartLevel();
		Enter(ShopArea);
		Assert.Equal("'P' to trade", Text(Level + "/Shopkeeper/Label2"));
		game.Press("p");
		Assert.True(scr_globals.IsShopOpen);
		Assert.True(game.Tree.Paused);
		game.Press("p");
		Assert.False(scr_globals.IsShopOpen);

		// Leaving the area brings back the merchant label, and P stops opening the shop.
		game.Emit(ShopArea, "body_exited", PlayerPath);
		Assert.Equal("Merchant", Text(Level + "/Shopkeeper/Label2"));
		game.Press("p");
		Assert.False(scr_globals.IsShopOpen);
	}

	[Fact]
	public void AnItemPricedAboveTheScrapCantBeBought()
	{
		OpenShop();
		// The Suit's price is above the 20 scrap, so its slot is disabled with a tooltip, and
		// clicking it keeps the balance.
		var suit = game.Node<BaseButton>(Ui + "sce_inventory_shop_ui/GridContainer/Slot" + (System.Array.IndexOf(Shop.Slots, ShopSlot("Suit")) + 1));
		Assert.True(suit.Disabled);
		Assert.Equal("Get more scrap!!!", suit.TooltipText);
		Buy("Suit");
		Assert.Equal(20, Player.Balance);
	}

	[Fact]
	public void BuyingPaysAndEquipsOnlyBetterArmorAndWeapons()
	{
		OpenShop();
		Player.Balance = 100;
		// The balance traces the prices: Hoodie 10, Suit 25, Keyboard 30, Coffee 5. The Hoodie
		// adds 10 to both maximum and current health, and a bought one-item slot leaves the shop.
		Buy("Hoodie");
		Assert.Equal(90, Player.Balance);
		Assert.Equal(110, Player.MaxHealth);
		Assert.Equal(110, Player.Health);
		Assert.Null(ShopSlot("Hoodie"));

		// The Suit replaces the Hoodie, so maximum health is 100 plus 25, not 135.
		Buy("Suit");
		Assert.Equal(65, Player.Balance);
		Assert.Equal(125, Player.MaxHealth);
		Buy("Keyboard");
		Assert.Equal(15, Player.DefaultAttackDamage);
		// The Stapler is refused after the Keyboard: no scrap is paid, so the balance stays 35,
		// and the shop keeps its one Stapler.
		Buy("Stapler");
		Assert.Equal(15, Player.DefaultAttackDamage);
		Assert.Equal(35, Player.Balance);
		Assert.Equal(1, ShopSlot("Stapler").ItemAmount);
		Assert.Equal(new[] { "Keyboard", "Suit" }, Inventory.Slots.Where(s => s != null).Select(s => s.Item.Name).OrderBy(n => n));

		// Buying coffee takes only one from the shop's stack, leaving 2, and the HUD shows the new
		// balance.
		Buy("Coffee");
		Assert.Equal(2, ShopSlot("Coffee").ItemAmount);
		Assert.Equal(30, Player.Balance);
		Assert.Equal("Scrap: 30", Text(PlayerPath + "/HUD/Scrap"));
	}
}

// scr_inventory's rules for a new item, and its order of slots.
public class InventoryRuleTests
{
	private readonly scr_player_overworld player = new scr_player_overworld { MaxHealth = 100, Health = 80, DefaultAttackDamage = 10 };
	/// <summary>
	/// With three slots, three insertions fill the inventory; the constructor wires in the player
	/// so that bonuses reach it.
	/// </summary>
	private readonly scr_inventory inventory = new scr_inventory { Slots = new scr_inventory_slot[3] };

	public InventoryRuleTests() { inventory.PlayerOverworld = player; }

	[Fact]
	public void ANewArmorTakesAFreeSlotAndRaisesTheMaximumHealth()
	{
		Assert.True(inventory.InsertItem(new scr_item_armor { Name = "Hoodie", ArmorValue = 10, Price = 10 }));
		Assert.Equal("Hoodie", inventory.Slots[0].Item.Name);
		// Maximum health rises by the ArmorValue, from 100 to 110, and health ends at that new
		// maximum rather than at 80 plus 10.
		Assert.Equal(110, player.MaxHealth);
		Assert.Equal(110, player.Health);
	}

	[Fact]
	public void AnItemWithoutCategoryStacks()
	{
		var item = new scr_inventory_item { Name = "Key", Price = 1 };
		inventory.InsertItem(item);
		// Inserting the same item twice stacks it in slot 0 instead of using a second slot.
		Assert.True(inventory.InsertItem(item));
		Assert.Equal(2, inventory.Slots[0].ItemAmount);
		Assert.Null(inventory.Slots[1]);
	}

	[Fact]
	public void ABetterItemOfACategoryReplacesTheWorseAndAWorseOrEqualOneIsRefused()
	{
		inventory.InsertItem(new scr_item_weapon { Name = "Stapler", DamageValue = 2, Price = 10 });
		// The Keyboard replaces the Stapler, so damage is 10 plus 5, not 10 plus 2 plus 5.
		Assert.True(inventory.InsertItem(new scr_item_weapon { Name = "Keyboard", DamageValue = 5, Price = 30 }));
		Assert.Equal(15, player.DefaultAttackDamage);
		// The Pen deals more damage, but its price equals the Keyboard's and it is refused; Tea,
		// at Coffee's price, is refused too, so these asserts rest on comparing prices.
		Assert.False(inventory.InsertItem(new scr_item_weapon { Name = "Pen", DamageValue = 9, Price = 30 }));
		Assert.True(inventory.InsertItem(new scr_item_health { Name = "Coffee", Price = 5 }));
		Assert.False(inventory.InsertItem(new scr_item_health { Name = "Tea", Price = 5 }));
		Assert.Equal(new[] { "Keyboard", "Coffee" }, inventory.Slots.Where(s => s != null).Select(s => s.Item.Name));
		Assert.Equal(15, player.DefaultAttackDamage);
	}

	[Fact]
	public void NoFreeSlotRefusesANewItem()
	{
		for (int i = 0; i < 3; i++) inventory.InsertItem(new scr_inventory_item { Name = "Key" + i });
		Assert.False(inventory.InsertItem(new scr_inventory_item { Name = "One too many" }));
	}

	[Fact]
	public void SortSlotsPutsTheBiggestStacksFirstAndClearsEmptySlots()
	{
		// The amounts are null, 0 and 3: the empty stack is cleared, the stack of 3 moves to the
		// front, and nulls fill the rest.
		inventory.Slots = new[]
		{
			null,
			new scr_inventory_slot { Item = new scr_item_health { Name = "Used up" }, ItemAmount = 0 },
			new scr_inventory_slot { Item = new scr_item_health { Name = "Coffee" }, ItemAmount = 3 },
		};
		inventory.SortSlots();
		Assert.Equal("Coffee", inventory.Slots[0].Item.Name);
		Assert.Null(inventory.Slots[1]);
		Assert.Null(inventory.Slots[2]);
	}
}
