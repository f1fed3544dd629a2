/*
 * Each tile is one clickable cell in a row-based climb run by the shared scr_tower. Hovering over
 * an enabled tile tints and scales it, and a left click calls Pressed. A walkable pick plays a
 * coffee animation, locks its row, then enables the row above and increments tower.currentIndex. A
 * wrong pick reveals its row, and Lose flashes the tile, reveals the rows ahead and ends the event
 * with 0. The disabled flag on each tile is what gates input between these steps.
 */
using Godot;
using System;
using System.Linq;

public partial class scr_tower_tile : Panel
{
  /// <summary>
  /// Decides whether a click advances or loses, and which of the two reveal colors the tile gets
  /// when its row is shown.
  /// </summary>
  public bool walkable;
  private bool mouseInside;
  public scr_tower tower;
  /// <summary>
  /// Set on every tile of a row once a pick is made there, which blocks hover effects and clicks
  /// until Pressed re-enables the next row.
  /// </summary>
  public bool disabled;

  private async void Lose()
  {
    this.tower.currentValue = 0;
    this.tower.state = GameState.InActive;
    Tween tween = this.CreateTween();
    tween.TweenProperty(this, "self_modulate", new Color("D93D3D"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty(this, "self_modulate", new Color("E8E9EB"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty(this, "self_modulate", new Color("D93D3D"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty(this, "self_modulate", new Color("E8E9EB"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty(this, "self_modulate", new Color("D93D3D"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty(this, "self_modulate", new Color("E8E9EB"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty(this, "self_modulate", new Color("D93D3D"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    await this.ToSignal(this.GetTree().CreateTimer(0.6f), "timeout");
    this.GetParent().GetParent().GetChildren().Reverse();
    // Rows are visited in child order while rowIndex counts down from tower.height. With height 5
    // and currentIndex 3, the first two rows are revealed, and the loop stops at the third after
    // disabling only its first tile.
    int rowIndex = this.tower.height;
    foreach (Node row in this.GetParent().GetParent().GetChildren())
    {
      foreach (Node node in row.GetChildren())
      {
        scr_tower_tile tile = node as scr_tower_tile;
        tile.disabled = true;
        if (rowIndex == this.tower.currentIndex)
        {
          // currentIndex is reset to 1 here and at the method's end, so the tower restarts from
          // the bottom row.
          this.tower.currentIndex = 1;
          await this.ToSignal(this.GetTree().CreateTimer(1.5f), "timeout");
          this.tower.EndRandomEvent(0);
          return;
        }
        if (tile.walkable)
          tile.SetColor(new Color("A5CF59"));
        else
          tile.SetColor(new Color("D93D3D"));
      }
      --rowIndex;
      await this.ToSignal(this.GetTree().CreateTimer(0.05f), "timeout");
    }
    this.tower.currentIndex = 1;
  }

  public override void _Ready()
  {
    this.MouseEntered += this.Scr_tower_tile_MouseEntered;
    this.MouseExited += this.Scr_tower_tile_MouseExited;
  }

  private void Scr_tower_tile_MouseExited()
  {
    // mouseInside is tracked even while the tile is disabled, so a tile enabled under a resting
    // cursor still accepts a click.
    this.mouseInside = false;
    if (this.disabled)
      return;
    this.CreateTween().TweenProperty(this, "self_modulate", this.disabled ? new Color("E8E9EB") : new Color("313638"), 0.2f);
    this.CreateTween().TweenProperty(this, "scale", new Vector2(0.9f, 0.9f), 0.1f).SetTrans(Tween.TransitionType.Quad);
  }

  private void Scr_tower_tile_MouseEntered()
  {
    this.mouseInside = true;
    if (this.disabled)
      return;
    this.CreateTween().TweenProperty(this, "self_modulate", new Color("F09D51"), 0.2f);
    this.CreateTween().TweenProperty(this, "scale", new Vector2(1.1f, 1.1f), 0.1f).SetTrans(Tween.TransitionType.Quad);
  }

  public override void _Input(InputEvent @event)
  {
    if (!this.mouseInside || this.disabled || !@event.IsActionPressed("MouseLeftClick"))
      return;
    this.Pressed();
  }

  public void SetColor(Color color) => this.CreateTween().TweenProperty(this, "self_modulate", color, 0.2f);

  public override void _PhysicsProcess(double delta)
  {
  }

  public async void Pressed()
  {
    if (this.tower.state == GameState.InActive)
      return;
    if (this.walkable)
    {
      AnimationPlayer animationPlayer = this.tower.GetNode<AnimationPlayer>("Area2D/AnimationPlayer");
      animationPlayer.SpeedScale = 1f;
      // A difference of zero means this pick was on the final row, so the full animation plays and
      // the tower's button appears once it finishes.
      if (this.tower.height - this.tower.currentIndex == 0)
      {
        animationPlayer.Play("InsertCoffeeFull");
        animationPlayer.AnimationFinished += animName => this.tower.GetNode<Button>("Button").Visible = true;
      }
      else
        animationPlayer.Play("InsertCoffee");
      this.SetColor(new Color("f09d51"));
      // Disabling the whole row stops a second pick in the same row during the half-second wait.
      foreach (Node current in this.GetParent().GetChildren())
        (current as scr_tower_tile).disabled = true;
      await this.ToSignal(this.GetTree().CreateTimer(0.5f), "timeout");
      // The next row is the sibling just before this one, so play climbs toward the first child of
      // Rows.
      HBoxContainer nextRow = this.tower.GetNode<VBoxContainer>("PanelContainer/Rows").GetChildOrNull<HBoxContainer>(this.GetParent().GetIndex() - 1);
      if (this.tower.height - this.tower.currentIndex != 0)
      {
        foreach (Node current in nextRow.GetChildren())
        {
          scr_tower_tile tile = current as scr_tower_tile;
          tile.disabled = false;
          tile.SetColor(new Color("313638"));
        }
      }
      else
      {
        this.tower.state = GameState.InActive;
        this.tower.currentValue = 0;
      }
      ++this.tower.currentIndex;
    }
    else
    {
      // A wrong pick first shows which tiles in its row were walkable, then Lose runs.
      foreach (Node node in this.GetParent().GetChildren())
      {
        scr_tower_tile tile = node as scr_tower_tile;
        tile.disabled = true;
        if (tile.walkable)
          tile.SetColor(new Color("A5CF59"));
        else
          tile.SetColor(new Color("D93D3D"));
      }
      this.Lose();
    }
  }
}
