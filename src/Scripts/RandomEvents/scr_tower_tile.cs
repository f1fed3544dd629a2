using Godot;
using System;
using System.Linq;

#nullable disable
[ScriptPath("res://Scripts/RandomEvents/scr_tower_tile.cs")]
public partial class scr_tower_tile : Panel
{
  public bool walkable;
  private bool mouseInside;
  public scr_tower tower;
  public bool disabled;

  private async void Lose()
  {
    this.tower.currentValue = 0;
    this.tower.state = GameState.InActive;
    Tween tween = this.CreateTween();
    tween.TweenProperty((GodotObject) this, (NodePath) "self_modulate", (Variant) new Color("D93D3D"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty((GodotObject) this, (NodePath) "self_modulate", (Variant) new Color("E8E9EB"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty((GodotObject) this, (NodePath) "self_modulate", (Variant) new Color("D93D3D"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty((GodotObject) this, (NodePath) "self_modulate", (Variant) new Color("E8E9EB"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty((GodotObject) this, (NodePath) "self_modulate", (Variant) new Color("D93D3D"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty((GodotObject) this, (NodePath) "self_modulate", (Variant) new Color("E8E9EB"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    tween.TweenProperty((GodotObject) this, (NodePath) "self_modulate", (Variant) new Color("D93D3D"), 0.1f).SetTrans(Tween.TransitionType.Cubic);
    await this.ToSignal((GodotObject) this.GetTree().CreateTimer(0.6f, true, false, false), "timeout");
    this.GetParent().GetParent().GetChildren(false).Reverse();
    int index1 = this.tower.height;
    foreach (Node current in this.GetParent().GetParent().GetChildren(false))
    {
      foreach (Node node in current.GetChildren(false))
      {
        scr_tower_tile scrTowerTile = node as scr_tower_tile;
        scrTowerTile.disabled = true;
        if (index1 == this.tower.currentIndex)
        {
          this.tower.currentIndex = 1;
          await this.ToSignal((GodotObject) this.GetTree().CreateTimer(1.5f, true, false, false), "timeout");
          this.tower.EndRandomEvent(0);
          return;
        }
        if (scrTowerTile.walkable)
          scrTowerTile.SetColor(new Color("A5CF59"));
        else
          scrTowerTile.SetColor(new Color("D93D3D"));
      }
      --index1;
      await this.ToSignal((GodotObject) this.GetTree().CreateTimer(0.05f, true, false, false), "timeout");
    }
    this.tower.currentIndex = 1;
  }

  public override void _Ready()
  {
    this.MouseEntered += new System.Action(this.Scr_tower_tile_MouseEntered);
    this.MouseExited += new System.Action(this.Scr_tower_tile_MouseExited);
  }

  private void Scr_tower_tile_MouseExited()
  {
    this.mouseInside = false;
    if (this.disabled)
      return;
    this.CreateTween().TweenProperty((GodotObject) this, (NodePath) "self_modulate", (Variant) (Color) (this.disabled ? new Color("E8E9EB") : new Color("313638")), 0.2f);
    this.CreateTween().TweenProperty((GodotObject) this, (NodePath) "scale", (Variant) new Vector2(0.9f, 0.9f), 0.1f).SetTrans(Tween.TransitionType.Quad);
  }

  private void Scr_tower_tile_MouseEntered()
  {
    this.mouseInside = true;
    if (this.disabled)
      return;
    this.CreateTween().TweenProperty((GodotObject) this, (NodePath) "self_modulate", (Variant) new Color("F09D51"), 0.2f);
    this.CreateTween().TweenProperty((GodotObject) this, (NodePath) "scale", (Variant) new Vector2(1.1f, 1.1f), 0.1f).SetTrans(Tween.TransitionType.Quad);
  }

  public override void _Input(InputEvent @event)
  {
    if (!this.mouseInside || this.disabled || !@event.IsActionPressed("MouseLeftClick"))
      return;
    this.Pressed();
  }

  public void SetColor(Color color) => this.CreateTween().TweenProperty((GodotObject) this, (NodePath) "self_modulate", (Variant) color, 0.2f);

  public override void _PhysicsProcess(double delta)
  {
  }

  public async void Pressed()
  {
    if (this.tower.state == GameState.InActive)
      return;
    if (this.walkable)
    {
      AnimationPlayer node = this.tower.GetNode<AnimationPlayer>((NodePath) "Area2D/AnimationPlayer");
      node.SpeedScale = 1f;
      if (this.tower.height - this.tower.currentIndex == 0)
      {
        node.Play("InsertCoffeeFull");
        node.AnimationFinished += animName => this.tower.GetNode<Button>((NodePath) "Button").Visible = true;
      }
      else
        node.Play("InsertCoffee");
      this.SetColor(new Color("f09d51"));
      foreach (Node current in this.GetParent().GetChildren(false))
        (current as scr_tower_tile).disabled = true;
      await this.ToSignal((GodotObject) this.GetTree().CreateTimer(0.5f, true, false, false), "timeout");
      HBoxContainer childOrNull = this.tower.GetNode<VBoxContainer>((NodePath) "PanelContainer/Rows").GetChildOrNull<HBoxContainer>(this.GetParent().GetIndex(false) - 1, false);
      if (this.tower.height - this.tower.currentIndex != 0)
      {
        foreach (Node current in childOrNull.GetChildren(false))
        {
          scr_tower_tile scrTowerTile = current as scr_tower_tile;
          scrTowerTile.disabled = false;
          scrTowerTile.SetColor(new Color("313638"));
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
      foreach (Node node in this.GetParent().GetChildren(false))
      {
        scr_tower_tile current = node as scr_tower_tile;
        current.disabled = true;
        if (current.walkable)
          current.SetColor(new Color("A5CF59"));
        else
          current.SetColor(new Color("D93D3D"));
      }
      this.Lose();
    }
  }
}
