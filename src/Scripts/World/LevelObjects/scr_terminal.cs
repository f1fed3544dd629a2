/*
 * Fades a prompt label in when an area in the "Player" group enters the child Area2D and out when
 * it leaves. Pressing "E" while inside turns off the player's camera, places a slot machine scene
 * at that camera's target position, and disables the terminal for good. The enter handler records
 * playerInside and the player, which _Input then relies on.
 */
using Godot;
using static scr_globals;

public partial class scr_terminal : Node2D
{
  private Label label;
  private bool broken;

  private bool playerInside;
  private scr_player_overworld player;

  public override void _Ready()
  {
    if (broken) return;

    var area = GetNode<Area2D>("Area2D");
    label = GetNode<Label>("Label");

    area.AreaEntered += Area_AreaEntered;
    area.AreaExited += Area_AreaExited;

    // Alpha 00 hides the label until the player enters.
    label.Modulate = new Color("ffffff00");
  }

  private void Area_AreaExited(Area2D area)
  {
    if (broken) return;
    if (!area.IsInGroup("Player")) return;

    playerInside = false;
    CreateTween().TweenProperty(label, "modulate", new Color("ffffff00"), 0.3f);
  }

  private void Area_AreaEntered(Area2D area)
  {
    if (broken) return;
    if (!area.IsInGroup("Player")) return;

    playerInside = true;
    // _Input needs this reference, which is only set here alongside playerInside.
    player = area.GetParent() as scr_player_overworld;
    
    CreateTween().TweenProperty(label, "modulate", new Color("ffffffff"), 0.3f);
  }

  public override void _Input(InputEvent @event)
  {
    if (!playerInside) return;
    if (broken) return;

    if (!@event.IsActionPressed("E")) return;

    // Set before spawning so that repeated presses create only one slot machine.
    broken = true;
    
    var camera = player.GetNode<Camera2D>("Camera2D");
    camera.Enabled = false;
    
    var slotMachine = ResourceLoader.Load<PackedScene>("res://Scenes/RandomEvents/sce_slot_machine.tscn").Instantiate() as scr_slot_machine;
    slotMachine.GlobalPosition = camera.GetTargetPosition();
    slotMachine.player = player;
    // Deferred so the node joins the tree after the input callback finishes.
    rootNode.CallDeferred("add_child", slotMachine);
    
    CreateTween().TweenProperty(label, "modulate", new Color("ffffff00"), 0.3f);
  }
}
