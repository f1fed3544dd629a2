/*
 * Scrolls one slot-machine reel: each physics tick moves its symbols down by speed and replaces
 * any that pass the bottom with a new draw at the top. ToggleSpin sets a tick countdown; at zero,
 * Stagger may extend it, then tweens snap symbols into rows and the last reel calls FinishSpin.
 * The symbols list stays bottom-first, which GetShowingSymbols relies on.
 */
using Godot;
using System;
using System.Linq;

public partial class scr_reel : Panel
{
	public bool IsSpinning => isSpinning;

	private bool isSpinning;
	private Control symbolContainer;
	[Export] private scr_slot_machine slotMachine;
	[Export] private int speed;
	private Godot.Collections.Array<scr_symbol> symbols;

	private int spinDuration = 1000;
	private bool stopSpinning = false;
	private bool didStagger;
	[Export] private bool lastReel;
	[Export] public bool canStagger;
	private int reelIndex;
	[Export] public bool wild;
	public bool allowFreeGames = true;
	int seperation;

    public override void _Ready()
	{
		symbols = new Godot.Collections.Array<scr_symbol>();
		symbolContainer = GetNode<Control>("Symbols");
		// Builds bottom-first: i = 3 sits two rows down, i = 0 one row above the top, hidden, so
		// symbols[0] is the lowest.
		for (int i = 3; i >= 0; i--)
		{
			scr_symbol symbol = slotMachine.GetRandomSymbol();
			symbol.Position = new Vector2(0, symbol.Size.Y * (i - 1) + seperation * (i -1));
			symbols.Add(symbol);
			symbolContainer.AddChild(symbol);
		}

		reelIndex = GetIndex();
        base._Ready();
    }

	/// <summary>
	/// Returning true keeps spinning past the countdown: 50 more ticks while earlier reels are
	/// unfinished, or one 65-tick extension when the machine asks; wild reels never extend.
	/// </summary>
	private bool Stagger()
	{
		if (wild) return false;
		if (canStagger)
		{
			if (!slotMachine.PreviousReelsDone(reelIndex))
			{
				spinDuration = 50;

				return true;
			}
			else if (!didStagger && slotMachine.ShouldStagger(reelIndex))
			{
				spinDuration = 65;
				didStagger = true;
				return true;
			}
			else if (didStagger)
			{
				return spinDuration > 0;
			}
		}
		return false;
	}

	public override void _PhysicsProcess(double delta)
	{
		if (!isSpinning) { return; }

		for (int i = symbols.Count - 1; i >= 0; i--)
        {
			var symbol = symbols[i];

			// Stops only on the loop's final pass, after every other symbol has moved this tick.
			if (stopSpinning && i == 0 && !Stagger())
			{
				isSpinning = false;
				stopSpinning = false;
				for (int j = symbols.Count - 1; j >= 0; j--)
				{
					var newSymbol = symbols[j];

					var tween = CreateTween();

					if (didStagger)
					{
						// Row j lands (2 - j) rows down, so j = 0..2 fill the visible rows and j =
						// 3 waits above; staggered stops ease twice as long.
						tween.TweenProperty(newSymbol, "position", new Vector2(0, symbol.Size.Y * (2 - j) + seperation * (2 - j)), 0.6f)
						.SetTrans(Tween.TransitionType.Back).SetEase(Tween.EaseType.Out);
					}
					else
					{
						tween.TweenProperty(newSymbol, "position", new Vector2(0, symbol.Size.Y * (2 - j) + seperation * (2 - j)), 0.3f)
						.SetTrans(Tween.TransitionType.Back).SetEase(Tween.EaseType.Out);
					}
				}
				didStagger = false;
				if (lastReel)
				{
					slotMachine.FinishSpin();
				}
				return;
			}

			symbol.Position += new Vector2(0, speed);

			if (symbol.Position.Y > symbol.Size.Y * 3 + seperation * 3)
            {
				float distanceToDestroy = symbol.Position.Y - 
					(symbol.Size.Y * 3 + seperation * 3);
				symbol.QueueFree();
				symbols.RemoveAt(i);

				scr_symbol newSymbol;
				// Redraws until the symbol is under its per-reel cap (0 means uncapped), rejecting
				// Star when free games are off; each reject is freed.
				while (true)
				{
					newSymbol = slotMachine.GetRandomSymbol();
					if (newSymbol.maxReelOccurance == 0) break;
					int count = 0;

					if (!allowFreeGames)
					{
						if (newSymbol.SymbolName == "Star") { newSymbol.QueueFree(); continue; }
					}

					foreach (var setSymbol in symbols)
					{
						if (newSymbol.SymbolName.Equals(setSymbol.SymbolName))
						{
							count++;
						}
					}
					if (count < newSymbol.maxReelOccurance) break;
					newSymbol.QueueFree();
				}
				if (wild) { newSymbol.QueueFree(); newSymbol = slotMachine.GetWildSymbol(); }
				newSymbol.Position = new Vector2(0, -symbol.Size.Y - seperation + distanceToDestroy);
				newSymbol.Name = newSymbol.Name;
				symbols.Add(newSymbol);
				symbolContainer.AddChild(newSymbol);
			}
        }

		spinDuration = Mathf.Max(spinDuration - 1, 0);
		stopSpinning = spinDuration <= 0;
    }

	public Godot.Collections.Array<scr_symbol> GetShowingSymbols()
	{
		// Slice's end is exclusive, dropping the hidden top symbol; reversing lists the three
		// visible ones top to bottom.
		var currentSymbols = symbols.Slice(0, symbols.Count - 1);
		currentSymbols.Reverse();
		return currentSymbols;
	}

	public void ToggleSpin(int duration)
    {
		spinDuration = duration;
		// Flips rather than sets, so a call mid-spin halts the reel at once without the snapping
		// tween.
		isSpinning = !isSpinning;
    }
}
