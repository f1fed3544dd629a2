// Stand-in scenes: the game's .tscn files are not part of the project, so each scene's node tree is
// built here in code, holding only the nodes that the scripts look up (names and types as they use them),
// the exported values a job needs and the signal connections that the scripts' handlers expect.
using System;
using System.Linq;
using Godot;

namespace Host
{
	public static class Scenes
	{
		public const string GameRoot = "res://Scenes/sce_game_root.tscn";
		public const string Level1 = "res://Scenes/World/LevelRooms/sce_level_1.tscn";

		private static bool registered;

		public static void Register()
		{
			if (registered) return;
			registered = true;
			Add(GameRoot, () => new scr_game_root().N("GameRoot"));
			Add("res://Scenes/Menu/sce_menu_main_ui.tscn", MainMenu);
			Add("res://Scenes/Menu/sce_menu_options_ui.tscn", OptionsMenu);
			Add("res://Scenes/World/LevelSelect/sce_level_select.tscn", LevelSelect);
			Add("res://Scenes/Menu/sce_game_over.tscn", () => EndScreen("GameOver"));
			Add("res://Scenes/Menu/sce_game_won.tscn", () => EndScreen("GameWon"));
			Add("res://Scenes/Menu/sce_esc_menu.tscn", () => new Control().N("EscMenu"));
			Add("res://Scenes/World/LevelRooms/sce_level_tutorial.tscn", Tutorial);
			Add(Level1, LevelOne);
			Add("res://Scenes/Player/sce_player_overworld.tscn", Player);
			Add("res://Scenes/Enemy/sce_enemy.tscn", Enemy);
			Add("res://Scenes/Combat/sce_turnbased_fight.tscn", Fight);
			Add("res://Scenes/Combat/sce_ability_drag_target.tscn", () => new scr_ability_drag_target().N("AbilityDragTarget", new Label().N("Label")));
			Add("res://Scenes/RandomEvents/sce_slot_machine.tscn", SlotMachine);
			Add("res://Scenes/RandomEvents/sce_minesweeper.tscn", Minesweeper);
			Add("res://Scenes/RandomEvents/sce_minesweeper_tile.tscn", () => new scr_minesweeper_tile().N("MinesweeperTile", new Panel().N("Panel", new Label().N("Label"))));
			Add("res://Scenes/RandomEvents/sce_tower.tscn", Tower);
		}

		/// <summary>
		/// In Godot a PackedScene holds a node tree saved in a .tscn file; here each scene is given
		/// a function that builds its tree in code instead.
		/// </summary>
		private static void Add(string path, Func<Node> build) => ResourceLoader.Register(path, new PackedScene(build));

		// Names a node and gives it its children.
		public static T N<T>(this T node, string name, params Node[] children) where T : Node
		{
			node.Name = name;
			foreach (var child in children) node.AddChild(child);
			return node;
		}

		private static T With<T>(this T node, string property, Variant value) where T : GodotObject
		{
			node.Set(property, value);
			return node;
		}

		private static T On<T>(this T node, string signal, Callable callable) where T : GodotObject
		{
			node.Connect(signal, callable);
			return node;
		}

		private static Label Text(string name, string text) => new Label { Text = text }.N(name);

		private static Node2D Hidden(Node2D node) { node.Visible = false; return node; }

		private static AudioStreamPlayer Sound(string name, bool autoplay = false) => new AudioStreamPlayer { Autoplay = autoplay }.N(name);

		// The menus call the main scene, as the main scene's own connections would.
		private static scr_game_root Root => (scr_game_root)scr_globals.rootNode;

		private static Node MainMenu() => new Control().N("MainMenu",
			new Button { Text = "Play" }.N("Play").On("pressed", Callable.From(() => Root.ShowLevelSelect())),
			new Button { Text = "Tutorial" }.N("Tutorial").On("pressed", Callable.From(() => Root.StartLevel(scr_globals.tutorialLevel))),
			new Button { Text = "Options" }.N("Options").On("pressed", Callable.From(() => Root.ShowOptionsMenu())),
			QuitButton());

