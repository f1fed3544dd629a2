/*
 * Shows the slider's value as text on its sibling Label whenever it changes.
 */
using Godot;

public partial class scr_slider : HSlider
{
    public override void _ValueChanged(double newValue)
    {
        GetNode<Label>("../Label").Text = newValue.ToString();

        base._ValueChanged(newValue);
    }
}
