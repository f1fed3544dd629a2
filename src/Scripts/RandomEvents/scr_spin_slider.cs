using Godot;

// The slot machine's lever: pulling it spins the reels.
public partial class scr_spin_slider : Panel
{
	[Export] private scr_slot_machine slotMachine;
	public bool disabled = false;

	public override void _GuiInput(InputEvent @event)
	{
		if (disabled || !@event.IsActionPressed("MouseLeftClick"))
		{
			return;
		}
		slotMachine.Spin();
	}
}
