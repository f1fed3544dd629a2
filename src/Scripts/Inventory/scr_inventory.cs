/*
 * Keeps a Godot resource holding the player's inventory as a fixed array of slots, where a null
 * entry is a free slot. InsertItem either replaces the held item of the same category, stacks onto
 * a slot holding the same instance, or fills the first free slot. Armor and weapons also change
 * the player's max health or attack damage, so PlayerOverworld must be set before inserting them.
 * Every successful insertion re-sorts the slots.
 */
using Godot;
using System.Linq;

[GlobalClass]
public partial class scr_inventory : Resource
{
	public scr_player_overworld PlayerOverworld;
	
	[Export]
	public scr_inventory_slot[] Slots {get; set;}
	
	[Signal]
	public delegate void UpdateEventHandler();

	public scr_inventory()
	{
		PlayerOverworld = null;
		Slots = null;
	}

	public bool InsertItem(scr_inventory_item inventoryItem)
	{
		// A categorized item replaces the held one only if strictly pricier, e.g. holding price 10
		// and offering 10 returns false, so such items never stack.
		if (inventoryItem.Category != Category.None)
		{
			var existingSlot = Slots.FirstOrDefault(slot => slot != null && slot.Item != null && slot.Item.Category == inventoryItem.Category);
			if (existingSlot != null)
			{
				if (existingSlot.Item.Price >= inventoryItem.Price)
				{
					return false;
				}

				switch (inventoryItem.Category)
				{
					case Category.Armor:
						// The old bonus is removed before the new one is added, e.g. max health
						// 100 with armor 5 swapped for armor 8 gives 103, and health refills to
						// it.
						PlayerOverworld.MaxHealth -= ((scr_item_armor)existingSlot.Item).ArmorValue;
						PlayerOverworld.MaxHealth += ((scr_item_armor)inventoryItem).ArmorValue;
						PlayerOverworld.Health = PlayerOverworld.MaxHealth;
						break;
					case Category.Weapon:
						PlayerOverworld.DefaultAttackDamage -= ((scr_item_weapon)existingSlot.Item).DamageValue;
						PlayerOverworld.DefaultAttackDamage += ((scr_item_weapon)inventoryItem).DamageValue;
						break;
				}

				existingSlot.Item = inventoryItem;
				existingSlot.ItemAmount = 1;
				SortSlots();
				return true;
			}
		}

		// Only the same resource instance stacks, since slots are matched by reference.
		var stackableSlot = Slots.FirstOrDefault(slot => slot != null && slot.Item == inventoryItem);
		if (stackableSlot != null)
		{
			stackableSlot.ItemAmount++;
		}
		else
		{
			// A full array has no null entry, so the item is rejected.
			var freeSlot = System.Array.FindIndex(Slots, slot => slot == null);
			if (freeSlot == -1)
			{
				return false;
			}
			Slots[freeSlot] = new scr_inventory_slot { Item = inventoryItem, ItemAmount = 1 };
		}

		// Bonuses apply only when a new slot is filled, not for an extra stacked copy.
		if (stackableSlot == null)
		{
			switch (inventoryItem.Category)
			{
				case Category.Armor:
					PlayerOverworld.MaxHealth += ((scr_item_armor)inventoryItem).ArmorValue;
					PlayerOverworld.Health = PlayerOverworld.MaxHealth;
					break;
				case Category.Weapon:
					PlayerOverworld.DefaultAttackDamage += ((scr_item_weapon)inventoryItem).DamageValue;
					break;
			}
		}

		SortSlots();
		return true;
	}

	public void SortSlots()
	{
		// Puts categorized slots first, then larger stacks, then empty ones, and turns slots with
		// amount 0 back into null free slots.
		Slots = Slots.OrderByDescending(slot => slot != null && slot.Item != null && slot.Item.Category != Category.None)
			.ThenByDescending(slot => slot != null && slot.Item != null ? slot.ItemAmount : 0) // Extra clause to catch all non-empty but non-stackable slots
			.ThenBy(slot => slot?.Item == null)
			.Select(slot => slot != null && slot.ItemAmount == 0 ? null : slot)
			.ToArray();
	}
}
