// Stand-in for the Godot engine's C# API (GodotSharp 4.4): Vector2 and Color.
using System;
using System.Globalization;

namespace Godot
{
	public struct Vector2 : IEquatable<Vector2>
	{
		public float X;
		public float Y;

		public Vector2(float x, float y) { X = x; Y = y; }

		public static Vector2 Zero => new Vector2(0, 0);
		public static Vector2 One => new Vector2(1, 1);
		public static Vector2 Up => new Vector2(0, -1);
		public static Vector2 Down => new Vector2(0, 1);
		public static Vector2 Left => new Vector2(-1, 0);
		public static Vector2 Right => new Vector2(1, 0);

		public Vector2 Abs() => new Vector2(Math.Abs(X), Math.Abs(Y));
		public Vector2 Lerp(Vector2 to, float weight) => new Vector2(X + (to.X - X) * weight, Y + (to.Y - Y) * weight);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
		public static Vector2 operator -(Vector2 v) => new Vector2(-v.X, -v.Y);
		public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.X * b.X, a.Y * b.Y);
		public static Vector2 operator *(Vector2 v, float s) => new Vector2(v.X * s, v.Y * s);
		public static Vector2 operator *(float s, Vector2 v) => new Vector2(v.X * s, v.Y * s);
		public static Vector2 operator /(Vector2 v, float s) => new Vector2(v.X / s, v.Y / s);
		public static Vector2 operator /(Vector2 a, Vector2 b) => new Vector2(a.X / b.X, a.Y / b.Y);
		public static bool operator ==(Vector2 a, Vector2 b) => a.X == b.X && a.Y == b.Y;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

		public bool Equals(Vector2 other) => this == other;
		public override bool Equals(object obj) => obj is Vector2 v && this == v;
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1})", X, Y);
	}

	public struct Color : IEquatable<Color>
	{
		public float R;
		public float G;
		public float B;
		public float A;

		public Color(float r, float g, float b, float a = 1f) { R = r; G = g; B = b; A = a; }

		// HTML codes: "#rgb", "#rgba", "#rrggbb", "#rrggbbaa", the '#' optional.
		public Color(string code)
		{
			string hex = code.TrimStart('#');
			if (hex.Length == 3 || hex.Length == 4)
				hex = string.Concat(System.Linq.Enumerable.Select(hex, c => new string(c, 2)));
			if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _))
				throw new ArgumentOutOfRangeException(nameof(code), $"Invalid color code: {code}");
			float Channel(int i) => int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
			R = Channel(0); G = Channel(1); B = Channel(2);
			A = hex.Length == 8 ? Channel(3) : 1f;
		}

		public Color Lerp(Color to, float weight) =>
			new Color(R + (to.R - R) * weight, G + (to.G - G) * weight, B + (to.B - B) * weight, A + (to.A - A) * weight);

		public static bool operator ==(Color a, Color b) => a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
		public static bool operator !=(Color a, Color b) => !(a == b);
		public bool Equals(Color other) => this == other;
		public override bool Equals(object obj) => obj is Color c && this == c;
		public override int GetHashCode() => HashCode.Combine(R, G, B, A);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})", R, G, B, A);
	}

	public static class Colors
	{
		/// <summary>
		/// Only White is defined here; Godot's Colors holds the full set of named colors.
		/// </summary>
		public static Color White => new Color(1, 1, 1);
	}
}
