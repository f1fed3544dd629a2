// Stand-in for the Godot engine (GodotSharp 4.4 API): GUI controls. Nothing is drawn or laid out;
// buttons press, ranges change value and drag and drop calls the game's handlers when the host gives input.
using System;

namespace Godot
{
	public class Control : CanvasItem
	{
		public enum MouseFilterEnum { Stop, Pass, Ignore }
		public enum CursorShape { Arrow, Ibeam, PointingHand }
		public enum LayoutPreset { TopLeft, Center = 8 }

		public Vector2 Position { get; set; }
		public Vector2 Size { get; set; }
		public Vector2 Scale { get; set; } = Vector2.One;
		public Vector2 PivotOffset { get; set; }
		public float AnchorLeft { get; set; }
		public float AnchorTop { get; set; }
		public float AnchorRight { get; set; }
		public float AnchorBottom { get; set; }
		public int LayoutMode { get; set; }
		public int AnchorsPreset { get; set; }
		public MouseFilterEnum MouseFilter { get; set; } = MouseFilterEnum.Stop;
		public CursorShape MouseDefaultCursorShape { get; set; }
		public string TooltipText { get; set; } = "";

		public Vector2 GlobalPosition
		{
			// Adds only the parent's global position; Godot also applies the parents' scale and
			// rotation.
			get => ParentOrigin() + Position;
			set => Position = value - ParentOrigin();
		}

		public event Action MouseEntered { add => AddEvent("mouse_entered", value); remove => RemoveEvent("mouse_entered", value); }
		public event Action MouseExited { add => AddEvent("mouse_exited", value); remove => RemoveEvent("mouse_exited", value); }
		public event Action<InputEvent> GuiInput { add => AddEvent("gui_input", value); remove => RemoveEvent("gui_input", value); }

		public virtual void _GuiInput(InputEvent @event) { }
		public virtual Variant _GetDragData(Vector2 atPosition) => default;
		public virtual bool _CanDropData(Vector2 atPosition, Variant data) => false;
		public virtual void _DropData(Vector2 atPosition, Variant data) { }

		/// <summary>
		/// Empty in this stub; Godot stores the override and draws the control with it.
		/// </summary>
		public void AddThemeStyleboxOverride(StringName name, StyleBox stylebox) { }

		internal void GuiEvent(InputEvent @event)
		{
			_GuiInput(@event);
			EmitSignal("gui_input", @event);
			EngineGuiInput(@event);
		}

		internal virtual void EngineGuiInput(InputEvent @event) { }
	}

	public class Container : Control { }
	public class BoxContainer : Container { }
	public class HBoxContainer : BoxContainer { }
	public class VBoxContainer : BoxContainer { }
	public class CenterContainer : Container { }
	public class PanelContainer : Container { }
	public class ScrollContainer : Container { }
	public class GridContainer : Container { public int Columns { get; set; } = 1; }
	public class Panel : Control { }
	public class ColorRect : Control { public Color Color { get; set; } = Colors.White; }
	public class TextureRect : Control { public Texture2D Texture { get; set; } }

	public class Label : Control
	{
		public string Text { get; set; } = "";
		public HorizontalAlignment HorizontalAlignment { get; set; }
	}

	public class RichTextLabel : Control
	{
		public string Text { get; set; } = "";
	}

	// A left click presses a button that is not disabled.
	public class BaseButton : Control
	{
		public bool Disabled { get; set; }

		public event Action Pressed { add => AddEvent("pressed", value); remove => RemoveEvent("pressed", value); }

		public virtual void _Pressed() { }

		internal override void EngineGuiInput(InputEvent @event)
		{
			// Fires button_down, pressed and button_up together on a pressed MouseLeftClick
			// action; Godot reacts to mouse button events and by default emits pressed on release.
			if (Disabled || !@event.IsActionPressed("MouseLeftClick")) return;
			EmitSignal("button_down");
			_Pressed();
			EmitSignal("pressed");
			EmitSignal("button_up");
		}
	}

	public class Button : BaseButton { public string Text { get; set; } = ""; }
	public class TextureButton : BaseButton { }

	public class Range : Control
	{
		private double value;

		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 100;

		public double Value
		{
			get => value;
			set
			{
				// Only clamps; Godot also rounds the value to Step, which defaults to 1.
				double clamped = Math.Clamp(value, MinValue, MaxValue);
				if (clamped == this.value) return;
				this.value = clamped;
				_ValueChanged(clamped);
				EmitSignal("value_changed", clamped);
			}
		}

		public virtual void _ValueChanged(double newValue) { }
	}

	public class Slider : Range { }
	public class HSlider : Slider { }
}
