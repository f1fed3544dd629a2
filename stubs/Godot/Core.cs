// Stand-in for the Godot engine's C# API (GodotSharp 4.4): names, variants, callables, objects and signals.
// Written from the game's calls with GodotSharp's signatures; the real engine is native and can't be had here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Godot
{
	public enum Error { Ok, Failed }
	public enum PropertyHint { None, MultilineText = 18 }
	public enum HorizontalAlignment { Left, Center, Right, Fill }
	public enum Key
	{
		None = 0,
		A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "") { }
	}

	[AttributeUsage(AttributeTargets.Delegate)]
	public class SignalAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class GlobalClassAttribute : Attribute { }

	public sealed class StringName : IEquatable<StringName>
	{
		private readonly string value;
		public StringName() { value = ""; }
		public StringName(string name) { value = name ?? ""; }
		public bool IsEmpty => value.Length == 0;
		public static implicit operator StringName(string from) => new StringName(from);
		public static implicit operator string(StringName from) => from?.value;
		public static bool operator ==(StringName left, StringName right) => left?.value == right?.value;
		public static bool operator !=(StringName left, StringName right) => !(left == right);
		public bool Equals(StringName other) => other is not null && other.value == value;
		public override bool Equals(object obj) => obj is StringName s ? Equals(s) : obj is string str && str == value;
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value;
	}

	public sealed class NodePath : IEquatable<NodePath>
	{
		private readonly string path;
		public NodePath(string path) { this.path = path ?? ""; }
		public static implicit operator NodePath(string from) => new NodePath(from);
		public static implicit operator string(NodePath from) => from?.path;
		public bool Equals(NodePath other) => other is not null && other.path == path;
		public override bool Equals(object obj) => obj is NodePath p && Equals(p);
		public override int GetHashCode() => path.GetHashCode();
		public override string ToString() => path;
	}

	public partial struct Variant
	{
		public enum Type
		{
			Nil, Bool, Int, Float, String, Vector2, Vector2I, Rect2, Rect2I, Vector3, Vector3I, Transform2D,
			Vector4, Vector4I, Plane, Quaternion, Aabb, Basis, Transform3D, Projection, Color, StringName,
			NodePath, Rid, Object, Callable, Signal, Dictionary, Array
		}

		private readonly object obj;
		private Variant(object obj) { this.obj = obj; }

		// The value held, as a plain .NET object (stand-in).
		public object Obj => obj;

		/// <summary>
		/// The stub keeps the boxed .NET type as given, so a short and a long both report Int.
		/// Godot stores every integer as 64-bit and every float as a double.
		/// </summary>
		public Type VariantType => obj switch
		{
			null => Type.Nil,
			bool => Type.Bool,
			int or long or uint or ulong or short or byte => Type.Int,
			float or double => Type.Float,
			string => Type.String,
			Vector2 => Type.Vector2,
			Color => Type.Color,
			StringName => Type.StringName,
			NodePath => Type.NodePath,
			GodotObject => Type.Object,
			Callable => Type.Callable,
			Collections.Dictionary => Type.Dictionary,
			System.Collections.IEnumerable => Type.Array,
			_ => Type.Object,
		};

		public static Variant From<T>(T from) => from is Variant v ? v : new Variant(from);
		internal static Variant Wrap(object from) => from is Variant v ? v : new Variant(from);

		public T As<T>() => (T)ObjectConvert.To(obj, typeof(T));
		public NodePath AsNodePath() => obj as NodePath ?? new NodePath(obj?.ToString());
		public override string ToString() => obj?.ToString() ?? "<null>";

		public static implicit operator Variant(bool from) => new Variant(from);
		public static implicit operator Variant(int from) => new Variant(from);
		public static implicit operator Variant(long from) => new Variant(from);
		public static implicit operator Variant(float from) => new Variant(from);
		public static implicit operator Variant(double from) => new Variant(from);
		public static implicit operator Variant(string from) => new Variant(from);
		public static implicit operator Variant(StringName from) => new Variant(from);
		public static implicit operator Variant(NodePath from) => new Variant(from);
		public static implicit operator Variant(Vector2 from) => new Variant(from);
		public static implicit operator Variant(Color from) => new Variant(from);
		public static implicit operator Variant(GodotObject from) => new Variant(from);
		public static implicit operator Variant(Callable from) => new Variant(from);
		public static implicit operator Variant(Collections.Dictionary from) => new Variant(from);
		public static explicit operator Callable(Variant from) => (Callable)from.obj;
	}

	// Turns engine values into the types that C# members and parameters ask for (stand-in).
	internal static class ObjectConvert
	{
		public static object To(object value, System.Type type)
		{
			if (value is Variant v) value = v.Obj;
			if (type == typeof(Variant)) return Variant.Wrap(value);
			if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (type == typeof(StringName)) return new StringName(value.ToString());
			if (type == typeof(NodePath)) return new NodePath(value.ToString());
			if (type == typeof(string)) return value.ToString();
			if (type.IsArray && value is System.Collections.IEnumerable items)
			{
				var list = items.Cast<object>().ToList();
				var array = System.Array.CreateInstance(type.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++) array.SetValue(To(list[i], type.GetElementType()), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Collections.Array<>) && value is System.Collections.IEnumerable elements)
			{
				var array = (System.Collections.IList)Activator.CreateInstance(type);
				var elementType = type.GetGenericArguments()[0];
				foreach (var element in elements) array.Add(To(element, elementType));
				return array;
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		// "self_modulate" -> "SelfModulate"
		public static string Pascal(string name) =>
			string.Concat(name.Split('_', StringSplitOptions.RemoveEmptyEntries).Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)));

		public static MemberInfo FindMember(System.Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (var candidate in new[] { name, Pascal(name) })
			{
				for (var t = type; t != null; t = t.BaseType)
				{
					MemberInfo member = (MemberInfo)t.GetField(candidate, flags) ?? t.GetProperty(candidate, flags);
					if (member != null) return member;
				}
			}
			return null;
		}

		public static MethodInfo FindMethod(System.Type type, string name, int argCount)
		{
			foreach (var candidate in new[] { name, Pascal(name) })
			{
				var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == candidate && m.GetParameters().Length >= argCount
						&& m.GetParameters().Skip(argCount).All(p => p.IsOptional));
				if (method != null) return method;
			}
			return null;
		}

		public static object Invoke(MethodBase method, object target, Variant[] args)
		{
			var parameters = method.GetParameters();
			var values = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
				values[i] = i < args.Length ? To(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
			return method.Invoke(target, values);
		}
	}

	public readonly struct Callable : IEquatable<Callable>
	{
		private readonly GodotObject target;
		private readonly StringName method;
		private readonly Delegate function;

		public Callable(GodotObject target, StringName method) { this.target = target; this.method = method; function = null; }
		private Callable(Delegate function) { target = function?.Target as GodotObject; method = null; this.function = function; }

		public GodotObject Target => target;
		public StringName Method => method ?? function?.Method.Name;
		internal Delegate Delegate => function;

		public static Callable From(Action action) => new Callable(action);
		public static Callable From<T0>(Action<T0> action) => new Callable(action);
		internal static Callable FromDelegate(Delegate function) => new Callable(function);

		public Variant Call(params Variant[] args)
		{
			try
			{
				object result;
				if (function is Action<Variant[]> raw) { raw(args); return default; }
				if (function != null) result = ObjectConvert.Invoke(function.Method, function.Target, args);
				else
				{
					var info = ObjectConvert.FindMethod(target.GetType(), method, args.Length);
					if (info == null) { GD.PrintErr($"Method '{method}' not found on {target}"); return default; }
					result = ObjectConvert.Invoke(info, target, args);
				}
				return Variant.Wrap(result);
			}
			catch (TargetInvocationException e) { SceneTree.Report(e.InnerException); return default; }
		}

		public bool Equals(Callable other) =>
			function != null ? Equals(function, other.function) : other.function == null && target == other.target && method == other.method;
		public override bool Equals(object obj) => obj is Callable c && Equals(c);
		public override int GetHashCode() => function?.GetHashCode() ?? HashCode.Combine(target, method?.ToString());
	}

	public class GodotObject
	{
		private static ulong nextId = 1;
		private readonly ulong instanceId = nextId++;
		private readonly Dictionary<string, List<(Callable callable, uint flags)>> connections = new();
		internal bool freed;

		public enum ConnectFlags : uint { Deferred = 1, Persist = 2, OneShot = 4, ReferenceCounted = 8 }


		/// <summary>
		/// Any signal name is accepted here, unlike Godot, which refuses to connect a signal the
		/// object does not have. ReferenceCounted is ignored, so a repeated connection always
		/// fails, whereas Godot counts it and returns Ok.
		/// </summary>
		public Error Connect(StringName signal, Callable callable, uint flags = 0)
		{
			if (!connections.TryGetValue(signal, out var list)) connections[signal] = list = new();
			if (list.Any(c => c.callable.Equals(callable))) { GD.PrintErr($"Signal '{signal}' is already connected to {callable.Method}"); return Error.Failed; }
			list.Add((callable, flags));
			return Error.Ok;
		}

		/// <summary>
		/// Disconnecting a connection that does not exist does nothing here, while Godot reports it
		/// as an error.
		/// </summary>
		public void Disconnect(StringName signal, Callable callable)
		{
			if (connections.TryGetValue(signal, out var list)) list.RemoveAll(c => c.callable.Equals(callable));
		}

		public Collections.Array<Collections.Dictionary> GetSignalConnectionList(StringName signal)
		{
			var result = new Collections.Array<Collections.Dictionary>();
			if (connections.TryGetValue(signal, out var list))
				foreach (var (callable, flags) in list)
					result.Add(new Collections.Dictionary { { "signal", signal }, { "callable", callable }, { "flags", (int)flags } });
			return result;
		}

		/// <summary>
		/// A signal with no connections returns Ok even when no class declares it. Godot reports
		/// emitting a non-existing signal as an error.
		/// </summary>
		public Error EmitSignal(StringName signal, params Variant[] args)
		{
			if (!connections.TryGetValue(signal, out var list)) return Error.Ok;
			foreach (var (callable, flags) in list.ToList())
			{
				if (callable.Target != null && callable.Target.freed) continue;
				if ((flags & (uint)ConnectFlags.OneShot) != 0) Disconnect(signal, callable);
				if ((flags & (uint)ConnectFlags.Deferred) != 0) SceneTree.Defer(() => callable.Call(args));
				else callable.Call(args);
			}
			return Error.Ok;
		}

		public Variant Call(StringName method, params Variant[] args) => new Callable(this, method).Call(args);

		public void CallDeferred(StringName method, params Variant[] args) => SceneTree.Defer(() => Call(method, args));

		public void Set(StringName property, Variant value)
		{
			switch (ObjectConvert.FindMember(GetType(), property))
			{
				case FieldInfo field: field.SetValue(this, ObjectConvert.To(value, field.FieldType)); break;
				case PropertyInfo prop: prop.SetValue(this, ObjectConvert.To(value, prop.PropertyType)); break;
				default: GD.PrintErr($"Property '{property}' not found on {this}"); break;
			}
		}

		public Variant Get(StringName property) => ObjectConvert.FindMember(GetType(), property) switch
		{
			FieldInfo field => Variant.Wrap(field.GetValue(this)),
			PropertyInfo prop => Variant.Wrap(prop.GetValue(this)),
			_ => default,
		};

		public SignalAwaiter ToSignal(GodotObject source, StringName signal) => new SignalAwaiter(source, signal);

		// C# events of the engine classes are signals under their snake_case names.
		protected void AddEvent(StringName signal, Delegate handler) { if (handler != null) Connect(signal, Callable.FromDelegate(handler)); }
		protected void RemoveEvent(StringName signal, Delegate handler) { if (handler != null) Disconnect(signal, Callable.FromDelegate(handler)); }

		public override string ToString() => $"<{GetType().Name}#{instanceId}>";
	}

	public class SignalAwaiter : INotifyCompletion
	{
		private bool completed;
		private Variant[] result = System.Array.Empty<Variant>();
		private Action continuation;

		public SignalAwaiter(GodotObject source, StringName signal)
		{
			source.Connect(signal, Callable.FromDelegate(new Action<Variant[]>(OnSignal)), (uint)GodotObject.ConnectFlags.OneShot);
		}

		private void OnSignal(Variant[] args)
		{
			completed = true;
			result = args;
			var next = continuation;
			continuation = null;
			next?.Invoke();
		}

		public SignalAwaiter GetAwaiter() => this;
		public bool IsCompleted => completed;
		public void OnCompleted(Action action) => continuation = action;
		public Variant[] GetResult() => result;
	}

	public static class GD
	{
		private static Random random = new Random();

		public static void Print(string what) => Console.WriteLine(what);
		/// <summary>
		/// Godot's PrintErr writes the text without this prefix.
		/// </summary>
		public static void PrintErr(string what) => Console.Error.WriteLine("ERROR: " + what);

		/// <summary>
		/// Numbers come from System.Random, so a seed gives different numbers than in Godot. Seeds
		/// that differ only above their low 32 bits give the same sequence.
		/// </summary>
		public static void Seed(ulong seed) => random = new Random((int)seed);
		public static uint Randi() => (uint)random.NextInt64(0, 1L << 32);
		public static double RandRange(double from, double to) => from + random.NextDouble() * (to - from);

		// Box-Muller transform
		public static double Randfn(double mean, double deviation)
		{
			double u1 = 1.0 - random.NextDouble(), u2 = random.NextDouble();
			return mean + deviation * Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
		}

		public static Resource Load(string path) => ResourceLoader.Load(path);
		public static T Load<T>(string path) where T : class => ResourceLoader.Load<T>(path);
	}

	public static class Mathf
	{
		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
		public static int Max(int a, int b) => a > b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static int RoundToInt(double s) => (int)Math.Round(s, MidpointRounding.AwayFromZero);
		public static float Abs(float s) => Math.Abs(s);
		public static int Sign(float s) => Math.Sign(s);
	}

	public static class StringExtensions
	{
		/// <summary>
		/// This throws on anything int.Parse rejects, such as "1.5" or "x1". Godot's ToInt skips
		/// non-number characters and returns an int.
		/// </summary>
		public static int ToInt(this string instance) => int.Parse(instance, NumberStyles.Integer, CultureInfo.InvariantCulture);
	}
}