		private static Button QuitButton()
		{
			var button = new scr_close_game_button { Text = "Quit" }.N("Quit");
			return button.On("button_down", new Callable(button, "_OnCloseGameButtonDown"));
		}

		private static Button MainMenuButton(string name)
		{
			var button = new scr_main_menu_button { Text = "Main Menu" }.N(name);
			return button.On("button_down", new Callable(button, "_OnMainMenuButtonDown"));
		}

		private static Node OptionsMenu() => new Control().N("OptionsMenu",
			new HBoxContainer().N("Volume", new scr_slider().N("HSlider"), Text("Label", "0")),
			MainMenuButton("Back"));

		private static Node LevelSelect() => new Node2D().N("LevelSelect",
			new scr_line_id().N("Line1").With("linkedLevelId", 1),
			new scr_line_id().N("Line2").With("linkedLevelId", 2),
			new Button { Text = "Level 1" }.N("Level1").On("pressed", Callable.From(() => Root.StartLevel(ResourceLoader.Load<PackedScene>(Level1)))));

		private static Node EndScreen(string name) => new Control().N(name, MainMenuButton("MainMenu"), QuitButton());

		private static Node ExitArea()
		{
			var exit = new scr_exit_level_area().N("ExitArea", new ColorRect { Visible = false }.N("ColorRect"));
			exit.On("body_entered", new Callable(exit, "_on_body_entered"));
			return exit.On("body_exited", new Callable(exit, "_on_body_exited"));
		}

		private static Node Tutorial()
		{
			var level = new scr_level_tutorial().N("SceLevelTutorial");
			for (int i = 1; i <= 5; i++)
			{
				var area = new Area2D().N("Area2D");
				level.AddChild(Hidden(new Node2D()).N("Hint" + i, area));
				level.Set("tutorialArea" + i, area);
			}
			return level.N(level.Name, new Marker2D().N("PlayerSpawn"), ExitArea(), Sound("LevelBackgroundMusic", true));
		}

		// A level object opened with E when the player's area is in its Area2D.
		private static Node2D LevelObject(Node2D node, string name, Vector2 position)
		{
			node.Position = position;
			return node.N(name, new Area2D().N("Area2D"), Text("Label", "E"));
		}

		private static Node LevelOne()
		{
			var boss = (scr_enemy)scr_globals.enemyScene.Instantiate();
			boss.Name = "BossEnemy";
			boss.Position = new Vector2(160, 0);
			boss.chasePlayer = false;
			boss.balanceDrop = 0;
			boss.MaxHealth = 60;
			boss.Health = 60;
			boss.DefaultAttackDamage = 12;

			var room = new scr_turn_decrease_room().N("TurnDecreaseRoom");
			var roomArea = new Area2D().N("Area2D").On("body_entered", new Callable(room, "_on_body_entered_turn_loss"));

			var shopkeeper = new scr_shopkeeper().N("Shopkeeper", Text("Label2", "Merchant"));
			shopkeeper.AddChild(new Area2D().N("ShopArea")
				.On("body_entered", new Callable(shopkeeper, "OnShopBodyEntered"))
				.On("body_exited", new Callable(shopkeeper, "OnShopBodyExited")));

			var spawnArea = new scr_player_spawn_area().N("SpawnArea");
			spawnArea.On("area_entered", new Callable(spawnArea, "_OnAreaEnteredSpawnArea"));

			return new Node2D().N("SceLevel1",
				new Marker2D().N("PlayerSpawn"),
				new Marker2D { Position = new Vector2(64, 0) }.N("EnemySpawn1"),
				new Marker2D { Position = new Vector2(0, 64) }.N("EnemySpawn2"),
				boss,
				Sound("LevelBackgroundMusic", true),
				room.N(room.Name, roomArea),
				shopkeeper,
				LevelObject(new scr_terminal(), "Terminal", new Vector2(-64, 0)),
				LevelObject(new scr_trashcan(), "Trashcan", new Vector2(-64, 32)),
				LevelObject(new scr_coffee_machine(), "CoffeeMachine", new Vector2(-64, 64)),
				ExitArea(),
				spawnArea);
		}

