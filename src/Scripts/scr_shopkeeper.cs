/*
 * Shop-area callbacks set a global flag and swap the label between a trade prompt and "Merchant"
 * when a "player"-group body enters or leaves.
 */
using Godot;

public partial class scr_shopkeeper : CharacterBody2D
{
	public void OnShopBodyEntered(Node2D body)
	{
		if (!body.IsInGroup("player"))
		{
			return;
		}

		scr_globals.IsPlayerInShopArea = true;

		Label label = (Label)GetNode("Label2");
		label.Text = "'P' to trade";
	}

	public void OnShopBodyExited(Node2D body)
	{
		if (!body.IsInGroup("player"))
		{
			return;
		}

		scr_globals.IsPlayerInShopArea = false;

		Label label = (Label)GetNode("Label2");
		label.Text = "Merchant";
	}
}
