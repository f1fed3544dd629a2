using System.Linq;
using Godot;
using Host;
using Xunit;

// The tests share scr_globals' statics: one at a time, each on a new game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
	protected const string Level = "GameRoot/SceLevel/SceLevel1";
	protected const string PlayerPath = Level + "/playerBody";
	protected const string Fight = "GameRoot/TurnbasedFight/Background";
	protected const string AttackPhase = Fight + "/VBoxContainer/ChooseAttackAbilities/Panel";
	protected const string DefensePhase = Fight + "/VBoxContainer/ChooseDefenseAbilities/Panel";
	protected readonly Game game;

	protected GameTest()
	{
		// The fixed seed makes the game's random draws repeat, and the exact mine counts, wins and
		// positions in the tests depend on that.
		GD.Seed(7);
		game = Game.Start();
	}

	protected scr_player_overworld Player => scr_globals.player;
	// The enemies spawned in level 1
	protected scr_enemy[] Enemies => game.Node(Level).GetChildren().OfType<scr_enemy>().Where(e => e.Name != "BossEnemy").ToArray();
	/// <summary>
	/// game.Node takes paths below the root, so the "/root/" prefix is cut off.
	/// </summary>
	protected static string PathOf(Node node) => node.GetPath().ToString().Substring("/root/".Length);
	protected string Text(string path) => game.Node<Label>(path).Text;

	protected void StartLevel()
	{
		game.Click("GameRoot/MainMenu/Play");
		game.Click("GameRoot/LevelSelect/Level1");
	}

	// The player's body (or area) enters the area at `path`.
	protected void Enter(string path, string signal = "body_entered") =>
		game.Emit(path, signal, signal.StartsWith("area") ? PlayerPath + "/Area2D" : PlayerPath);

	// Uses a level object with E, the player's area in its Area2D; its event opens under the root.
	protected T OpenEvent<T>(string levelObject, string eventName) where T : class
	{
		StartLevel();
		Enter(Level + "/" + levelObject + "/Area2D", "area_entered");
		game.Press("E");
		return game.Node<T>("GameRoot/" + eventName);
	}

	protected void StartFight(string enemy = "Enemy")
	{
		StartLevel();
		// A fight starts when the player's Area2D meets the enemy's Sprite area.
		game.Emit(PlayerPath + "/Area2D", "area_entered", Level + "/" + enemy + "/Sprite");
	}

	// The drag target of the ability named `name` in a phase's list or slots.
	protected string Ability(string phase, string name) => PathOf(game.Node(phase).Descendants<scr_ability_drag_target>()
		.First(target => target.Ability.AbilityName == name));

	protected static string Slot(string phase, int n) => phase + "/Panel2/VBoxContainer/Slot" + n;

	/// <summary>
	/// Clicks NextPhase, then lets the game run for `wait` seconds so the phase can play out.
	/// </summary>
	protected void NextPhase(double wait = 0.5)
	{
		game.Click(Fight + "/NextPhase/Panel/Button");
		game.Wait(wait);
	}
}

public static class NodeSearch
{
	public static System.Collections.Generic.IEnumerable<T> Descendants<T>(this Node node) where T : class =>
		node.GetChildren().SelectMany(child => (child is T t ? new[] { t } : new T[0]).Concat(child.Descendants<T>()));
}