		private static scr_ability Ability(scr_ability ability, string name, string description, AbilityType type, AttackAbilityType attackType, int turnCost, int cooldown) =>
			ability.N(name.Replace(" ", "").Replace("-", ""))
				.With("abilityName", name).With("abilityDescription", description)
				.With("abilityType", (int)type).With("attackAbilityType", (int)attackType)
				.With("turnCost", turnCost).With("cooldown", cooldown);

		private static Node InventoryUi<TUi, TSlot>(string name, Key key) where TUi : scr_inventory_ui, new() where TSlot : scr_inventory_ui_slot, new()
		{
			var slots = new GridContainer { Columns = 4 }.N("GridContainer");
			for (int i = 1; i <= 8; i++)
				slots.AddChild(new TSlot().N("Slot" + i, new CenterContainer().N("CenterContainer",
					new Panel().N("Panel", new Sprite2D().N("item_visual"), new Label().N("item_amount")))));
			return new TUi { InputKey = key, ProcessMode = Node.ProcessModeEnum.Always }.N(name, slots);
		}

		private static Node Player()
		{
			var turnUi = new scr_turn_ui().N("TurnUI");
			for (int i = 1; i <= 20; i++) turnUi.AddChild(new ColorRect().N("Mark" + i));

			var player = new scr_player_overworld { turnUI = turnUi, MaxHealth = 100, Health = 100, DefaultAttackDamage = 10, Defense = 3 };
			player.AddToGroup("player");
			player.AddToGroup("Player");
			var area = new Area2D().N("Area2D");
			area.AddToGroup("Player");
			return player.N("playerBody",
				new Camera2D().N("Camera2D"),
				area,
				new Node().N("Abilities",
					Ability(new scr_ability_basic_strike(), "Basic Strike", "Hits the enemy for your damage.", AbilityType.Attack, AttackAbilityType.Damage, 1, 0),
					Ability(new scr_ability_all_in_blast(), "All-In Blast", "Hits the enemy for three times your damage.", AbilityType.Attack, AttackAbilityType.Damage, 3, 2),
					Ability(new scr_ability_precision_bet(), "Precision Bet", "The next basic strike deals half your damage more.", AbilityType.Attack, AttackAbilityType.Buff, 1, 1),
					Ability(new scr_ability_risky_investment(), "Risky Investment", "The next strike or blast deals half your damage more, for some of your health.", AbilityType.Attack, AttackAbilityType.Buff, 2, 2),
					Ability(new scr_ability_coffee_break(), "Coffee Break", "Heals half your damage.", AbilityType.Attack, AttackAbilityType.Buff, 2, 3),
					Ability(new scr_ability_basic_guard(), "Basic Guard", "Blocks your defense from a basic strike.", AbilityType.Defense, AttackAbilityType.Damage, 1, 0),
					Ability(new scr_ability_caffeine_shield(), "Caffeine Shield", "Blocks your defense from a basic strike, for each turn it cost.", AbilityType.Defense, AttackAbilityType.Damage, 2, 2)),
				new CanvasLayer().N("HUD", Text("Health", ""), Text("Scrap", ""), Text("Turns", ""), turnUi),
				new CanvasLayer().N("player_inventory",
					new ColorRect().N("background"),
					new GridContainer().N("GridContainer",
						InventoryUi<scr_inventory_player_ui, scr_inventory_player_ui_slot>("sce_inventory_player_ui", Key.I),
						InventoryUi<scr_inventory_shop_ui, scr_inventory_shop_ui_slot>("sce_inventory_shop_ui", Key.P))));
		}

