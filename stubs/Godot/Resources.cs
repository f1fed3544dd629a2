// Stand-in for the Godot engine (GodotSharp 4.4 API): resources, scenes and their loader, RegEx.
// Scenes come from the host's registry (it builds them in code); .tres files are read from the
// game's Resources folder (the subset of Godot 4's text format that the game's files use).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Godot
{
	/// <summary>
	/// Resources are looked up first among scenes the host registered, then in a cache, then parsed
	/// from .tres text. In that text, section headers start external, sub or main resources, and
	/// key=value lines set properties on the current one. A script line swaps in an instance of the
	/// class named like the script file.
	/// </summary>
	public class RefCounted : GodotObject { }

	public class Resource : RefCounted
	{
		public string ResourcePath { get; set; } = "";
	}

	public class Texture2D : Resource { }
	public class StyleBox : Resource { }

	public class StyleBoxFlat : StyleBox
	{
		public Color BgColor { get; set; }
		public int CornerRadiusBottomLeft { get; set; }
		public int CornerRadiusBottomRight { get; set; }
		public int CornerRadiusTopLeft { get; set; }
		public int CornerRadiusTopRight { get; set; }
	}

	public class Shape2D : Resource { }
	public class RectangleShape2D : Shape2D { public Vector2 Size { get; set; } = new Vector2(20, 20); }

	public class PackedScene : Resource
	{
		public enum GenEditState { Disabled, Instance, Main, MainInherited }

		private readonly Func<Node> build;

		// Stand-in: a scene is the code that builds its node tree.
		public PackedScene(Func<Node> build) { this.build = build; }

		/// <summary>
		/// editState is ignored, and each call just runs the build function, whereas Godot uses it
		/// for the instance's editor state.
		/// </summary>
		public Node Instantiate(GenEditState editState = GenEditState.Disabled) => build();
		public T Instantiate<T>(GenEditState editState = GenEditState.Disabled) where T : class => (T)(object)build();
	}

	public static class ResourceLoader
	{
		public enum CacheMode { Ignore, Reuse, Replace, IgnoreDeep, ReplaceDeep }

		private static readonly Dictionary<string, Resource> registry = new();
		private static readonly Dictionary<string, Resource> cache = new();

		// Where res:// points; the game's resource files are copied beside the program.
		public static string ResourceRoot { get; set; } = AppContext.BaseDirectory;

		// Stand-in: the host registers the scenes it builds.
		public static void Register(string path, Resource resource) { resource.ResourcePath = path; registry[path] = resource; }

		internal static void ClearCache() => cache.Clear();

		public static T Load<T>(string path, string typeHint = null, CacheMode cacheMode = CacheMode.Reuse) where T : class =>
			Load(path, typeHint, cacheMode) as T;

		/// <summary>
		/// typeHint is ignored here, and a registered path is returned whatever the cacheMode,
		/// while Godot uses the hint to choose a loader.
		/// </summary>
		public static Resource Load(string path, string typeHint = null, CacheMode cacheMode = CacheMode.Reuse)
		{
			if (registry.TryGetValue(path, out var registered)) return registered;
			if (cacheMode == CacheMode.Reuse && cache.TryGetValue(path, out var cached)) return cached;
			string file = Path.Combine(ResourceRoot, path.Replace("res://", ""));
			if (!path.EndsWith(".tres") || !File.Exists(file)) { GD.PrintErr($"Cannot open file '{path}'."); return null; }
			var resource = new TextResource(File.ReadAllText(file)).Read();
			resource.ResourcePath = path;
			if (cacheMode != CacheMode.Ignore) cache[path] = resource;
			return resource;
		}

		// The class of a C# script is named like its file.
		internal static System.Type ScriptClass(string scriptPath)
		{
			string name = Path.GetFileNameWithoutExtension(scriptPath);
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
				?? throw new InvalidOperationException($"No class for script '{scriptPath}'.");
		}

		private class TextResource
		{
			private static readonly Regex Section = new(@"^\[(\w+)(.*)\]$");
			private static readonly Regex Attribute = new(@"(\w+)=""([^""]*)""");
			private readonly string text;
			private readonly Dictionary<string, object> external = new();
			private readonly Dictionary<string, Resource> internals = new();
			private string source;
			private int pos;

			public TextResource(string text) { this.text = text; }

			public Resource Read()
			{
				Resource currentResource = null;
				Resource main = null;
				string currentId = null;  // of the sub_resource being read; null for the main resource
				foreach (string raw in text.Split('\n'))
				{
					string line = raw.Trim();
					if (line.Length == 0 || line.StartsWith(";")) continue;
					var section = Section.Match(line);
					if (section.Success)
					{
						var attributes = Attribute.Matches(section.Groups[2].Value).ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
						currentResource = null;
						switch (section.Groups[1].Value)
						{
							case "ext_resource":
								external[attributes["id"]] = attributes["type"] == "Script" ? ScriptClass(attributes["path"]) : Load(attributes["path"]);
								break;
							case "sub_resource":
								currentId = attributes["id"];
								currentResource = internals[currentId] = new Resource();
								break;
							case "resource":
								currentId = null;
								currentResource = main = new Resource();
								break;
						}
						continue;
					}
					int equals = line.IndexOf('=');
					if (currentResource == null || equals < 0) continue;
					string key = line.Substring(0, equals).Trim();
					object value = Parse(line.Substring(equals + 1).Trim());
					if (key == "script")
					{
						var instance = (Resource)Activator.CreateInstance((System.Type)value);
						if (currentId != null) internals[currentId] = instance;
						else main = instance;
						currentResource = instance;
					}
					else currentResource.Set(key, Variant.Wrap(value));
				}
				return main;
			}

			private object Parse(string value)
			{
				source = value;
				pos = 0;
				return Value();
			}

			private object Value()
			{
				SkipSpaces();
				if (source[pos] == '"')
				{
					int end = source.IndexOf('"', pos + 1);
					string str = source.Substring(pos + 1, end - pos - 1);
					pos = end + 1;
					return str;
				}
				if (source[pos] == '[') return List();
				string word = new string(source.Skip(pos).TakeWhile(c => char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.').ToArray());
				pos += word.Length;
				SkipSpaces();
				if (pos < source.Length && (source[pos] == '(' || source[pos] == '['))
				{
					if (source[pos] == '[') pos = source.IndexOf(']', pos) + 1;  // Array[Type](...)
					pos++;
					object inner = Value();
					SkipSpaces();
					pos++;
					return word switch
					{
						"ExtResource" => external[(string)inner],
						"SubResource" => internals[(string)inner],
						_ => inner,
					};
				}
				return word switch
				{
					"null" => null,
					"true" => true,
					"false" => false,
					_ when int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) => number,
					_ => double.Parse(word, CultureInfo.InvariantCulture),
				};
			}

			private List<object> List()
			{
				var items = new List<object>();
				pos++;
				while (true)
				{
					SkipSpaces();
					if (source[pos] == ']') { pos++; return items; }
					items.Add(Value());
					SkipSpaces();
					if (source[pos] == ',') pos++;
				}
			}

			private void SkipSpaces() { while (pos < source.Length && source[pos] == ' ') pos++; }
		}
	}

	public class RegExMatch : RefCounted
	{
		/// <summary>
		/// The match is dropped, so this RegExMatch holds no strings, names or offsets, unlike
		/// Godot's.
		/// </summary>
		internal RegExMatch(Match match) { }
	}

	public class RegEx : RefCounted
	{
		private Regex regex;

		/// <summary>
		/// Always reports Ok here: an invalid pattern throws from the .NET Regex constructor,
		/// whereas Godot returns an error code.
		/// </summary>
		public Error Compile(string pattern)
		{
			regex = new Regex(pattern);
			return Error.Ok;
		}

		public RegExMatch Search(string subject, int offset = 0, int end = -1)
		{
			string text = end < 0 ? subject : subject.Substring(0, end);
			var match = regex.Match(text, offset);
			return match.Success ? new RegExMatch(match) : null;
		}
	}
}
