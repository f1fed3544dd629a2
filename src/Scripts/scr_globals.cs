// ------------------------------------------------------------
// Please keep all references to shared variables/methods in this file.
// Don't forget to mark any methods in other scripts as public.
// ------------------------------------------------------------

using Godot;

public partial class scr_globals : Node { 
    /// <summary>
    /// Nodes named ...SceneInstance are created once and shared, so every user gets the same
    /// object, and a Godot node can only have one parent at a time.
    /// </summary>
    public static Node levelSelectSceneInstance;
    public static Node levelSceneInstance;
    public static Node gameOverSceneInstance;
    public static Node gameWonSceneInstance;
    public static Node mainMenuSceneInstance;
    public static Node optionsMenuSceneInstance;
    public static Node escMenuSceneInstance;
    public static Node rootNode;

    public static CharacterBody2D playerSceneInstance;

    /// <summary>
    /// These hold loaded PackedScene resources rather than nodes, so each caller must call
    /// Instantiate to get its own fresh copy.
    /// </summary>
    public static PackedScene tutorialLevel;
    public static PackedScene levelSelectScene;
    public static PackedScene playerScene;
    public static PackedScene enemyScene;

    public static Camera2D currentCamera;

    public static Vector2 levelPos;

    public static string selectedLevelName;

    public static bool changeScene;
    public static bool loadLevel;

    public static bool gameOver;

    public static bool gameWon;

    public static bool DisablePause;
    public static bool IsPaused;

    public static bool IsInventoryOpen;
    public static bool IsShopOpen;
    public static bool IsPlayerInShopArea;

    public static scr_enemy collidedEnemy;

    public static scr_player_overworld player;

    public static int selectableLevelId;

    // Load all scene instances
    static scr_globals()
    {
        // The static constructor runs once, before the first access to any static member, so these
        // defaults and the resource loads below happen at that moment.
        changeScene = false;
        loadLevel = false;
        gameOver = false;
        gameWon = false;
        DisablePause = true;
        IsPaused = false;
        IsInventoryOpen = true;
        IsShopOpen = true;
        IsPlayerInShopArea = false;
        collidedEnemy = null;
        player = null;


        // The menu scenes are instantiated here but not added to any tree, while the level select,
        // tutorial level, player and enemy scenes are kept only as loaded resources.
        mainMenuSceneInstance = ResourceLoader.Load<PackedScene>("res://Scenes/Menu/sce_menu_main_ui.tscn").Instantiate();
        optionsMenuSceneInstance = ResourceLoader.Load<PackedScene>("res://Scenes/Menu/sce_menu_options_ui.tscn").Instantiate();
        levelSelectScene = ResourceLoader.Load<PackedScene>("res://Scenes/World/LevelSelect/sce_level_select.tscn");
        gameOverSceneInstance = ResourceLoader.Load<PackedScene>("res://Scenes/Menu/sce_game_over.tscn").Instantiate();
        gameWonSceneInstance = ResourceLoader.Load<PackedScene>("res://Scenes/Menu/sce_game_won.tscn").Instantiate();
        escMenuSceneInstance = ResourceLoader.Load<PackedScene>("res://Scenes/Menu/sce_esc_menu.tscn").Instantiate();

        tutorialLevel = ResourceLoader.Load<PackedScene>("res://Scenes/World/LevelRooms/sce_level_tutorial.tscn");
        playerScene = ResourceLoader.Load<PackedScene>("res://Scenes/Player/sce_player_overworld.tscn");
        enemyScene = ResourceLoader.Load<PackedScene>("res://Scenes/Enemy/sce_enemy.tscn");

        // Level ids start at 1, so after two calls to IncreaseSelectableLevelId the getter returns
        // 3.
        selectableLevelId = 1;
    }
    
    /// <summary>
    /// Adds one without any cap or check against how many levels exist.
    /// </summary>
    public static void IncreaseSelectableLevelId()
    {
        selectableLevelId++;
    }

    public static int GetSelectableLevelId()
    {
        return selectableLevelId;
    }
}

/// <summary>
/// None is declared first, so it is the zero value and the default for an unset Category field.
/// </summary>
public enum Category
{
    None,
    Consumable,
    Armor,
    Weapon
}

public enum AbilityType
{
    Attack,
    Defense
}

public enum AttackAbilityType
{
    Damage,
    Buff
}

/// <summary>
/// Declaration order sets the underlying values, StartTurn 0 through EndTurn 5, so numeric
/// comparisons or increments follow this sequence.
/// </summary>
public enum TurnPhase
{
    StartTurn,
    SelectAttackAbilities,
    SelectDefenseAbilities,
    PlayerAttack,
    PlayerDefense,
    EndTurn
}

public enum DragTargetType
{
    Abilities,
    AbilitiesActive,
    DragPreview
}

public enum GameState
{
    Active,
    InActive
}

/// <summary>
/// Shares its first two names and values with DragTargetType but is a separate type, so converting
/// between them needs an explicit cast.
/// </summary>
public enum DropTargetType
{
    Abilities,
    AbilitiesActive
}