		private static scr_combat_animation CombatSprite(string name)
		{
			var animations = new AnimationPlayer().N("AnimationPlayer");
			animations.AddAnimation("idle", new Animation { Length = 1f, LoopMode = Animation.LoopModeEnum.Linear });
			animations.AddAnimation("attack", new Animation { Length = 0.6f });
			animations.AddAnimation("attack_special", new Animation { Length = 0.6f });
			animations.AddAnimation("block", new Animation { Length = 0.5f });
			return new scr_combat_animation().N(name, animations,
				new CollisionShape2D { Shape = new RectangleShape2D { Size = new Vector2(16, 16) } }.N("CollisionShape2D"));
		}

		private static Node Enemy()
		{
			var sprite = CombatSprite("Sprite");
			sprite.AddToGroup("Enemy");
			return new scr_enemy { MaxHealth = 30, Health = 30, DefaultAttackDamage = 8, Defense = 0, balanceDrop = 10, chasePlayer = true }.N("Enemy",
				sprite,
				new Node().N("Abilities",
					Ability(new scr_ability_basic_strike(), "Scratch", "Hits the player for the enemy's damage.", AbilityType.Attack, AttackAbilityType.Damage, 1, 0)));
		}

		private static Control Phase(string name, params Node[] panelChildren) => new Control().N(name, new Panel().N("Panel", panelChildren));

		// An ability phase: the player's abilities of one type, and three slots for them.
		private static Control ChoosePhase(string name, scr_turnbased_fight fight)
		{
			var slots = new VBoxContainer().N("VBoxContainer");
			for (int i = 1; i <= 3; i++)
				slots.AddChild(new scr_ability_drop_target_panel().N("Slot" + i).With("fight", fight).With("dropTargetType", (int)DropTargetType.AbilitiesActive));
			var phase = Phase(name,
				new Panel().N("Panel1", new scr_ability_drop_target().N("ScrollContainer", new VBoxContainer().N("PlayerAbilities"))
					.With("fight", fight).With("dropTargetType", (int)DropTargetType.Abilities)),
				new Panel().N("Panel2", slots));
			return phase.N(name, new Panel().N("Panel2"));
		}

		private static Node Fight()
		{
			var fight = new scr_turnbased_fight { ProcessMode = Node.ProcessModeEnum.Always };
			var description = new scr_ability_description().N("AbilityDescription",
				new Button { Text = "X" }.N("Button"), Text("Name", ""), new RichTextLabel().N("Description"),
				Text("Turns", ""), Text("CooldownCount", ""), Text("Cooldown", "")).With("fight", fight);
			var endTurn = new scr_button_end_turn { Text = "End Turn" }.N("EndTurnButton").With("fight", fight);
			var inventoryButton = new Button { Text = "Inventory" }.N("InventoryButton").On("button_down", new Callable(fight, "OnInventoryBtnDown"));
			var preview = new scr_ability_drag_target { Visible = false, DragTargetType = DragTargetType.DragPreview }.N("DragPreview", new Label().N("Label"));

			return fight.N("TurnbasedFight",
				new Camera2D { Enabled = false }.N("Camera2D"),
				new AudioStreamPlayer2D().N("swipe"),
				Sound("EnemyAttackFinished"), Sound("PlayerAttackFinished"), Sound("TurnFinished"), Sound("backgroundMusicTurnbasedFight"),
				new ColorRect().N("Background",
					new Control().N("PlayerUI", new VBoxContainer().N("Stats", Text("Health", ""), Text("Damage", ""), Text("Turns", ""), Text("Defense", ""))),
					new Control().N("EnemyUI", new VBoxContainer().N("Stats", Text("Health", ""), Text("Damage", "")), new VBoxContainer().N("EnemyAbilities")),
					new VBoxContainer().N("VBoxContainer",
						Phase("StartTurn"),
						ChoosePhase("ChooseAttackAbilities", fight),
						ChoosePhase("ChooseDefenseAbilities", fight),
						Phase("PlayerAttack", CombatSprite("PlayerSprite"), Text("FinishedLabel", "Finished"), new Node2D().N("EffectLabelPosition")),
						Phase("EnemyAttack", CombatSprite("PlayerSprite"), Text("FinishedLabel", "Finished")),
						Phase("EndTurn", endTurn)),
					new Control().N("NextPhase",
						new scr_next_phase_slider().N("Panel", new scr_button_next_phase { Text = "Next Phase" }.N("Button").With("fight", fight)).With("fight", fight),
						new Panel().N("Panel2"),
						new Panel().N("Panel3")),
					inventoryButton,
					description,
					preview));
		}

