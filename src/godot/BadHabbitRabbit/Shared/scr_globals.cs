using Godot;

public enum Category
{
    None,
    Consumable,
    Armor,
    Weapon
}

public enum AbilityType
{
    Attack,
    Defense
}

public enum AttackAbilityType
{
    Damage,
    Buff
}

public enum TurnPhase
{
    StartTurn,
    SelectAttackAbilities,
    SelectDefenseAbilities,
    PlayerAttack,
    PlayerDefense,
    EndTurn
}

public enum DragTargetType
{
    Abilities,
    AbilitiesActive,
    DragPreview
}

public enum GameState
{
    Active,
    InActive
}

public enum DropTargetType
{
    Abilities,
    AbilitiesActive
}
