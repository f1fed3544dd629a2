using Godot;

// A symbol on the slot machine's reels.
public partial class scr_symbol : Control
{
	[Export] public string SymbolName = "";
	// Most of this symbol on one reel, 0 for no limit
	[Export] public int maxReelOccurance = 0;
	// Wins by its count anywhere on the reels instead of by lines
	[Export] public bool winBasedOnImageOccurance = false;
	[Export] public int StaggerCount = 2;
	[Export] public int winRowCount = 3;
	// Multiplier for winRowCount symbols, one more, two more...
	[Export] public Godot.Collections.Array<float> MultiplierList = new Godot.Collections.Array<float>();

	public TextureRect symbolTexture;

	public override void _Ready()
	{
		symbolTexture = GetNode<TextureRect>("Texture");
	}

	public void PlayAnimation()
	{
		Tween tween = CreateTween();
		tween.TweenProperty(this, "scale", new Vector2(1.2f, 1.2f), 0.15f).SetTrans(Tween.TransitionType.Back);
		tween.TweenProperty(this, "scale", new Vector2(1, 1), 0.15f).SetTrans(Tween.TransitionType.Back);
	}
}