		private static scr_symbol Symbol(string name, bool byCount, int maxPerReel, params float[] multipliers)
		{
			var symbol = new scr_symbol
			{
				SymbolName = name, winBasedOnImageOccurance = byCount, maxReelOccurance = maxPerReel,
				MultiplierList = new Godot.Collections.Array<float>(multipliers), Size = new Vector2(100, 100),
			};
			return symbol.N(name, new TextureRect().N("Texture"));
		}

		private static Node SlotMachine()
		{
			var machine = new scr_slot_machine().N("SlotMachine");
			var reels = new HBoxContainer().N("ReelContainer");
			for (int i = 1; i <= 5; i++)
				reels.AddChild(new scr_reel().N("Reel" + i, new Control().N("Symbols"))
					.With("slotMachine", machine).With("speed", 25).With("lastReel", i == 5));
			var symbols = new[] { Symbol("Cherry", false, 0, 1, 2, 5), Symbol("Carrot", false, 0, 2, 4, 8), Symbol("Coffee", false, 0, 3, 6, 12), Symbol("Star", true, 1, 2, 5, 10) };
			var wild = Symbol("Wild", false, 0);
			var templates = new Control { Visible = false }.N("SymbolTemplates", symbols.Append(wild).ToArray());
			machine.Set("symbolList", Variant.From(new Godot.Collections.Array<scr_symbol>(symbols)));
			machine.Set("wildSymbol", wild);
			machine.Set("symbolCount", Variant.From(new Godot.Collections.Array<int> { 5, 4, 3, 2 }));

			var picks = new GridContainer { Columns = 3 }.N("Picks");
			for (int i = 1; i <= 9; i++) picks.AddChild(new TextureButton().N("Pick" + i, Text("Label", "")));
			var camera = new Camera2D().N("Camera2D").On("tree_entered", new Callable(machine, "_OnTreeEntered"));

			return machine.N(machine.Name,
				new PanelContainer().N("Panel", reels),
				templates,
				new Panel { Visible = false }.N("FreeGamesPanel", Text("Multiplier", "0"), Text("FreeGames", "0 Extra Spin(s)"), Text("PicksLeft", "0 Left"), picks),
				new Control().N("UI", new VBoxContainer().N("VBoxContainer",
					new HBoxContainer().N("HBoxContainer", Text("FreeGamesLeft", "Games left:"), Text("FreeGamesLeft2", "5")),
					new HBoxContainer().N("HBoxContainer2", Text("TotalWinText", "Total win:"), Text("TotalWin", "0")))),
				new Control().N("SpinSlider", new scr_spin_slider().N("Panel").With("slotMachine", machine)),
				camera,
				Sound("mechanicalSnap"), Sound("mixkit-slot-1"), Sound("slotmachineButtonPressed"), Sound("snapIn"),
				Sound("spinButton"), Sound("spinning"), Sound("spinningSynthArp"), Sound("star"), Sound("startSlotGame"));
		}

		private static Node Minesweeper() => new scr_minesweeper().N("Minesweeper",
			new Camera2D().N("Camera2D"),
			new GridContainer().N("Tiles"),
			new Button { Text = "Cash out" }.N("CashOut"));

		private static Node Tower()
		{
			var animations = new AnimationPlayer().N("AnimationPlayer");
			animations.AddAnimation("InsertCoffee", new Animation { Length = 0.5f });
			animations.AddAnimation("InsertCoffeeFull", new Animation { Length = 1f });
			return new scr_tower().N("Tower",
				new PanelContainer().N("PanelContainer", new VBoxContainer().N("Rows")),
				new Area2D().N("Area2D", animations),
				new Button { Text = "Take your coffee", Visible = false }.N("Button"),
				new Camera2D().N("Camera2D"));
		}
	}
}
