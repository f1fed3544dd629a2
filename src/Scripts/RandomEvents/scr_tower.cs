using Godot;

// The coffee machine's random event: climb the rows, one walkable tile in each.
public partial class scr_tower : Node2D
{
	[Export] public int height = 5;
	[Export] private int width = 3;
	// Paid by the Button at the top
	[Export] private int reward = 30;

	// Row being climbed, 1 at the bottom
	public int currentIndex = 1;
	public int currentValue = 0;
	public GameState state = GameState.Active;
	public scr_player_overworld player;

	public override void _Ready()
	{
		scr_globals.currentCamera = GetNode<Camera2D>("Camera2D");
		VBoxContainer rows = GetNode<VBoxContainer>("PanelContainer/Rows");

		// Top row first
		for (int r = 0; r < height; r++)
		{
			HBoxContainer row = new HBoxContainer();
			row.Name = "Row" + (height - r);
			// Each row has one walkable column, from 0 to width - 1.
			int walkable = (int)(GD.Randi() % width);
			for (int i = 0; i < width; i++)
			{
				scr_tower_tile tile = new scr_tower_tile();
				tile.tower = this;
				tile.walkable = i == walkable;
				tile.disabled = r != height - 1;
				tile.Name = "Tile" + i;
				row.AddChild(tile);
			}
			rows.AddChild(row);
		}

		GetNode<Button>("Button").Pressed += () => EndRandomEvent(reward);
	}

	public void EndRandomEvent(int wonValue)
	{
		scr_globals.rootNode.RemoveChild(this);
		QueueFree();
		scr_globals.currentCamera.Enabled = false;
		scr_globals.currentCamera = player.GetNode<Camera2D>("Camera2D");
		scr_globals.currentCamera.Enabled = true;

		player.Balance += wonValue;
	}
}
