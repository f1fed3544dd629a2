using Godot;

public partial class scr_next_phase_slider : Panel
{
	[Export]
	public scr_turnbased_fight fight;

	private float mousePositionYDelta;
	private float deltaThreshold = 80f;
	private float resistance = 0.2f;

	public bool tweenFinished;

	private bool mouseInside;
	private bool mouseDown;
	private Vector2 defaultSize;

	private float endPosition;
	private float lastPosition;
	private bool ignoreInput;

	private Panel trailNode;

	// Track active tween to allow termination
	private Tween activeTween;

	public override void _Ready()
	{
		// Set pivot offset to center of size
		PivotOffset = Size / 2;

		Control controlPositionNode = fight.GetNode<Control>("Background/VBoxContainer/ChooseAttackAbilities");
		trailNode = fight.GetNode<Panel>("Background/NextPhase/Panel3");

		// The slide travels down exactly this control's height, from Y = 0.
		endPosition = controlPositionNode.Size.Y;

		defaultSize = Size;

		// Stretch the second trail panel to the slider end
		var secondTrailNode = fight.GetNode<Panel>("Background/NextPhase/Panel2");

		// Trail height is the full travel plus the button, e.g. endPosition 300 and slider height
		// 60 give 360.
		CreateTween().TweenProperty(secondTrailNode, "size", new Vector2(secondTrailNode.Size.X, endPosition + Size.Y), 0.1).SetTrans(Tween.TransitionType.Cubic);

		secondTrailNode.Visible = true;
	}

	public override void _Process(double delta)
	{
		
		trailNode.Visible = true;

		// Stretch trailNode
		trailNode.Size = new Vector2(trailNode.Size.X, Position.Y + Size.Y);
	}

	public void SlideAnimation()
	{
		// Terminate the pre-existing tween if it exists
		if (activeTween != null)
		{
			// Stopping keeps two tweens from driving position at once.
			activeTween.Stop();
		}

		// Create a new tween
		activeTween = CreateTween();

		// Slide Next Phase button to slider end position

		activeTween.TweenProperty(this, "position", new Vector2(Position.X, 0 + endPosition), 0.5)
			.SetTrans(Tween.TransitionType.Expo)
			.SetEase(Tween.EaseType.Out);

		// Reset when finished
		activeTween.Finished += Tween_Finished;

		ignoreInput = true;
	}

	public void ResetPosition()
	{
		lastPosition = 0;

		// Tween color
		CreateTween().TweenProperty(this, "self_modulate", new Color("#b6cc3f"), 0.1);

		Position = new Vector2(Position.X, 0);
	}

	private void Tween_Finished()
	{

		GD.Print("Tween finished!");

		// DISCONNECT THE SIGNAL

		if (activeTween != null)
		{
			// Detach before dropping the reference; each SlideAnimation subscribes a fresh tween,
			// so the handler runs once per slide.
			activeTween.Finished -= Tween_Finished;

			activeTween = null;
		}

		// Reset Next Phase button position

		var positionTween = CreateTween().TweenProperty(this, "position", new Vector2(Position.X, 0), 0.3f)
			.SetTrans(Tween.TransitionType.Expo);

		lastPosition = 0;

		mousePositionYDelta = 0f;

		// Set color to default state
		CreateTween().TweenProperty(this, "self_modulate", new Color("#F09D51"), 0.1);

		CreateTween().TweenProperty(this, "self_modulate", new Color("#F09D51"), 0.1);

		// Reset anchors
		CreateTween().TweenProperty(this, "anchor_top", 0.0, 0.1f).SetTrans(Tween.TransitionType.Expo);
		CreateTween().TweenProperty(this, "anchor_bottom", 1.0, 0.1f).SetTrans(Tween.TransitionType.Expo);

		// Set right away, while the return and color tweens are still running.
		tweenFinished = true;
	}

	public void HighlightSlider()
	{
		
		// Tween color
		CreateTween().TweenProperty(this, "self_modulate", new Color("#AFCF59"), 0.1)
			.SetTrans(Tween.TransitionType.Expo);

		Position += new Vector2(0f, 10f);
	}

	public void UnhighlightSlider(bool mouseDown)
	{
		// Color and the 10 px offset from HighlightSlider stay while the mouse is held.
		if (!mouseDown)
		{
			// Tween color
			CreateTween().TweenProperty(this, "self_modulate", new Color("#F09D51"), 0.1);

			// Reset position
			Position = new Vector2(0f, 0f);
		}
	}
}
