/*
 * Builds width × height tiles, marks mineCount distinct random ones as mines and only then enables
 * them. This class reads clickCount and state but never changes them. The event ends once every
 * safe tile is clicked or CashOut is pressed. EndRandomEvent needs player set, hands the camera
 * back to it and pays lootedScrab only while state is Active.
 */
using Godot;

// The trashcan's random event: find the safe tiles, each pays winPerClick, a mine loses the loot.
public partial class scr_minesweeper : Node2D
{
	[Export] public int width = 4;
	[Export] public int height = 4;
	[Export] public int winPerClick = 2;
	[Export] private int mineCount = 3;

	public GameState state = GameState.Active;
	public int lootedScrab = 0;
	public int clickCount = 0;
	public scr_player_overworld player;

	private GridContainer tiles;

	public override void _Ready()
	{
		scr_globals.currentCamera = GetNode<Camera2D>("Camera2D");
		tiles = GetNode<GridContainer>("Tiles");
		tiles.Columns = width;
		PackedScene tileScene = ResourceLoader.Load<PackedScene>("res://Scenes/RandomEvents/sce_minesweeper_tile.tscn");
		for (int i = 0; i < width * height; i++)
		{
			scr_minesweeper_tile tile = tileScene.Instantiate<scr_minesweeper_tile>();
			tile.minesweeper = this;
			tile.Name = "Tile" + i;
			tiles.AddChild(tile);
		}

		// Mines at random, then the tiles can be clicked
		for (int placed = 0; placed < mineCount;)
		{
			// A drawn tile that is already a mine is drawn again, so mineCount must stay at most
			// width × height; a 4 × 4 grid draws indices 0 to 15.
			scr_minesweeper_tile tile = tiles.GetChild<scr_minesweeper_tile>((int)(GD.Randi() % (width * height)));
			if (!tile.mine)
			{
				tile.mine = true;
				placed++;
			}
		}
		foreach (scr_minesweeper_tile tile in tiles.GetChildren())
		{
			tile.disabled = false;
		}

		GetNode<Button>("CashOut").Pressed += EndRandomEvent;
	}

	public scr_minesweeper_tile GetTile(int x, int y)
	{
		// Children are in row-major order: x 1, y 2 on a width of 4 is child 9.
		return tiles.GetChild<scr_minesweeper_tile>(y * width + x);
	}

	public void TileClicked(scr_minesweeper_tile tile)
	{
		tile.HandlePress();
		if (state == GameState.Active && clickCount == width * height - mineCount)
		{
			EndRandomEvent();
		}
	}

	public void EndRandomEvent()
	{
		scr_globals.rootNode.RemoveChild(this);
		QueueFree();
		scr_globals.currentCamera.Enabled = false;
		scr_globals.currentCamera = player.GetNode<Camera2D>("Camera2D");
		scr_globals.currentCamera.Enabled = true;

		// A mine costs the loot
		if (state == GameState.Active)
		{
			player.Balance += lootedScrab;
		}
	}
}
