/*
 * One cell of a minesweeper-style grid owned by an scr_minesweeper. Hovering grows and tints the
 * cell's Panel, and a left click collapses it to its centre and reports the tile through
 * minesweeper.TileClicked. HandlePress then reveals the tile. A safe tile turns green and adds
 * winPerClick to the shared loot and click count. A mine turns red, sets the shared state to
 * InActive so every tile stops taking input, then plays the loss animation and ends the event. The
 * disabled flag and minesweeper.state together gate all input.
 */
using Godot;
using System;

public partial class scr_minesweeper_tile : Control
{
	/// <summary>
	/// Decides which branch HandlePress and LoseAnimation take: red for a mine, green otherwise.
	/// </summary>
	public bool mine = false;

	public scr_minesweeper minesweeper;
	
	public Panel panel;
	
	/// <summary>
	/// Starts true, so the tile ignores hover and clicks until something sets it false. Clicking
	/// sets it back to true.
	/// </summary>
	public bool disabled = true;
	
	private bool mouseInside = false;
	
	public override void _Ready()
	{
		panel = GetNode<Panel>("Panel");
		panel.MouseEntered += Panel_MouseEntered;
		panel.MouseExited += Panel_MouseExited;
		panel.GuiInput += Panel_GuiInput;
		
		base._Ready();
	}

