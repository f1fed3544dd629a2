// The stand-in engine's host: starts the game's main scene on a new SceneTree and gives it input and
// frames, from typed commands (press, click, drag, slide, emit, wait, show, quit) or from tests.
using System;
using System.Globalization;

using System.Text;
using Godot;

namespace Host
{
	public class Game
	{
		private static bool started;

		public SceneTree Tree { get; }

		private Game(SceneTree tree) { Tree = tree; }

		// A new tree with the main scene under /root; scr_globals' statics are loaded anew for each game.
		public static Game Start()
		{
			Scenes.Register();
			var game = new Game(new SceneTree());
			if (started) RunStaticConstructor(typeof(scr_globals));
			started = true;
			game.Tree.Root.AddChild(ResourceLoader.Load<PackedScene>(Scenes.GameRoot).Instantiate());
			game.Tree.RunFrame();
			return game;
		}

		// A new run of the program would run it anew; reflection won't run a static constructor twice.
		private static void RunStaticConstructor(Type type)
		{
			var method = new System.Reflection.Emit.DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
			var il = method.GetILGenerator();
			il.Emit(System.Reflection.Emit.OpCodes.Call, type.TypeInitializer);
			il.Emit(System.Reflection.Emit.OpCodes.Ret);
			((Action)method.CreateDelegate(typeof(Action)))();
		}

		public Node Node(string path) => Tree.Root.GetNodeOrNull(path);
		public T Node<T>(string path) where T : class => Node(path) as T;

		public void Wait(double seconds)
		{
			for (int frame = 0; frame < Math.Max(1, (int)Math.Round(seconds * 60)); frame++) Tree.RunFrame();
		}

		public void Press(string action)
		{
			Tree.PushInput(new InputEventAction { Action = action, Pressed = true });
			Tree.RunFrame();
		}

		// The mouse enters the control, clicks it and leaves.
		public bool Click(string path)
		{
			if (Pointable(path) is not Control control) return false;
			control.EmitSignal("mouse_entered");
			Tree.PushInput(new InputEventAction { Action = "MouseLeftClick", Pressed = true }, control);
			Tree.RunFrame();
			control.EmitSignal("mouse_exited");
			return true;
		}

		public bool Drag(string from, string to)
		{
			if (Pointable(from) is not Control source || Pointable(to) is not Control target) return false;
			Variant data = source._GetDragData(Vector2.Zero);
			bool dropped = data.VariantType != Variant.Type.Nil && target._CanDropData(Vector2.Zero, data);
			if (dropped) target._DropData(Vector2.Zero, data);
			else Console.WriteLine(data.VariantType == Variant.Type.Nil ? $"nothing to drag at {from}" : $"{to} refuses the drop");
			Tree.RunFrame();
			return dropped;
		}

		public void Slide(string path, double value)
		{
			if (Find(path) is Godot.Range range) range.Value = value;
			Tree.RunFrame();
		}

		// What the physics engine would report, e.g. area_entered with the other area.
		public void Emit(string path, string signal, string argPath = null)
		{
			var node = Find(path);
			if (node == null) return;
			if (argPath == null) node.EmitSignal(signal);
			else if (Find(argPath) is Node arg) node.EmitSignal(signal, arg);
			Tree.RunFrame();
		}

		private Node Find(string path)
		{
			var node = Node(path);
			if (node == null) Console.WriteLine($"no node at {path}");
			return node;
		}

		// A control the mouse can reach: shown, and not ignoring the mouse.
		private Control Pointable(string path)
		{
			if (Find(path) is not Control control) return null;
			if (!control.IsVisibleInTree()) Console.WriteLine($"{path} is hidden");
			else if (control.MouseFilter == Control.MouseFilterEnum.Ignore) Console.WriteLine($"{path} ignores the mouse");
			else return control;
			return null;
		}

		// The tree under a node: name, script class, hidden marker, texts and tips, where bodies stand.
		public string Show(string path = "")
		{
			var start = path == "" ? Tree.Root : Find(path);
			var text = new StringBuilder();
			if (start != null) Describe(start, 0, text);
			return text.ToString();
		}

		private static void Describe(Node node, int depth, StringBuilder text)
		{
			text.Append(new string(' ', depth * 2)).Append(node.Name).Append(" (").Append(node.GetType().Name).Append(')');
			if (node is CanvasItem item && !item.Visible || node is CanvasLayer layer && !layer.Visible) text.Append(" [hidden]");
			switch (node)
			{
				case Label label: text.Append(" \"").Append(label.Text).Append('"'); break;
				case BaseButton button:
					if (button is Button b) text.Append(" \"").Append(b.Text).Append('"');
					if (button.Disabled) text.Append(" [disabled]");
					if (button.TooltipText != "") text.Append(" tip: ").Append(button.TooltipText.Replace('\n', ' '));
					break;
				case Godot.Range range: text.Append(" = ").Append(range.Value.ToString(CultureInfo.InvariantCulture)); break;
				case PhysicsBody2D body: text.Append(" at ").Append(body.Position); break;
			}
			text.Append('\n');
			foreach (Node child in node.GetChildren()) Describe(child, depth + 1, text);
		}

		// Runs one command line; false when the run ends.
		public bool Run(string line)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return true;
			string Arg(int i) => i < words.Length ? words[i] : null;
			switch (words[0])
			{
				case "press" when words.Length == 2: Press(words[1]); break;
				case "click" when words.Length == 2: Click(words[1]); break;
				case "drag" when words.Length == 3: Drag(words[1], words[2]); break;
				case "slide" when words.Length == 3: Slide(words[1], double.Parse(words[2], CultureInfo.InvariantCulture)); break;
				case "emit" when words.Length >= 3: Emit(words[1], words[2], Arg(3)); break;
				case "wait" when words.Length == 2: Wait(double.Parse(words[1], CultureInfo.InvariantCulture)); break;
				case "show": Console.Write(Show(Arg(1) ?? "")); break;
				case "quit": return false;
				default: Console.WriteLine("commands: press ACTION | click PATH | drag FROM TO | slide PATH VALUE | emit PATH SIGNAL [ARGPATH] | wait SECONDS | show [PATH] | quit"); break;
			}
			return !Tree.QuitRequested;
		}
	}
}
