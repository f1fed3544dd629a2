// Stand-in for the Godot engine (GodotSharp 4.4 API): 2D nodes and GUI controls. Nothing is drawn;
// the nodes keep the properties the game sets and reads, and buttons, ranges and drag and drop act on input.
using System;
using System.Collections.Generic;

namespace Godot
{
	public class CanvasItem : Node
	{
		public bool Visible { get; set; } = true;
		public Color Modulate { get; set; } = Colors.White;
		public Color SelfModulate { get; set; } = Colors.White;

		public bool IsVisibleInTree()
		{
			for (Node node = this; node != null; node = node.GetParent())
			{
				if (node is CanvasItem item && !item.Visible) return false;
				if (node is CanvasLayer layer) return layer.Visible;
			}
			return true;
		}

		// The global position of the canvas item this one is placed in.
		protected Vector2 ParentOrigin()
		{
			for (var parent = GetParent(); parent != null; parent = parent.GetParent())
			{
				if (parent is Node2D n) return n.GlobalPosition;
				if (parent is Control c) return c.GlobalPosition;
				if (parent is CanvasLayer) break;
			}
			return Vector2.Zero;
		}
	}

	public class CanvasLayer : Node
	{
		public bool Visible { get; set; } = true;
	}

	public class Node2D : CanvasItem
	{
		public Vector2 Position { get; set; }
		public Vector2 Scale { get; set; } = Vector2.One;

		public Vector2 GlobalPosition
		{
			get => ParentOrigin() + Position;
			set => Position = value - ParentOrigin();
		}
	}

	public class Sprite2D : Node2D
	{
		public Texture2D Texture { get; set; }
	}

	public class Line2D : Node2D { }

	public class TileMap : Node2D { }

	public class Marker2D : Node2D { }

	public class Camera2D : Node2D
	{
		public bool Enabled { get; set; } = true;
		public Vector2 GetTargetPosition() => GlobalPosition;
	}

	public class CollisionObject2D : Node2D { }

	// Physics is not simulated: the host or a test emits what the physics engine would report.
	public class Area2D : CollisionObject2D
	{
		public event Action<Area2D> AreaEntered { add => AddEvent("area_entered", value); remove => RemoveEvent("area_entered", value); }
		public event Action<Area2D> AreaExited { add => AddEvent("area_exited", value); remove => RemoveEvent("area_exited", value); }
		public event Action<Node2D> BodyEntered { add => AddEvent("body_entered", value); remove => RemoveEvent("body_entered", value); }
		public event Action<Node2D> BodyExited { add => AddEvent("body_exited", value); remove => RemoveEvent("body_exited", value); }
	}

	public class PhysicsBody2D : CollisionObject2D { }

	public class CharacterBody2D : PhysicsBody2D { }

	public class CollisionShape2D : Node2D
	{
		public Shape2D Shape { get; set; }
	}

	// Audio is not played: the players record that they play.
	public class AudioStreamPlayer : Node
	{
		public bool Autoplay { get; set; }
		public bool Playing { get; private set; }
		public override void _EnterTree() { if (Autoplay) Playing = true; }
		public void Play(float fromPosition = 0f) => Playing = true;
		public void Stop() => Playing = false;
	}

	public class AudioStreamPlayer2D : Node2D
	{
		public bool Playing { get; private set; }
		public void Play(float fromPosition = 0f) => Playing = true;
		public void Stop() => Playing = false;
	}

	public class Animation : Resource
	{
		public enum LoopModeEnum { None, Linear, Pingpong }
		public float Length { get; set; } = 1f;
		public LoopModeEnum LoopMode { get; set; }
	}

	public class AnimationMixer : Node
	{
		protected readonly Dictionary<string, Animation> animations = new();

		public event Action<StringName> AnimationFinished { add => AddEvent("animation_finished", value); remove => RemoveEvent("animation_finished", value); }

		// Stand-in: the scene gives the player its animations by name.
		public void AddAnimation(StringName name, Animation animation) => animations[name] = animation;
		public Animation GetAnimation(StringName name) => animations.TryGetValue(name, out var animation) ? animation : null;
	}

	// Plays an animation for its length (scaled by SpeedScale), then fires animation_finished.
	public class AnimationPlayer : AnimationMixer
	{
		private double position;
		private bool playing;

		public float SpeedScale { get; set; } = 1f;
		private StringName currentAnimation = new StringName();

		public void Play(StringName name = null, double customBlend = -1, float customSpeed = 1f, bool fromEnd = false)
		{
			if (name == null || name.IsEmpty) name = currentAnimation;
			if (GetAnimation(name) == null) { GD.PrintErr($"Animation not found: {name}"); return; }
			if (name != currentAnimation || !playing) position = 0;
			currentAnimation = name;
			playing = true;
		}

		public void Stop(bool keepState = false)
		{
			playing = false;
			position = 0;
		}

		internal override void EngineProcess(double delta)
		{
			if (!playing) return;
			var animation = GetAnimation(currentAnimation);
			position += delta * SpeedScale;
			if (position < animation.Length) return;
			if (animation.LoopMode != Animation.LoopModeEnum.None) { position %= animation.Length; return; }
			playing = false;
			EmitSignal("animation_finished", currentAnimation);
		}
	}
}
