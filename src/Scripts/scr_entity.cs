using System;
using Godot;

// A body in the overworld that can fight: the player and the enemies.
public partial class scr_entity : CharacterBody2D
{
	private int health = 100;

	[Export] public int MaxHealth { get; set; } = 100;
	[Export] public int Health { get => health; set => health = Mathf.Clamp(value, 0, MaxHealth); }
	[Export] public int DefaultAttackDamage { get; set; } = 10;
	[Export] public int Defense { get; set; } = 0;

	// Raised when a step on the overworld is done
	public event Action DestinationReached;

	protected const int TileSize = 16;

	public Node GetAbilitiesOrNull()
	{
		return GetNodeOrNull("Abilities");
	}

	protected void Step(Vector2 direction)
	{
		Position += direction * TileSize;
		DestinationReached?.Invoke();
	}
}
