/*
 * Runs a slot-machine mini-game on a Control. _Ready expands symbolList by symbolCount into a
 * weighted pool, and GetRandomSymbol draws from it. Spin starts each reel with a growing delay.
 * The reels then call back into PreviousReelsDone, ShouldStagger and FinishSpin. FinishSpin scores
 * the stopped grid and adds the result to TotalWin, and a "Star" win opens a pick panel whose
 * buttons grant extra winnings or extra spins played with random wild reels. Counters are kept in
 * Label texts through properties, and EndRandomEvent hands the camera and winnings back to the
 * player once no spins remain.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class scr_slot_machine : Control
{
	/*--------------*/
	/*    LISTS     */
	/*--------------*/
	Godot.Collections.Array<scr_symbol> symbols;
	/// <summary>
	/// Stored only as the label's text, so reads parse whatever the label currently shows.
	/// </summary>
	private int FreeGamesScrabWin
	{
		get => GetNode<Label>("FreeGamesPanel/Multiplier").Text.ToInt();
		set => GetNode<Label>("FreeGamesPanel/Multiplier").Text = value.ToString();
	}
	
	private int WonFreeGames
	{
		// The setter appends " Extra Spin(s)", so splitting on "E" leaves just the number part
		// before parsing.
		get => GetNode<Label>("FreeGamesPanel/FreeGames").Text.Split("E")[0].ToInt();
		set => GetNode<Label>("FreeGamesPanel/FreeGames").Text = value.ToString() + " Extra Spin(s)";
	}
	private int PicksLeft
	{
		// Splitting on "L" strips the " Left" suffix added by the setter.
		get => GetNode<Label>("FreeGamesPanel/PicksLeft").Text.Split("L")[0].ToInt();
		set => GetNode<Label>("FreeGamesPanel/PicksLeft").Text = value.ToString() + " Left";
	}
	
	/// <summary>
	/// Remaining spins, shared by normal and extra spins; Spin refuses to run once this reaches
	/// zero.
	/// </summary>
	private int GamesLeft
	{
		get => GetNode<Label>("UI/VBoxContainer/HBoxContainer/FreeGamesLeft2").Text.ToInt();
		set => GetNode<Label>("UI/VBoxContainer/HBoxContainer/FreeGamesLeft2").Text = value.ToString();
	}
	private int TotalWin
	{
		get => GetNode<Label>("UI/VBoxContainer/HBoxContainer2/TotalWin").Text.ToInt();
		set => GetNode<Label>("UI/VBoxContainer/HBoxContainer2/TotalWin").Text = value.ToString();
	}
	
	[Export] Godot.Collections.Array<scr_symbol> symbolList;
	[Export] scr_symbol wildSymbol;
	/// <summary>
	/// symbolCount[i] is how many copies of symbolList[i] go into the pool, so it must not have
	/// more entries than symbolList.
	/// </summary>
	[Export] Godot.Collections.Array<int> symbolCount;
	
	Control reels;
	public scr_player_overworld player;
	/// <summary>
	/// Number of Stars on the triggering spin, later used to bias how many reels turn wild during
	/// extra spins.
	/// </summary>
	private int freeGamesSymbolCount;
	/// <summary>
	/// Scales the summed symbol multipliers before they are added to TotalWin.
	/// </summary>
	private int scrabMult = 2;
	
	public Godot.Collections.Array<scr_symbol> Symbols => symbols;
	
	Camera2D camera;
	/// <summary>
	/// Extra spins still to play from the last pick round; while positive, Spin takes the wild-reel
	/// branch.
	/// </summary>
	private int extraGamesLeft;

	
	AudioStreamPlayer winningPlayer;
	/// <summary>
	/// Example pool build: symbolCount [3, 1] over symbols A and B gives [A, A, A, B], so A is
	/// drawn three times in four.
	/// </summary>
	public override void _Ready()
	{
		GamesLeft = 5;
		reels = GetNode<HBoxContainer>("Panel/ReelContainer");
		base._Ready();
		symbols = new Godot.Collections.Array<scr_symbol>();
		int group = 0;
		foreach (int i in symbolCount)
		{
			for (int j = 0; j < i; j++)
			{
				symbols.Add(symbolList[group]);
			}

			group++;
		}

		Panel freeGamesPanel = GetNode<Panel>("FreeGamesPanel");
		
		// Hooks every TextureButton anywhere under the panel to the same pick handler.
		ConnectFreeGamesPanelButtons(freeGamesPanel);

		PlayStartSlotGameSound();
		
		winningPlayer = (AudioStreamPlayer)GetNode("mixkit-slot-1");
	}

	public void Spin()
	{
		GetNode<scr_spin_slider>("SpinSlider/Panel").disabled = true;
		if (GamesLeft <= 0) return;
		
		winningPlayer.Stop();
		
		PlaySpinButtonSound();
		PlaySpinningSound(true);
		
		// Decremented for both normal and extra spins, since won extra spins were already added to
		// GamesLeft.
		GamesLeft--;
		
		if (extraGamesLeft > 0)
		{
			extraGamesLeft--;
			if (extraGamesLeft == 0)
			{
				// The counter's highlight colour is reset as soon as the last extra spin begins.
				GetNode<Label>("UI/VBoxContainer/HBoxContainer/FreeGamesLeft2").SelfModulate = new Color("e8e9eb");
			}
			
			foreach (Node node in reels.GetChildren())
			{
				(node as scr_reel).wild = false;
			}
			
			// Draws from a normal distribution around Stars minus 3, with a deviation of 0.75,
			// then clamps the result to 0..2. For example, 4 Stars centre it on 1 wild reel, while
			// 3 Stars mostly give 0.
			int wildAmount = Mathf.Clamp(Mathf.RoundToInt(GD.Randfn(freeGamesSymbolCount - 3, 0.75f)), 0, 2);
        
			for (int i = 0; i < wildAmount; i++)
			{
				int random_index;
				scr_reel reel;
				// Retries until it hits a reel that is not yet wild, so there must be at least
				// wildAmount reels or the loop never ends.
				do {
					random_index = (int)(GD.Randi()%reels.GetChildCount());
					reel = reels.GetChild(random_index) as scr_reel;
				} while (reel.wild);
            
				reel.wild = true;
			}

			int toggleDelay = 0;
			foreach (Node node in reels.GetChildren())
			{

				scr_reel reel = node as scr_reel;
				// Extra spins disable anticipation staggering and Star-triggered free games on
				// every reel.
				reel.canStagger = false;
				reel.allowFreeGames = false;
				reel.ToggleSpin(60 + toggleDelay);
				// Each delay grows by 15 plus a tenth of itself, truncated: 0, 15, 31, 49, 68,
				// giving start values 60, 75, 91, 109 and 128 for five reels.
				toggleDelay += 15 + (int)(toggleDelay * 0.1f);
			}

			return;
		}
		
		int t = 0;
		foreach (Node node in reels.GetChildren())
		{

			scr_reel reel = node as scr_reel;
			// The first reel never staggers, because ShouldStagger needs at least one earlier reel
			// to inspect.
			if (reel.GetIndex() != 0) reel.canStagger = true;
			reel.wild = false;
			reel.allowFreeGames = true;
			reel.ToggleSpin(60 + t);
			t += 15 + (int)(t * 0.1f);
		}
	}

	private void ConnectFreeGamesPanelButtons(Node parent)
	{
		// Recursion stops at a button, so buttons nested inside buttons are not connected.
		if (parent is TextureButton button)
		{
			button.Pressed += () => FreeGamesButtonPressed(button);
		}
		else
		{
			foreach (Node child in parent.GetChildren())
				ConnectFreeGamesPanelButtons(child);
		}
	}

	private async void FreeGamesButtonPressed(TextureButton button)
	{
		// Ignores clicks once all picks are used.
		if (PicksLeft <= 0) return;
		PicksLeft -= 1;
		// Roughly even odds between a winnings prize and an extra-spins prize.
		if (GD.RandRange(0.0, 1.0) > 0.5)
		{
			// Normal draw with mean 2 and deviation 3; negative results are floored to 0, so a
			// pick can reveal 0.
			int scrab = Mathf.Max(Mathf.RoundToInt(GD.Randfn(2, 3)), 0);
			FreeGamesScrabWin += scrab;
			button.GetNode<Label>("Label").Text = scrab.ToString();
			button.Disabled = true;
			// The label starts fully transparent and the tween fades it in.
			button.GetNode<Label>("Label").SelfModulate = new Color("a5cf5900");
			CreateTween().TweenProperty(button.GetNode<Label>("Label"), "self_modulate", new Color("a5cf59ff"), 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.In);
		}
		else
		{
			// Mean 3 and deviation 2, clamped so each spin prize is between 1 and 6.
			int spinsThis = Mathf.Clamp(Mathf.RoundToInt(GD.Randfn(3, 2)), 1, 6);
			WonFreeGames += spinsThis;
			button.GetNode<Label>("Label").Text = spinsThis.ToString() + "FG";
			button.Disabled = true;
			button.GetNode<Label>("Label").SelfModulate = new Color("F09D5100");
			CreateTween().TweenProperty(button.GetNode<Label>("Label"), "self_modulate", new Color("F09D51ff"), 0.2f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.In);
		}

		// Only the final pick continues past here to close the panel and apply the totals.
		if (PicksLeft > 0) return;
		await ToSignal(GetTree().CreateTimer(2), SceneTreeTimer.SignalName.Timeout);
		PanelContainer slotPanel = this.GetNode<PanelContainer>("Panel");
		slotPanel.Visible = true;
		CreateTween().TweenProperty(slotPanel, "modulate", new Color(1, 1, 1), 0.7f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.In);
		
		GamesLeft += WonFreeGames;
		this.GetNode<Label>("UI/VBoxContainer/HBoxContainer/FreeGamesLeft2").SelfModulate = new Color("f09d51");
		// All won spins are marked as extra, so they run through Spin's wild branch.
		extraGamesLeft = WonFreeGames;
		if (FreeGamesScrabWin > 0)
		{
			TotalWin += FreeGamesScrabWin;
		}
		Panel freeGamesPanel = GetNode<Panel>("FreeGamesPanel");
		Tween freeGamesTween = CreateTween();
		freeGamesTween.TweenProperty(freeGamesPanel, "modulate", new Color(1,1,1,0), 1).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
		// Runs after the fade-out finishes. If every pick paid winnings, WonFreeGames is 0 and the
		// event can end here with no spins left.
		freeGamesTween.TweenCallback(Callable.From(() => {
            // FinishSpin leaves the slider disabled when free games start, so it is re-enabled
            // here.
            GetNode<scr_spin_slider>("SpinSlider/Panel").disabled = false;
			freeGamesPanel.Visible = false;
			// Clears revealed prizes so the panel can be reused by a later Star win.
			ResetFreeGamesPanelButtons(freeGamesPanel);
			if (GamesLeft <= 0) EndRandomEvent(TotalWin);
        }));
	}

	private void ResetFreeGamesPanelButtons(Node parent)
	{
		if (parent is TextureButton button)
		{
			button.GetNode<Label>("Label").Text = "";
			button.Disabled = false;
		}
		else
		{
			foreach (Node child in parent.GetChildren())
				ResetFreeGamesPanelButtons(child);
		}
	}

	/// <summary>
	/// winLength is the Star count, which becomes the number of picks. The 2-second wait lets the
	/// win animations show first.
	/// </summary>
	public async void StartFreeGames(int winLength)
	{
		await ToSignal(GetTree().CreateTimer(2), SceneTreeTimer.SignalName.Timeout);
		PicksLeft = winLength;
		freeGamesSymbolCount = winLength;
		WonFreeGames = 0;
		FreeGamesScrabWin = 0;
		Panel freeGamesPanel = GetNode<Panel>("FreeGamesPanel");
		freeGamesPanel.Visible = true;
		CreateTween().TweenProperty(freeGamesPanel, "modulate", new Color(1,1,1), 0.7f).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.In);
		
		PanelContainer slotPanel = this.GetNode<PanelContainer>("Panel");
		Tween slotPanelTween = CreateTween();
		
		slotPanelTween.TweenProperty(slotPanel, "modulate", new Color(1, 1, 1, 0), 1).SetTrans(Tween.TransitionType.Expo).SetEase(Tween.EaseType.Out);
		slotPanelTween.TweenCallback(Callable.From(() => {
			slotPanel.Visible = false;
        }));
	}

	/// <summary>
	/// Finds the first run in a1 that is a2.Count long, where each a1 entry equals the pattern
	/// entry or is "Wild". ind is the run start and i the scan position; on a mismatch only the
	/// start advances. Example with a1 [Cherry, Bell, Cherry, Wild, Cherry] and three Cherries:
	/// index 2, length 3, true.
	/// </summary>
	private bool ArrayContainsArray(Godot.Collections.Array<string> a1, Godot.Collections.Array<string> a2, out int index, out int length)
	{
		int ind = 0;
		int i = 0;
		while (i - ind <= a2.Count - 1)
		{
			// Running off the end of a1 leaves a partial length, which makes the result false.
			if (i >= a1.Count) break;
			if (a1[i].Equals(a2[i-ind]) || a1[i].Equals("Wild"))
			{
				i++;
				continue;
			};
			ind++;
			// i is kept rather than rewound, which works because the only caller fills a2 with one
			// repeated name.
			if (i < ind) i = ind;
		}

		index = ind;
		length = i - ind;

		if (i - ind == a2.Count) return true;
		return false;
	}
	
	/// <summary>
	/// Returns true only if every reel left of reelIndex has stopped. It plays the snap sounds once
	/// up front, then again for each stopped reel checked before the first spinning one.
	/// </summary>
	public bool PreviousReelsDone(int reelIndex)
	{
		PlaySnapSound();
		PlayMechanicalSnapSound();
		for (int i = 0; i < reelIndex; i++)
		{
			if ((reels.GetChild(i) as scr_reel).IsSpinning) return false;
			
			PlaySnapSound();
			PlayMechanicalSnapSound();
		}
		
		return true;
	}

	/// <summary>
	/// Decides whether reel reelIndex should delay for anticipation, using only the reels before
	/// it. It dims the visible symbols and relights the candidate groups as it decides.
	/// </summary>
	public bool ShouldStagger(int reelIndex)
	{
		List<Godot.Collections.Array<scr_symbol>> shownSymbols = new List<Godot.Collections.Array<scr_symbol>>();
		
		for (int i = 0; i < reelIndex; i++)
		{
			scr_reel reel = reels.GetChild(i) as scr_reel;
			shownSymbols.Add(reel.GetShowingSymbols());
		}
		
		List<Godot.Collections.Array<scr_symbol>> shownVertical = new List<Godot.Collections.Array<scr_symbol>>();
		List<Godot.Collections.Array<string>> shownNames = new List<Godot.Collections.Array<string>>();
		// Transposes reel columns into rows: shownVertical[i] is row i across the earlier reels.
		for (int i = 0; i < shownSymbols[0].Count; i++)
		{
			shownVertical.Add(new Godot.Collections.Array<scr_symbol>());
			shownNames.Add(new Godot.Collections.Array<string>());
			for (int j = 0; j < shownSymbols.Count; j++)
			{
				shownVertical[i].Add(shownSymbols[j][i]);
				shownNames[i].Add(shownSymbols[j][i].SymbolName);
			}
		}
		
		bool anticipate = false;
		List<Godot.Collections.Array<scr_symbol>> wins = new List<Godot.Collections.Array<scr_symbol>>();
		
		foreach (scr_symbol symbol in symbolList)
		{
			if (symbol.winBasedOnImageOccurance)
			{
				Godot.Collections.Array<scr_symbol> symbols = new Godot.Collections.Array<scr_symbol>();
				for (int i = 0; i < shownVertical.Count; i++)
				{
					for (int j = 0; j < shownVertical[0].Count; j++)
					{
						if (shownVertical[i][j].SymbolName.Equals(symbol.SymbolName)) symbols.Add(shownVertical[i][j]);
					}
				}

				// Count-based symbols anticipate when at least StaggerCount are already visible
				// and the still-missing count fits the reels left. Example: 5 reels, reelIndex 3,
				// winRowCount 3, 2 visible gives 3 - 2 <= 2, so the reel staggers.
				if (symbols.Count >= symbol.StaggerCount && symbol.winRowCount - symbols.Count <= reels.GetChildCount() - reelIndex)
				{
					anticipate = true;
					wins.Add(symbols);
				}
			}
		}
		
		for (int i = 0; i < shownVertical.Count; i++)
		{
			Godot.Collections.Array<string> names = shownNames[i];
			Godot.Collections.Array<scr_symbol> shown = shownVertical[i];
			foreach (scr_symbol symbol in symbols)
			{
				if (!symbol.winBasedOnImageOccurance)
				{
					// Walks left from the reel just before reelIndex while the name matches or is
					// "Wild".
					int j = reelIndex-1;
					var symbolsDown = new Godot.Collections.Array<scr_symbol>();
					while (j >= 0 && (names[j].Equals(symbol.SymbolName) || names[j].Equals("Wild")))
					{
						symbolsDown.Add(shown[j]);
						j--;
					}
					
					int length = reelIndex - j;
					if (length > symbol.StaggerCount && symbol.winRowCount - length <= reels.GetChildCount()-1 - reelIndex)
					{
						anticipate = true;
						wins.Add(symbolsDown);
					}
				}
			}
		}

		if (anticipate)
		{
			// Everything is dimmed to 0.4 first, so only the candidate groups brighten afterwards.
			for (int i = 0; i < shownSymbols[0].Count; i++)
			{
				for (int j = 0; j < shownSymbols.Count; j++)
				{
					CreateTween().TweenProperty(shownSymbols[j][i].symbolTexture, "modulate", new Color(1, 1, 1, 0.4f), 0.1f).SetTrans(Tween.TransitionType.Cubic);
				}
			}
			
			foreach (Godot.Collections.Array<scr_symbol> winning in wins)
			{
				foreach (scr_symbol symbol in winning)
				{
					CreateTween().TweenProperty(symbol.symbolTexture, "modulate", new Color(1, 1, 1), 0.1f).SetTrans(Tween.TransitionType.Cubic);
					PlayWinningSound();
				}
			}
		}
		
		return anticipate;
	}

	/// <summary>
	/// Scores the grid after all reels stop. Every symbol is dimmed to 0.3 first, and winning ones
	/// are brightened and animated.
	/// </summary>
	public async void FinishSpin()
	{
		List<Godot.Collections.Array<scr_symbol>> shownSymbols = new List<Godot.Collections.Array<scr_symbol>>();
		
		foreach (Node node in reels.GetChildren())
		{
			scr_reel reel = node as scr_reel;
			shownSymbols.Add(reel.GetShowingSymbols());
		}
		
		List<Godot.Collections.Array<scr_symbol>> shownVertical = new List<Godot.Collections.Array<scr_symbol>>();
		List<Godot.Collections.Array<string>> shownNames = new List<Godot.Collections.Array<string>>();
		for (int i = 0; i < shownSymbols[0].Count; i++)
		{
			shownVertical.Add(new Godot.Collections.Array<scr_symbol>());
			shownNames.Add(new Godot.Collections.Array<string>());
			for (int j = 0; j < shownSymbols.Count; j++)
			{
				shownVertical[i].Add(shownSymbols[j][i]);
				shownNames[i].Add(shownSymbols[j][i].SymbolName);
				
				CreateTween().TweenProperty(shownSymbols[j][i].symbolTexture, "modulate", new Color(1, 1, 1, 0.3f), 0.1f).SetTrans(Tween.TransitionType.Cubic);
				PlaySnapSound();
				PlayMechanicalSnapSound();
			}
		}
		
		float mult = 0;
		
		bool startFreeGames = false;
		foreach (scr_symbol symbol in symbolList)
		{
			if (symbol.winBasedOnImageOccurance)
			{
				var symbolsInRow = new Godot.Collections.Array<scr_symbol>();
				for (int i = 0; i < shownVertical.Count; i++)
				{
					for (int j = 0; j < shownVertical[0].Count; j++)
					{
						if (shownVertical[i][j].SymbolName.Equals(symbol.SymbolName)) symbolsInRow.Add(shownVertical[i][j]);
					}
				}

				// Count-based symbols pay on total count anywhere. The multiplier index is count
				// minus winRowCount, so 4 found with winRowCount 3 reads MultiplierList[1].
				if (symbolsInRow.Count >= symbol.winRowCount)
				{
					mult += symbol.MultiplierList[symbolsInRow.Count - symbol.winRowCount];
					foreach (scr_symbol s in symbolsInRow)
					{
						Tween winTween = CreateTween();
						winTween.TweenProperty(s.symbolTexture, "modulate", new Color(1, 1, 1), 0.2f).SetTrans(Tween.TransitionType.Cubic);
						winTween.TweenCallback(Callable.From(() => {
							s.PlayAnimation();
						}));
					}

					if (symbol.SymbolName == "Star")
					{
						// StartFreeGames waits asynchronously, so scoring continues without
						// waiting for the pick panel.
						StartFreeGames(symbolsInRow.Count);
						startFreeGames = true;
						PlayStarSound();
					}
				}
			}
		}
		
		for (int i = 0; i < shownVertical.Count; i++)
		{
			Godot.Collections.Array<string> names = shownNames[i];
			Godot.Collections.Array<scr_symbol> shown = shownVertical[i];

			var winningSymbols = new Godot.Collections.Array<Godot.Collections.Array<scr_symbol>>();
			
			foreach (scr_symbol symbol in symbolList)
			{
				if (!symbol.winBasedOnImageOccurance)
				{
					var bestWin = new Godot.Collections.Array<scr_symbol>();
					// Tries each run length from winRowCount up to the reel count, keeping the
					// longest match found in this row.
					for (int j = symbol.winRowCount - 1; j < reels.GetChildCount(); j++)
					{
						Godot.Collections.Array<string> list = new Godot.Collections.Array<string>();
						list.Resize(j + 1);
						list.Fill(symbol.SymbolName);
						bool match = ArrayContainsArray(names, list, out int index, out int length);
						if (match && bestWin.Count < list.Count) bestWin = shown.Slice(index, length);
					}

					if ( bestWin.Count > 0)
					{
						winningSymbols.Add(bestWin);
					}
				}
			}

			foreach (Godot.Collections.Array<scr_symbol> l in winningSymbols)
			{
					// The paying symbol is the first non-Wild member of the run, and the run
					// length sets its multiplier index.
					scr_symbol symbol = l.Where(win => win.SymbolName != "Wild").ToArray()[0];
					mult += symbol.MultiplierList[l.Count - symbol.winRowCount];
					foreach (scr_symbol s in l)
					{
						Tween captureTween = CreateTween();
						captureTween.TweenProperty(s.symbolTexture, "modulate", new Color(1, 1, 1), 0.3f).SetTrans(Tween.TransitionType.Cubic);
						captureTween.TweenCallback(Callable.From(() => {
							s.PlayAnimation();
						}));
					}
					PlayWinningSound();
			}
		}

		// The scaled total is truncated, so a mult of 1.75 with scrabMult 2 adds 3.
		TotalWin += (int)(scrabMult * mult);
		
		if (!startFreeGames) GetNode<scr_spin_slider>("SpinSlider/Panel").disabled = false;

		PlaySpinningSound(false);
		
		// When free games started, the pick panel's closing callback decides whether to end
		// instead.
		if (GamesLeft <= 0 && !startFreeGames)
		{
			await ToSignal(GetTree().CreateTimer(2), SceneTreeTimer.SignalName.Timeout);
			EndRandomEvent(TotalWin);
			
		}
	}

	public scr_symbol GetRandomSymbol()
	{
		// Falls back to a uniform draw over symbolList while the weighted pool does not exist yet,
		// that is, before _Ready runs. It returns a duplicate rather than the pooled instance.
		if (symbols == null) return symbolList[(int)(GD.Randi() % symbolList.Count)].Duplicate() as scr_symbol;
		return symbols[(int)(GD.Randi() % symbols.Count)].Duplicate() as scr_symbol;
	}

	public scr_symbol GetWildSymbol()
	{
		return wildSymbol.Duplicate() as scr_symbol;
	}
	
	private void PlayStarSound()
	{
		((AudioStreamPlayer)GetNode("star")).Play();
	}
	
	/// <summary>
	/// Public so the reels can trigger it. Spin stops the same player at the start of each spin.
	/// </summary>
	public void PlayWinningSound()
	{
		winningPlayer.Play();
	}
	
	private void PlaySnapSound()
	{
		((AudioStreamPlayer)GetNode("snapIn")).Play();
	}
	
	private void PlayMechanicalSnapSound()
	{
		((AudioStreamPlayer)GetNode("mechanicalSnap")).Play();
	}
	
	private void PlaySpinButtonSound()
	{
		AudioStreamPlayer spinButton = (AudioStreamPlayer)GetNode("spinButton");
		AudioStreamPlayer buttonPressed = (AudioStreamPlayer)GetNode("slotmachineButtonPressed");
		
		spinButton.Play();
		buttonPressed.Play();
		
		
	}

	private void PlayStartSlotGameSound()
	{
		((AudioStreamPlayer)GetNode("startSlotGame")).Play();
	}
	
	/// <summary>
	/// Starts both spinning loops for true and stops both for false; FinishSpin is what stops them.
	/// </summary>
	private void PlaySpinningSound(bool play)
	{
		AudioStreamPlayer spinning = (AudioStreamPlayer)GetNode("spinning");
		AudioStreamPlayer spinningSynth = (AudioStreamPlayer)GetNode("spinningSynthArp");
		
		if (play)
		{
			spinning.Play();
			spinningSynth.Play();
		}
		else
		{
			spinning.Stop();
			spinningSynth.Stop();
		}
	}
	
	/// <summary>
	/// Detaches this node from the root rather than freeing it. It then moves the current camera
	/// back to the player's Camera2D and credits the winnings, so player must be set beforehand.
	/// </summary>
	public void EndRandomEvent(int wonValue)
	{
		scr_globals.rootNode.RemoveChild(this);
		scr_globals.currentCamera.Enabled = false;
		scr_globals.currentCamera = player.GetNode<Camera2D>("Camera2D");
		scr_globals.currentCamera.Enabled = true;
		
		player.Balance += wonValue;
		player.UpdatePlayerGui();

		winningPlayer.Stop();
	}

	/// <summary>
	/// Records this node's camera as current, so EndRandomEvent can later disable it.
	/// </summary>
	public void _OnTreeEntered()
	{
		scr_globals.currentCamera = GetNode<Camera2D>("Camera2D");
	}
}