	/// <summary>
	/// Reveals the rest of the board after a mine is hit. Tiles already disabled are treated as
	/// revealed: their labels are cleared and they are skipped.
	/// </summary>
	private async void LoseAnimation()
	{
		var ignoreArr = new Godot.Collections.Array<scr_minesweeper_tile>();
		for (int y = 0; y < minesweeper.height; y++)
		{
			for (int x = 0; x < minesweeper.width; x++)
			{
				var tile = minesweeper.GetTile(x, y);
				if (tile.disabled)
				{
					tile.GetNode<Label>("Panel/Label").Text = "";
					ignoreArr.Add(tile);
				}
			}
		}

		// All tints are queued on one tween, so they play one after another in row-major order at
		// 0.025 s each. For example, a 5x5 board with 3 revealed tiles takes 22 steps, about 0.55
		// s. The alpha of 77 keeps these unclicked tiles translucent, unlike the revealed ones.
		var tween = CreateTween();
		for (int y = 0; y < minesweeper.height; y++)
		{
			for (int x = 0; x < minesweeper.width; x++)
			{
				var tile = minesweeper.GetTile(x, y);

				if (!ignoreArr.Contains(tile))
				{
					if (tile.mine)
					{
						tween.TweenProperty(tile.panel, "self_modulate", new Color("D93D3D77"), 0.025f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
					}
					else
					{
						tween.TweenProperty(tile.panel, "self_modulate", new Color("AFCF5977"), 0.025f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
					}
				}
			}
		}
		// The 2 s timer starts when the tints are queued, not when they finish.
		await ToSignal(GetTree().CreateTimer(2f), "timeout");
		minesweeper.EndRandomEvent();
	}

	public void HandlePress()
	{
		if (mine)
		{
			// The restore runs inside a callback, so it starts on a later frame. Each anchor gets
			// its own tween, so the panel grows back from the click collapse with all four sides
			// moving in parallel.
			var tween = CreateTween();
			tween.TweenCallback(Callable.From(() => {
				tween = CreateTween();
				tween.TweenProperty(panel, "anchor_left", 0f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
				tween = CreateTween();
				tween.TweenProperty(panel, "anchor_right", 1f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
				tween = CreateTween();
				tween.TweenProperty(panel, "anchor_top", 0f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
				tween = CreateTween();
				tween.TweenProperty(panel, "anchor_bottom", 1f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
				tween = CreateTween();
				tween.TweenProperty(panel, "self_modulate", new Color("D93D3D"), 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
				// Chained only to the colour tween, so the loss animation starts after the 0.2 s
				// red fade.
				tween.TweenCallback(Callable.From(() => {
					LoseAnimation();
				}));
			}));
			// Set immediately, before the callback runs, so further clicks and hovers on every
			// tile are ignored at once.
			minesweeper.state = GameState.InActive;
		}
		else
		{
			var tween = CreateTween();
			tween.TweenCallback(Callable.From(() => {
				tween = CreateTween();
				tween.TweenProperty(panel, "anchor_left", 0f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
				tween = CreateTween();
				tween.TweenProperty(panel, "anchor_right", 1f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
				tween = CreateTween();
				tween.TweenProperty(panel, "anchor_top", 0f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
				tween = CreateTween();
				tween.TweenProperty(panel, "anchor_bottom", 1f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
				tween = CreateTween();
				tween.TweenProperty(panel, "self_modulate", new Color("AFCF59"), 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
				
			}));
			// The green reveal still plays, but no reward is given once the game is inactive. For
			// example, with winPerClick = 10 the label shows "+10" and lootedScrab rises by 10.
			if (minesweeper.state == GameState.InActive) { return; }
			GetNode<Label>("Panel/Label").Text = "+" + minesweeper.winPerClick.ToString();
			minesweeper.lootedScrab += minesweeper.winPerClick;
			minesweeper.clickCount += 1;
		}
	}

	private void Panel_GuiInput(InputEvent @event)
	{
		if (disabled) { return; }
		if (minesweeper.state == GameState.InActive) { return; }
		if (@event.IsActionPressed("MouseLeftClick"))
		{
			// Disabling first stops a second click on the same tile from being counted again.
			disabled = true;
			// Moving all anchors to 0.5 shrinks the panel to zero size at its centre. HandlePress
			// restores the anchors to 0 and 1.
			CreateTween().TweenProperty(panel, "anchor_left", 0.5f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.In);
			CreateTween().TweenProperty(panel, "anchor_right", 0.5f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.In);
			CreateTween().TweenProperty(panel, "anchor_top", 0.5f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.In);
			CreateTween().TweenProperty(panel, "anchor_bottom", 0.5f, 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.In);
			minesweeper.TileClicked(this);
		}
	}

	private void Panel_MouseExited()
	{
		if (disabled) { return; }
		if (minesweeper.state == GameState.InActive) { return; }
		CreateTween().TweenProperty(panel, "anchor_left", 0f, 0.1f).SetTrans(Tween.TransitionType.Quad);
		CreateTween().TweenProperty(panel, "anchor_right", 1f, 0.1f).SetTrans(Tween.TransitionType.Quad);
		CreateTween().TweenProperty(panel, "anchor_top", 0f, 0.1f).SetTrans(Tween.TransitionType.Quad);
		CreateTween().TweenProperty(panel, "anchor_bottom", 1f, 0.1f).SetTrans(Tween.TransitionType.Quad);
		CreateTween().TweenProperty(panel, "self_modulate", new Color("E8E9EB"), 0.2f).SetTrans(Tween.TransitionType.Cubic);
		mouseInside = false;
	}

	private void Panel_MouseEntered()
	{
		if (disabled) { return; }
		if (minesweeper.state == GameState.InActive) { return; }
		// Anchors of -0.05 and 1.05 enlarge the panel by 5% of the tile size on each side.
		// Panel_MouseExited returns them to 0 and 1.
		CreateTween().TweenProperty(panel, "anchor_left", -0.05f, 0.1f).SetTrans(Tween.TransitionType.Quad);
		CreateTween().TweenProperty(panel, "anchor_right", 1.05f, 0.1f).SetTrans(Tween.TransitionType.Quad);
		CreateTween().TweenProperty(panel, "anchor_top", -0.05f, 0.1f).SetTrans(Tween.TransitionType.Quad);
		CreateTween().TweenProperty(panel, "anchor_bottom", 1.05f, 0.1f).SetTrans(Tween.TransitionType.Quad);
		CreateTween().TweenProperty(panel, "self_modulate", new Color("F09D51"), 0.2f).SetTrans(Tween.TransitionType.Cubic);
		mouseInside = true;
	}
}
