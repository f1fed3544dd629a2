// Stand-in for the Godot engine (GodotSharp 4.4 API): the node tree, the SceneTree's frames, input,
// tweens and timers. It does the engine's part in plain C# so the game's scripts run unchanged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Godot
{
	public class Node : GodotObject
	{
		public enum InternalMode { Disabled, Front, Back }
		public enum ProcessModeEnum { Inherit, Pausable, WhenPaused, Always, Disabled }
		public enum DuplicateFlags { Signals = 1, Groups = 2, Scripts = 4, UseInstantiation = 8 }

		private static int autoNameCounter = 2;
		private StringName name = new StringName();
		private Node parent;
		private readonly List<Node> children = new();
		private readonly HashSet<string> groups = new();
		private SceneTree tree;
		private bool ready;
		private bool queuedForDeletion;

		public ProcessModeEnum ProcessMode { get; set; } = ProcessModeEnum.Inherit;

		public StringName Name
		{
			get => name;
			set { name = value ?? new StringName(); parent?.MakeNameUnique(this); }
		}

		public virtual void _EnterTree() { }
		public virtual void _ExitTree() { }
		public virtual void _Ready() { }
		public virtual void _Process(double delta) { }
		public virtual void _PhysicsProcess(double delta) { }
		public virtual void _Input(InputEvent @event) { }

		// Engine-side work of a node in each frame (animations).
		internal virtual void EngineProcess(double delta) { }

		public SceneTree GetTree() => tree;
		internal void BecomeRoot(SceneTree sceneTree) { tree = sceneTree; ready = true; }
		public bool IsInsideTree() => tree != null;

		public void AddChild(Node node, bool forceReadableName = false, InternalMode @internal = InternalMode.Disabled)
		{
			if (node == null || node.freed) { GD.PrintErr("Can't add a null or freed node as child."); return; }
			if (node.parent != null) { GD.PrintErr($"Can't add child '{node.Name}' to '{Name}', already has a parent '{node.parent.Name}'."); return; }
			node.parent = this;
			children.Add(node);
			MakeNameUnique(node);
			if (tree != null)
			{
				node.PropagateEnterTree(tree);
				node.PropagateReady();
			}
		}

		public void RemoveChild(Node node)
		{
			if (node == null || node.parent != this) { GD.PrintErr($"Can't remove child '{node?.Name}' from '{Name}': it is not a child."); return; }
			if (tree != null) node.PropagateExitTree();
			children.Remove(node);
			node.parent = null;
		}

		private void MakeNameUnique(Node node)
		{
			string baseName = node.name.IsEmpty ? "@" + EngineClassName(node) + "@" : node.name.ToString();
			string candidate = baseName;
			if (node.name.IsEmpty) candidate = baseName + autoNameCounter++;
			while (children.Any(c => c != node && c.name == candidate)) candidate = "@" + baseName.Trim('@') + "@" + autoNameCounter++;
			node.name = candidate;
		}

		internal static string EngineClassName(Node node)
		{
			var type = node.GetType();
			while (type.Assembly != typeof(Node).Assembly) type = type.BaseType;
			return type.Name;
		}

		private void PropagateEnterTree(SceneTree sceneTree)
		{
			tree = sceneTree;
			_EnterTree();
			EmitSignal("tree_entered");
			foreach (var child in children.ToList()) child.PropagateEnterTree(sceneTree);
		}

		private void PropagateReady()
		{
			foreach (var child in children.ToList()) if (child.parent == this) child.PropagateReady();
			if (ready || tree == null) return;
			ready = true;
			SceneTree.Guard(_Ready);
			EmitSignal("ready");
		}

		private void PropagateExitTree()
		{
			foreach (var child in children.ToList()) child.PropagateExitTree();
			EmitSignal("tree_exiting");
			_ExitTree();
			tree = null;
		}

		public Node GetParent() => parent;
		public T GetParent<T>() where T : class => parent as T;
		public int GetChildCount(bool includeInternal = false) => children.Count;
		public int GetIndex(bool includeInternal = false) => parent?.children.IndexOf(this) ?? -1;

		public Collections.Array<Node> GetChildren(bool includeInternal = false) => new Collections.Array<Node>(children);

		// Negative indexes count from the end.
		public Node GetChild(int idx, bool includeInternal = false)
		{
			if (idx < 0) idx += children.Count;
			if (idx < 0 || idx >= children.Count) { GD.PrintErr($"Index {idx} out of bounds in '{Name}'."); return null; }
			return children[idx];
		}

		public T GetChild<T>(int idx, bool includeInternal = false) where T : class => (T)(object)GetChild(idx, includeInternal);

		public T GetChildOrNull<T>(int idx, bool includeInternal = false) where T : class
		{
			if (idx < 0) idx += children.Count;
			return idx >= 0 && idx < children.Count ? children[idx] as T : null;
		}

		public Node GetNodeOrNull(NodePath path)
		{
			string text = path;
			Node current = this;
			if (text.StartsWith("/"))
			{
				current = tree?.Root;
				text = text.TrimStart('/');
				if (current == null) return null;
				if (text == "root" || text.StartsWith("root/")) text = text.Length > 4 ? text.Substring(5) : "";
				else return null;
			}
			foreach (string part in text.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				// Only plain child names, "." and ".." are resolved; Godot also resolves
				// scene-unique names written with a leading %.
				current = part switch
				{
					"." => current,
					".." => current.parent,
					_ => current.children.FirstOrDefault(c => c.name == part),
				};
				if (current == null) return null;
			}
			return current;
		}

		public T GetNodeOrNull<T>(NodePath path) where T : class => GetNodeOrNull(path) as T;

		public Node GetNode(NodePath path)
		{
			var node = GetNodeOrNull(path);
			if (node == null) GD.PrintErr($"Node not found: \"{path}\" (relative to \"{GetPath()}\").");
			return node;
		}

		public T GetNode<T>(NodePath path) where T : class => (T)(object)GetNode(path);

		public NodePath GetPath()
		{
			var parts = new List<string>();
			for (var node = this; node != null; node = node.parent) parts.Insert(0, node.name);
			// Outside a tree this stub still joins the names into a relative path; Godot prints an
			// error and returns an empty path.
			return new NodePath((tree != null ? "/" : "") + string.Join("/", parts));
		}

		public void AddToGroup(StringName group, bool persistent = false) => groups.Add(group);
		public void RemoveFromGroup(StringName group) => groups.Remove(group);
		public bool IsInGroup(StringName group) => groups.Contains(group);

		public void QueueFree()
		{
			if (queuedForDeletion || freed) return;
			queuedForDeletion = true;
			SceneTree.QueueDelete(this);
		}

		public void Free()
		{
			parent?.RemoveChild(this);
			FreeTree();
		}

		internal void FreeTree()
		{
			foreach (var child in children) child.FreeTree();
			freed = true;
		}

		public Tween CreateTween() => new Tween(this);

		internal bool CanProcess()
		{
			var mode = ProcessModeEnum.Inherit;
			for (var node = this; node != null && mode == ProcessModeEnum.Inherit; node = node.parent) mode = node.ProcessMode;
			bool paused = tree?.Paused ?? false;
			return mode switch
			{
				ProcessModeEnum.Always => true,
				ProcessModeEnum.Disabled => false,
				ProcessModeEnum.WhenPaused => paused,
				_ => !paused,
			};
		}

		internal IEnumerable<Node> Descendants()
		{
			yield return this;
			foreach (var child in children.ToList())
				foreach (var node in child.Descendants()) yield return node;
		}

		// A copy with the engine's properties, the [Export] members, the groups and duplicated children.
		public Node Duplicate(int flags = 15)
		{
			var copy = (Node)Activator.CreateInstance(GetType());
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = GetType(); type != typeof(Node); type = type.BaseType)
			{
				bool engineType = type.Assembly == typeof(Node).Assembly;
				foreach (var field in type.GetFields(all))
					if (engineType || field.IsDefined(typeof(ExportAttribute)))
						field.SetValue(copy, field.GetValue(this));
				if (!engineType)
					foreach (var prop in type.GetProperties(all).Where(p => p.IsDefined(typeof(ExportAttribute)) && p.CanWrite))
						prop.SetValue(copy, prop.GetValue(this));
			}
			copy.name = name;
			copy.ProcessMode = ProcessMode;
			if ((flags & (int)DuplicateFlags.Groups) != 0) copy.groups.UnionWith(groups);
			foreach (var child in children) copy.AddChild(child.Duplicate(flags));
			return copy;
		}

		public override string ToString() => $"{Name}:{base.ToString()}";
	}

	public class Viewport : Node { }

	public class Window : Viewport { }

	public class SceneTreeTimer : GodotObject
	{
		public class SignalName { public static readonly StringName Timeout = "timeout"; }

		internal bool processAlways;
		public double TimeLeft { get; set; }
		public event Action Timeout { add => AddEvent("timeout", value); remove => RemoveEvent("timeout", value); }
	}

	// The main loop: one frame is input, physics, process, tweens and timers, deferred calls, then frees.
	public class SceneTree : GodotObject
	{
		/// <summary>
		/// Every frame passes this fixed delta to both physics and process; Godot passes the
		/// measured frame time to _Process.
		/// </summary>
		public const double FrameTime = 1.0 / 60.0;

		private static SceneTree current;
		private static readonly Queue<Action> deferred = new();
		private static readonly List<Node> deleteQueue = new();
		private readonly List<Tween> tweens = new();
		private readonly List<SceneTreeTimer> timers = new();
		private readonly List<(InputEvent input, Control target)> pendingInput = new();
		private readonly FrameContext context = new();

		public SceneTree()
		{
			current = this;
			deferred.Clear();
			deleteQueue.Clear();
			Input.Release();
			ResourceLoader.ClearCache();
			SynchronizationContext.SetSynchronizationContext(context);
			Root = new Window { Name = "root" };
			Root.BecomeRoot(this);
		}

		public Window Root { get; }
		public bool Paused { get; set; }
		public bool QuitRequested { get; private set; }
		public int ExitCode { get; private set; }
		internal static SceneTree Current => current;

		public void Quit(int exitCode = 0) { QuitRequested = true; ExitCode = exitCode; }

		public SceneTreeTimer CreateTimer(double timeSec, bool processAlways = true, bool processInPhysics = false, bool ignoreTimeScale = false)
		{
			// processInPhysics and ignoreTimeScale are ignored: every timer counts down once per
			// frame after the tweens, where Godot can count it in physics frames.
			var timer = new SceneTreeTimer { TimeLeft = timeSec, processAlways = processAlways };
			timers.Add(timer);
			return timer;
		}

		internal void AddTween(Tween tween) => tweens.Add(tween);
		internal static void Defer(Action action) => deferred.Enqueue(action);
		internal static void QueueDelete(Node node) => deleteQueue.Add(node);

		// Stand-in: the host queues an input event for the next frame, with the Control under the mouse if any.
		public void PushInput(InputEvent input, Control guiTarget = null) => pendingInput.Add((input, guiTarget));

		public void RunFrame()
		{
			var inputs = pendingInput.ToList();
			pendingInput.Clear();
			foreach (var (input, _) in inputs) if (input is InputEventAction action && action.Pressed) Input.Press(action.Action);
			foreach (var (input, target) in inputs)
			{
				foreach (var node in Root.Descendants().Reverse().ToList())
					if (node.IsInsideTree() && node.CanProcess()) Guard(() => node._Input(input));
				if (target != null && target.IsInsideTree()) Guard(() => target.GuiEvent(input));
			}
			foreach (var node in Root.Descendants().ToList())
				if (node.IsInsideTree() && node.CanProcess()) Guard(() => node._PhysicsProcess(FrameTime));
			foreach (var node in Root.Descendants().ToList())
				if (node.IsInsideTree() && node.CanProcess()) { Guard(() => node.EngineProcess(FrameTime)); Guard(() => node._Process(FrameTime)); }
			foreach (var tween in tweens.ToList())
				if (!tween.Step(FrameTime)) tweens.Remove(tween);
			foreach (var timer in timers.ToList())
			{
				if (Paused && !timer.processAlways) continue;
				timer.TimeLeft -= FrameTime;
				if (timer.TimeLeft > 0) continue;
				timers.Remove(timer);
				Guard(() => timer.EmitSignal("timeout"));
			}
			FlushDeferred();
			foreach (var node in deleteQueue.ToList()) if (!node.freed) node.Free();
			deleteQueue.Clear();
			Input.Release();
		}

		private void FlushDeferred()
		{
			while (deferred.Count > 0 || context.HasWork)
			{
				while (deferred.Count > 0) Guard(deferred.Dequeue());
				context.Run();
			}
		}

		// Like the engine, an error in a script is printed and the game goes on.
		internal static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			GD.PrintErr(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// Continuations of async methods run in the frame, on the main thread.
		private class FrameContext : SynchronizationContext
		{
			private readonly Queue<(SendOrPostCallback callback, object state)> work = new();
			public bool HasWork => work.Count > 0;
			public override void Post(SendOrPostCallback d, object state) => work.Enqueue((d, state));
			public override void Send(SendOrPostCallback d, object state) => d(state);
			public void Run()
			{
				while (work.Count > 0) { var (callback, state) = work.Dequeue(); Guard(() => callback(state)); }
			}
		}
	}

	public static class Input
	{
		private static readonly HashSet<string> justPressed = new();

		public static bool IsActionJustPressed(StringName action, bool exactMatch = false) => justPressed.Contains(action);
		/// <summary>
		/// Same as IsActionJustPressed here: the set is cleared after every frame, so a held action
		/// counts only in the frame its event was pushed, while in Godot it stays true until
		/// released.
		/// </summary>
		public static bool IsActionPressed(StringName action, bool exactMatch = false) => justPressed.Contains(action);

		internal static void Press(string action) => justPressed.Add(action);
		internal static void Release() => justPressed.Clear();
	}

	public class InputEvent : Resource
	{
		/// <summary>
		/// Always false here for any event other than InputEventAction; Godot matches key, mouse
		/// and other events against the actions in the InputMap.
		/// </summary>
		public virtual bool IsActionPressed(StringName action, bool allowEcho = false, bool exactMatch = false) => false;
	}

	public class InputEventAction : InputEvent
	{
		public StringName Action { get; set; } = new StringName();
		public bool Pressed { get; set; }
		public override bool IsActionPressed(StringName action, bool allowEcho = false, bool exactMatch = false) => Pressed && Action == action;
	}

	public class Tweener : RefCounted
	{
		internal virtual void Start() { }
		// Uses up time from `delta`; true when done.
		internal virtual bool Advance(ref double delta) => true;
	}

	public class PropertyTweener : Tweener
	{
		private readonly GodotObject target;
		private readonly string property;
		private readonly object finalValue;
		private readonly double duration;
		private object initialValue;
		private double elapsed;

		internal PropertyTweener(GodotObject target, string property, object finalValue, double duration)
		{
			this.target = target; this.property = property; this.finalValue = finalValue; this.duration = duration;
		}

		/// <summary>
		/// Ignores the transition, and SetEase ignores the ease: every property tween in this stub
		/// moves linearly, where Godot shapes the motion with the chosen curve.
		/// </summary>
		public PropertyTweener SetTrans(Tween.TransitionType trans) => this;
		public PropertyTweener SetEase(Tween.EaseType ease) => this;

		internal override void Start() => initialValue = target.Get(property).Obj;

		internal override bool Advance(ref double delta)
		{
			if (target is Node node && node.freed) return true;
			elapsed += delta;
			bool done = elapsed >= duration;
			delta = done ? elapsed - duration : 0;
			float weight = done ? 1f : (float)(elapsed / duration);
			target.Set(property, Variant.Wrap(Interpolate(weight)));
			return done;
		}

		/// <summary>
		/// Types other than Color, Vector2, float and double keep their start value until the tween
		/// ends and then jump to the final one; Godot also interpolates types such as int.
		/// </summary>
		private object Interpolate(float weight) => (initialValue, finalValue) switch
		{
			_ when weight >= 1f => finalValue,
			(Color a, Color b) => a.Lerp(b, weight),
			(Vector2 a, Vector2 b) => a.Lerp(b, weight),
			(float a, IConvertible b) => a + (Convert.ToSingle(b) - a) * weight,
			(double a, IConvertible b) => a + (Convert.ToDouble(b) - a) * weight,
			_ => initialValue,
		};
	}

	public class IntervalTweener : Tweener
	{
		private double left;
		internal IntervalTweener(double time) { left = time; }
		internal override bool Advance(ref double delta)
		{
			double used = Math.Min(left, delta);
			left -= used;
			delta -= used;
			return left <= 0;
		}
	}

	public class CallbackTweener : Tweener
	{
		private readonly Callable callback;
		internal CallbackTweener(Callable callback) { this.callback = callback; }
		internal override bool Advance(ref double delta) { callback.Call(); return true; }
	}

	// Runs its steps one after another over the frames; bound to the node that made it.
	public class Tween : RefCounted
	{
		public enum TransitionType { Linear, Sine, Quint, Quart, Quad, Expo, Elastic, Cubic, Circ, Bounce, Back, Spring }
		public enum EaseType { In, Out, InOut, OutIn }

		private readonly Node bound;
		private readonly List<Tweener> steps = new();
		private int index;
		private bool started;
		private bool stepStarted;
		private bool stopped;

		internal Tween(Node bound)
		{
			this.bound = bound;
			(bound.GetTree() ?? SceneTree.Current)?.AddTween(this);
		}

		public event Action Finished { add => AddEvent("finished", value); remove => RemoveEvent("finished", value); }

		public PropertyTweener TweenProperty(GodotObject @object, NodePath property, Variant finalVal, double duration) =>
			Append(new PropertyTweener(@object, property, finalVal.Obj, duration));
		public IntervalTweener TweenInterval(double time) => Append(new IntervalTweener(time));
		public CallbackTweener TweenCallback(Callable callback) => Append(new CallbackTweener(callback));

		private T Append<T>(T step) where T : Tweener { steps.Add(step); return step; }

		/// <summary>
		/// Ends the tween for good in this stub, since the next frame drops it; Godot's Stop resets
		/// the tween so it can be played again.
		/// </summary>
		public void Stop() { stopped = true; }

		// False once the tween is over and can be dropped.
		internal bool Step(double delta)
		{
			if (stopped || bound.freed) return false;
			if (!bound.IsInsideTree() || !bound.CanProcess()) return true;
			// An empty tween is dropped silently here; Godot prints an error for a tween started
			// with no tweeners.
			if (!started && steps.Count == 0) return false;
			started = true;
			while (index < steps.Count)
			{
				var step = steps[index];
				if (!stepStarted) { step.Start(); stepStarted = true; }
				if (!step.Advance(ref delta)) return true;
				index++;
				stepStarted = false;
				if (stopped || bound.freed) return false;
			}
			EmitSignal("finished");
			return false;
		}
	}
}
