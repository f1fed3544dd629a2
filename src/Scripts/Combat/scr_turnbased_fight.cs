/*
 * Runs a turn-based fight between the overworld player and the enemy stored in
 * scr_globals.collidedEnemy, as a column of phase panels the player steps through. _Ready stops
 * the level music, caches the UI containers and dims every phase panel except the first, then
 * StartCombat copies the enemy sprite into both fight panels, switches to this scene's camera and
 * calls StartPlayerTurn, which fills the attack, defense and enemy lists with ability drag
 * targets. Each NextPhase call raises phaseIndex and scrolls the column up; phase 3 queues
 * PlayerAttack's tween of casts and phase 4 queues PlayerDefense's. EndPlayerTurn empties every
 * list and slot, scrolls back to phase 0 and starts a new turn. The fight ends by setting
 * scr_globals.gameWon or gameOver, or by handing the camera back to the player, and then removing
 * this node.
 */
using Godot;
using System;
using System.Linq;

public partial class scr_turnbased_fight : Node2D
{
    /// <summary>
    /// Holds the player's Defense-type drag targets for the current turn; StartPlayerTurn fills it
    /// and EndPlayerTurn empties it.
    /// </summary>
    VBoxContainer playerAbilitiesDefense;
    VBoxContainer playerAbilitiesAttack;
    /// <summary>
    /// Shows the enemy's abilities as non-draggable targets; PlayerDefense picks its random enemy
    /// ability from this same container by path.
    /// </summary>
    VBoxContainer enemyAbilities;
    /// <summary>
    /// Children are the phase rows in order, so phaseIndex is also the child index of the active
    /// row; scrolling moves this container vertically.
    /// </summary>
    VBoxContainer phases;
    /// <summary>
    /// Hidden while an attack or defense tween plays and shown again by that tween's last step.
    /// </summary>
    Control phaseSlider;
    /// <summary>
    /// Loaded once in _Ready and instantiated once per ability on every turn.
    /// </summary>
    PackedScene abilityDragTemplate;
    public scr_player_overworld player;
    public scr_enemy enemy;

    public scr_player_overworld Player { get { return player; } }

    /// <summary>
    /// Starts at 0, NextPhase adds 1 per call, EndPlayerTurn sets it back to 0; values 1 to 5 pick
    /// what NextPhase does.
    /// </summary>
    int phaseIndex;
    public int PhaseIndex { get { return phaseIndex; } }
    

    // Sets the mouse filter of a node and all of its children
    void SetPanelInput(Control node, Control.MouseFilterEnum value)
    {
        // Recurses only into Control children, so a non-Control child and everything under it keep
        // their own mouse filter.
        node.MouseFilter = value;
        foreach (Node child in node.GetChildren())
        {
            if (child is Control)
            {
                SetPanelInput((Control)child, value);
            }
        }
    }

    /// <summary>
    /// Must run before StartCombat, because StartCombat and every later method use the fields set
    /// here.
    /// </summary>
    public override void _Ready()
    {
        // Stop enemy background music
        Node2D currentFightLevel = GetNode<Node2D>("../SceLevel");
        // Expects the level's script node to be the first child of SceLevel and to own a
        // LevelBackgroundMusic player; the victory branch in PlayerAttack restarts the same
        // player.
        Node currentFightScript = currentFightLevel.GetChild(0);
        AudioStreamPlayer audio_stream_player_background_music_enemy = currentFightScript.GetNode<AudioStreamPlayer>("LevelBackgroundMusic");
        audio_stream_player_background_music_enemy.Stop();

        // Set enemy instance
        if (scr_globals.collidedEnemy != null)
        {
            enemy = scr_globals.collidedEnemy;
        }

        // Only set new player instance if it is not null
        if (scr_globals.player != null)
        {
            player = scr_globals.player;
        }

        playerAbilitiesAttack = GetNode<VBoxContainer>("Background/VBoxContainer/ChooseAttackAbilities/Panel/Panel1/ScrollContainer/PlayerAbilities");
        playerAbilitiesDefense = GetNode<VBoxContainer>("Background/VBoxContainer/ChooseDefenseAbilities/Panel/Panel1/ScrollContainer/PlayerAbilities");
        phaseSlider = GetNode<Control>("Background/NextPhase");
        enemy = scr_globals.collidedEnemy;
        player = scr_globals.player;
        phases = GetNode<VBoxContainer>("Background/VBoxContainer");
        // Only the row at index 0 stays opaque and clickable; each later row gets 30% alpha and
        // Ignore, so clicks fall through it until NextPhase enables it.
        int index = 0;
        foreach (Node node in phases.GetChildren())
        {
            Panel panel = node.GetNode<Panel>("Panel");
            // A fresh StyleBoxFlat per panel, so each override is separate and a later change to
            // one panel leaves the others as they are.
            StyleBoxFlat styleBox = new StyleBoxFlat();
            if (index != 0)
            {
                panel.Modulate = new Color(1, 1, 1, .3f);
                SetPanelInput(panel, Control.MouseFilterEnum.Ignore);
            }
            styleBox.BgColor = new Color("#E8E9EB");
            styleBox.CornerRadiusBottomLeft = 10;
            styleBox.CornerRadiusBottomRight = 10;
            styleBox.CornerRadiusTopLeft = 10;
            styleBox.CornerRadiusTopRight = 10;
            panel.AddThemeStyleboxOverride("panel", styleBox);

            // Increments index for next iteration
            index += 1;
        }
        enemyAbilities = GetNode<VBoxContainer>("Background/EnemyUI/EnemyAbilities");
        abilityDragTemplate = ResourceLoader.Load<PackedScene>("res://Scenes/Combat/sce_ability_drag_target.tscn");

        // The slider is visible from the start so the first phase change can be made.
        phaseSlider.Visible = true;

        StartCombat();
    }

    /// <summary>
    /// Reads the live stats on each call, so the labels only change when this runs; every cast and
    /// react callback calls it right after its ability acts.
    /// </summary>
    public void UpdateUIValues()
    {
        // Sets values for Player
        Label PlayerStatsHealth = GetNode<Label>("Background/PlayerUI/Stats/Health");
        Label PlayerStatsDamage = GetNode<Label>("Background/PlayerUI/Stats/Damage");
        Label PlayerStatsTurns = GetNode<Label>("Background/PlayerUI/Stats/Turns");
        Label PlayerStatsDefense = GetNode<Label>("Background/PlayerUI/Stats/Defense");

        PlayerStatsHealth.Text = "Health: " + player.Health;
        PlayerStatsDamage.Text = "Damage: " + player.DefaultAttackDamage.ToString();
        PlayerStatsTurns.Text = "Turns: " + player.Turns;
        PlayerStatsDefense.Text = "Defense: " + player.Defense;

        // Sets values for Enemy
        Label EnemyStatsHealth = GetNode<Label>("Background/EnemyUI/Stats/Health");
        Label EnemyStatsDamage = GetNode<Label>("Background/EnemyUI/Stats/Damage");

        EnemyStatsHealth.Text = "Health: " + enemy.Health;
        EnemyStatsDamage.Text = "Damage: " + enemy.DefaultAttackDamage.ToString();

        // Also refreshes the player's own overworld GUI so both views show the same numbers.
        Player.UpdatePlayerGui();

    }

    public void StartCombat()
    {
        GD.Print("Started combat");
        Node playerInstancePosition = GetNode("Background/VBoxContainer/PlayerAttack/Panel");
        Node enemyInstancePosition = GetNode("Background/VBoxContainer/EnemyAttack/Panel");

        // Flag value 15 duplicates signals, groups, scripts and instancing, so the copy would join
        // the "Enemy" group; removing it keeps the copy out of anything that collects that group.
        scr_combat_animation enemySprite = enemy.GetNode("Sprite").Duplicate(15) as scr_combat_animation;
        enemySprite.Scale = new Vector2(4, 4);
        enemySprite.Position = new Vector2(275, 94);
        enemySprite.RemoveFromGroup("Enemy");
        // This copy keeps the name "Sprite", which PlayerAttack uses to find the enemy it flashes
        // red.
        playerInstancePosition.AddChild(enemySprite);
        enemySprite.PlayAnimation("idle");

        // Duplicating the first copy carries over its scale of 4 and position (275, 94);
        // PlayerDefense finds this copy as EnemyAttack/Panel/Sprite and slides it for melee
        // attacks.
        scr_combat_animation enemyAttackSprite = enemySprite.Duplicate(15) as scr_combat_animation;
        enemyAttackSprite.RemoveFromGroup("Enemy");
        enemyInstancePosition.AddChild(enemyAttackSprite);
        enemyAttackSprite.PlayAnimation("idle");

        // Making the turnbased fight camera2d the current camera
        scr_globals.currentCamera = GetNode<Camera2D>("Camera2D");
        scr_globals.currentCamera.Enabled = true;

        GetNode<scr_combat_animation>("Background/VBoxContainer/PlayerAttack/Panel/PlayerSprite").PlayAnimation("idle");
        GetNode<scr_combat_animation>("Background/VBoxContainer/EnemyAttack/Panel/PlayerSprite").PlayAnimation("idle");

        Label playerFinished = GetNode<Label>("Background/VBoxContainer/PlayerAttack/Panel/FinishedLabel");
        Label enemyFinished = GetNode<Label>("Background/VBoxContainer/EnemyAttack/Panel/FinishedLabel");
        enemyFinished.Visible = false;
        playerFinished.Visible = false;

        PlayBackgroundMusicTurnbasedFight();

        StartPlayerTurn();
    }

    /// <summary>
    /// Builds a fresh set of drag targets each turn. Every ability's cooldown is decremented first,
    /// and a target is draggable only when CooldownCount is then 0. Example: with Cooldown 3 and
    /// CooldownCount 2 after the decrement, the target is drawn at half alpha with tooltip "2/3".
    /// </summary>
    public void StartPlayerTurn()
    {
        UpdateUIValues();
        var playerAbilities = player.GetAbilitiesOrNull();
        // Every child of the abilities node is cast to scr_ability, so that node may only hold
        // abilities.
        foreach (scr_ability ability in playerAbilities.GetChildren())
        {
            ability.DecrementCooldown();
            scr_ability_drag_target abilityDragTarget = (scr_ability_drag_target)abilityDragTemplate.Instantiate();
            Label label = abilityDragTarget.GetNode<Label>("Label");
            label.Text = ability.AbilityName;
            abilityDragTarget.Ability = ability;
            abilityDragTarget.DragTargetType = DragTargetType.Abilities;
            abilityDragTarget.Fight = this;
            abilityDragTarget.Draggable = ability.CooldownCount == 0;
            if (!abilityDragTarget.Draggable)
            {
                abilityDragTarget.Modulate = new Color(1, 1, 1, 0.5f);
                abilityDragTarget.TooltipText = ability.CooldownCount.ToString() + "/" + ability.Cooldown.ToString();
            }
            // Only Defense-type abilities go to the defense list; every other type goes to the
            // attack list.
            if (ability.AbilityType == AbilityType.Defense)
            {
                playerAbilitiesDefense.AddChild(abilityDragTarget);
            }
            else
            {
                playerAbilitiesAttack.AddChild(abilityDragTarget);

            }
           
        }

        // Without an enemy abilities node the enemy list stays empty, and PlayerDefense then ends
        // the enemy phase without an attack.
        if (enemy.GetAbilitiesOrNull() == null)
        {
            return;
        }
        var enemyAbilitiesList = enemy.GetAbilitiesOrNull();
        foreach (scr_ability ability in enemyAbilitiesList.GetChildren())
        {
            ability.DecrementCooldown();
            scr_ability_drag_target abilityDragTarget = (scr_ability_drag_target)abilityDragTemplate.Instantiate();
            Label label = abilityDragTarget.GetNode<Label>("Label");
            label.Text = ability.AbilityName;
            // Enemy targets get no Fight or DragTargetType; they only display and carry the
            // Ability that PlayerDefense reads back.
            abilityDragTarget.Draggable = false;
            abilityDragTarget.Ability = ability;
            enemyAbilities.AddChild(abilityDragTarget);
        }
    }

    // Attack of Player over Enemy when player decides to attack
    void PlayerAttack()
    {
        phaseSlider.Visible = false;
        var abilities = new Godot.Collections.Array<scr_ability>();
        foreach (Node parentContainer in GetNode("Background/VBoxContainer/ChooseAttackAbilities/Panel/Panel2/VBoxContainer").GetChildren())
        {
            Node dragTarget = parentContainer.GetChildOrNull<Node>(0);
            if (dragTarget != null)
            {
                scr_ability_drag_target abilityDragTarget = dragTarget as scr_ability_drag_target;
                if (abilityDragTarget != null)
                {
                    abilities.Add(abilityDragTarget.Ability);
                }
            }
        }

        Tween tween = CreateTween();
        // Nodes are looked up and steps appended while the tween is built; the casts themselves
        // run later as the tween reaches them.
        for (int index = 0; index < abilities.Count; index++) {
            scr_ability ability = abilities[index];
            tween.TweenInterval(1);
            scr_combat_animation playerSprite = GetNode<scr_combat_animation>("Background/VBoxContainer/PlayerAttack/Panel/PlayerSprite");
            Node2D enemySprite = GetNode<Node2D>("Background/VBoxContainer/PlayerAttack/Panel/Sprite");
            // Damage plays the attack animation and flashes the enemy red for 0.2 s then white for
            // 0.2 s before casting; a type that is neither Damage nor Buff only gets the
            // one-second wait.
            if (ability.AttackAbilityType == AttackAbilityType.Damage)
            {
                tween.TweenCallback(Callable.From(() => { playerSprite.PlayAnimation("attack", 1.5f); }));
                tween.TweenInterval(1);
                tween.TweenProperty(enemySprite, "modulate", new Color("ff0000ff"), .2f);
                tween.TweenProperty(enemySprite, "modulate", new Color("ffffffff"), .2f);
                // A C# for loop reuses one index variable, so each closure needs its own copy;
                // without it every callback would see the final value, abilities.Count.
                int i = index;
                tween.TweenCallback(Callable.From(() =>
                {
                    // Cast gets the whole chosen list and this ability's position in it, so an
                    // ability can read or change the ones after it.
                    string abilityCastResult = ability.Cast(player, new Godot.Collections.Array<scr_entity> { enemy }, abilities, i);
                    scr_ability_effect_label effect = new scr_ability_effect_label();
                    effect.Text = abilityCastResult;
                    effect.fight = this;
                    effect.HorizontalAlignment = HorizontalAlignment.Center;
                    effect.SelfModulate = new Color("#AFCF59");
                    GetNode("Background/VBoxContainer/PlayerAttack/Panel").AddChild(effect);
                    UpdateUIValues();

                    // If enemy health is 0 or lower the enemy is killed and fight is finished or the game is won when it is the final boss
                    if (enemy.Health <= 0 && !enemy.Name.Equals("BossEnemy"))
                    {
                        scr_level level = GetNode<scr_level>("../SceLevel");
                        level.RemoveEnemy(enemy);
                        player.FightActive = false;

                        // Disabling turnbased fight camera and enabling overworld camera
                        scr_globals.currentCamera.Enabled = false;
                        scr_globals.currentCamera = player.GetNode<Camera2D>("Camera2D");
                        scr_globals.currentCamera.Enabled = true;

                        // Play overworld background music again
                        Node2D currentFightLevel = GetNode<Node2D>("../SceLevel");
                        Node currentFightScript = currentFightLevel.GetChild(0);
                        AudioStreamPlayer audio_stream_player_background_music_enemy = currentFightScript.GetNode<AudioStreamPlayer>("LevelBackgroundMusic");
                        audio_stream_player_background_music_enemy.Play();
                        
                        // Deletes Combat Logic
                        GetParent().RemoveChild(this);
                        QueueFree();
                        return;
                    }
                    // Last enemy - Boss | finish game
                    else if (enemy.Health <= 0 && enemy.Name.Equals("BossEnemy"))
                    {
                        scr_globals.gameWon = true;
                        QueueFree();
                        GetParent().RemoveChild(this);
                        return;
                    }

                    //player is out of turns and freed
                    if (player.Turns == 0)
                    {
                        scr_globals.gameOver = true;
                        QueueFree();
                        GetParent().RemoveChild(this);
                    }
                }));
            }
            else if (ability.AttackAbilityType == AttackAbilityType.Buff)
            {
                // Buff plays the special animation, then tints the player green for 0.5 s and back
                // to white for 0.5 s before casting.
                tween.TweenCallback(Callable.From(() => { playerSprite.PlayAnimation("attack_special", 1.5f); }));
                tween.TweenInterval(.5f);
                tween.TweenProperty(playerSprite, "modulate", new Color("00ff00ff"), .5f);
                tween.TweenProperty(playerSprite, "modulate", new Color("ffffff"), .5f);
                int i = index;
                tween.TweenCallback(Callable.From(() =>
                {
                    string abilityCastResult = ability.Cast(player, new Godot.Collections.Array<scr_entity> { enemy }, abilities, i);
                    scr_ability_effect_label effect = new scr_ability_effect_label();
                    effect.Text = abilityCastResult;
                    effect.fight = this;
                    effect.HorizontalAlignment = HorizontalAlignment.Center;
                    effect.SelfModulate = new Color("#AFCF59");
                    GetNode("Background/VBoxContainer/PlayerAttack/Panel").AddChild(effect);
                    UpdateUIValues();
                }));
            }
        }
        // These steps run only after every queued cast: show the finished label and slider, clear
        // each ability's mutators, then play the sound.
        tween.TweenInterval(.5f);
        tween.TweenCallback(Callable.From(() =>
        {
            Label playerFinished = GetNode<Label>("Background/VBoxContainer/PlayerAttack/Panel/FinishedLabel");
            playerFinished.Visible = true;
            phaseSlider.Visible = true;
        }));
        tween.TweenCallback(Callable.From(() =>
        {
            foreach (scr_ability ability in abilities)
            {
                ability.ResetMutators();
            }
        }));
        // Runs at once while the tween is being built, before any cast; each cast callback
        // refreshes the labels again.
        UpdateUIValues();
        tween.TweenCallback(Callable.From(() =>
        {
            PlayPlayerAttackFinishedSound();
        }));
    }

    // Defense of Player over Enemy when enemy decides to attack
    void PlayerDefense()
    {
        phaseSlider.Visible = false;
        var playerAbilities = new Godot.Collections.Array<scr_ability>();
        foreach (Node parentContainer in GetNode("Background/VBoxContainer/ChooseDefenseAbilities/Panel/Panel2/VBoxContainer").GetChildren())
        {
            Node dragTarget = parentContainer.GetChildOrNull<Node>(0);
            if (dragTarget != null)
            {
                scr_ability_drag_target abilityDragTarget = dragTarget as scr_ability_drag_target;
                if (abilityDragTarget != null)
                {
                    playerAbilities.Add(abilityDragTarget.Ability);
                }
            }
        }
        Node enemyAbilitiesContainer = GetNode("Background/EnemyUI/EnemyAbilities");
        // An enemy without abilities has no attack: the phase is done
        if (enemyAbilitiesContainer.GetChildCount() == 0)
        {
            GetNode<Label>("Background/VBoxContainer/EnemyAttack/Panel/FinishedLabel").Visible = true;
            phaseSlider.Visible = true;
            return;
        }
        // GD.Randi gives a uint, and casting it to int can make it negative, for example
        // 3000000000 becomes -1294967296, which % 3 turns into -1; a negative GetChild index
        // counts from the last child, so the pick stays in range.
        scr_ability enemyAbility = (enemyAbilitiesContainer.GetChild((int)GD.Randi() % enemyAbilitiesContainer.GetChildCount()) as scr_ability_drag_target).Ability;
        Tween tween = CreateTween();
        tween.TweenInterval(1);
        scr_combat_animation playerSprite = GetNode<scr_combat_animation>("Background/VBoxContainer/EnemyAttack/Panel/PlayerSprite");
        scr_combat_animation enemySprite = GetNode<scr_combat_animation>("Background/VBoxContainer/EnemyAttack/Panel/Sprite");
        // For melee the enemy waits 0.4 s more, then slides next to the player: player x plus
        // shape width times the player's x scale plus 10. With width 16 and scale 4, that is 74 px
        // right of the player.
        if (enemySprite.attackIsMelee)
        {
            tween.TweenInterval(.4f);
            RectangleShape2D shape = enemySprite.GetNode<CollisionShape2D>("CollisionShape2D").Shape as RectangleShape2D;
            tween.TweenProperty(enemySprite, "position", playerSprite.Position + new Vector2(shape.Size.X * playerSprite.Scale.X + 10, 0), .2f).SetTrans(Tween.TransitionType.Back);
        }
        tween.TweenCallback(Callable.From(() => { enemySprite.PlayAnimation("attack", 2); }));
        // Any chosen defense ability makes the player block and flash blue; with none the player
        // flashes red.
        if (playerAbilities.Count > 0)
        {
            tween.TweenCallback(Callable.From(() => { playerSprite.PlayAnimation("block"); }));
        }
        tween.TweenInterval(.8f);
        if (playerAbilities.Count > 0)
        {
            tween.TweenProperty(playerSprite, "modulate", new Color("0000ffff"), .2f);
        }
        else
        {
            tween.TweenProperty(playerSprite, "modulate", new Color("ff0000ff"), .2f);
        }
        tween.TweenProperty(playerSprite, "modulate", new Color("ffffffff"), .2f);
        // This runs while the tween is built, before the enemy's Cast, so it sees the player's
        // health from before this phase.
        if (player.Health == 0)
        {
            scr_globals.gameOver = true;
            QueueFree();
            GetParent().RemoveChild(this);
        }
        tween.TweenInterval(.4f);
        if (enemySprite.attackIsMelee)
        {
            // The position is captured before the tween runs, so it is the start point the enemy
            // slides back to after its melee move.
            Vector2 position = enemySprite.Position;
            tween.TweenProperty(enemySprite, "position", position, .2f).SetTrans(Tween.TransitionType.Expo);
        }
        // Reactions run before the enemy's Cast, so anything React changes is in place when the
        // attack resolves; each one gets the full list and its own index, copied into i for the
        // same closure reason as in PlayerAttack.
        for (int index = 0; index < playerAbilities.Count; index++)
        {
            scr_ability ability = playerAbilities[index];
            tween.TweenInterval(1);
            int i = index;
            tween.TweenCallback(Callable.From(() =>
            {
                string abilityReactResult = ability.React(player, enemyAbility, playerAbilities, i);
                scr_ability_effect_label effect = new scr_ability_effect_label();
                effect.Text = abilityReactResult;
                effect.fight = this;
                effect.HorizontalAlignment = HorizontalAlignment.Center;
                effect.SelfModulate = new Color("#AFCF59");
                GetNode("Background/VBoxContainer/EnemyAttack/Panel").AddChild(effect);
                UpdateUIValues();
            }));
        }
        tween.TweenInterval(1);
        tween.TweenCallback(Callable.From(() =>
        {
            // The enemy casts as a one-ability list at index 0, so it sees no other abilities.
            string abilityCastResult = enemyAbility.Cast(enemy, new Godot.Collections.Array<scr_entity> { player }, new Godot.Collections.Array<scr_ability> { enemyAbility }, 0);
            scr_ability_effect_label effect = new scr_ability_effect_label();
            effect.Text = abilityCastResult;
            effect.fight = this;
            effect.HorizontalAlignment = HorizontalAlignment.Center;
            effect.SelfModulate = new Color("#D93D3D");
            GetNode("Background/VBoxContainer/EnemyAttack/Panel").AddChild(effect);
            UpdateUIValues();
            // A player at exactly 0 health after the enemy's cast ends the game.
            if (player.Health == 0)
            {
                scr_globals.gameOver = true;
                QueueFree();
                GetParent().RemoveChild(this);
            }
        }));
        tween.TweenCallback(Callable.From(() =>
        {
            foreach (scr_ability ability in playerAbilities)
            {
                ability.ResetMutators();
            }
        }));
        // Called at once while the tween is built, so it runs before any queued React or Cast.
        enemyAbility.ResetMutators();
        tween.TweenCallback(Callable.From(() =>
        {
            Label enemyFinished = (Label)GetNode("Background/VBoxContainer/EnemyAttack/Panel/FinishedLabel");
            enemyFinished.Visible = true;
            phaseSlider.Visible = true;
            PlayEnemyAttackFinishedSound();
        }));
    }

    /// <summary>
    /// RemoveChild detaches each node at once, so the container's count and layout drop in the same
    /// frame, and QueueFree frees it at the end of the frame; GetChildren returns an array copy, so
    /// removing during the loop skips nothing.
    /// </summary>
    void DeleteAllChildren(Node node)
    {
        foreach (var child in node.GetChildren())
        {
            node.RemoveChild(child);
            child.QueueFree();
        }
    }

    /// <summary>
    /// Clears every ability list and every slot, so the next turn starts with no dropped abilities.
    /// It then restores the phase rows to their opening look, scrolls back to phase 0 and calls
    /// StartPlayerTurn, which decrements cooldowns again.
    /// </summary>
    public void EndPlayerTurn()
    {
        DeleteAllChildren(playerAbilitiesAttack);
        DeleteAllChildren(enemyAbilities);
        DeleteAllChildren(playerAbilitiesDefense);
        Node playerAbilitiesList = GetNode("Background/VBoxContainer/ChooseAttackAbilities/Panel/Panel1/ScrollContainer/PlayerAbilities");
        Node playerAbilitiesListDefense = GetNode("Background/VBoxContainer/ChooseDefenseAbilities/Panel/Panel1/ScrollContainer/PlayerAbilities");
        DeleteAllChildren(playerAbilitiesList);
        DeleteAllChildren(playerAbilitiesListDefense);
        foreach (Node parentContainer in GetNode("Background/VBoxContainer/ChooseAttackAbilities/Panel/Panel2/VBoxContainer").GetChildren())
        {
            DeleteAllChildren(parentContainer);
        }
        foreach (Node parentContainer in GetNode("Background/VBoxContainer/ChooseDefenseAbilities/Panel/Panel2/VBoxContainer").GetChildren())
        {
            DeleteAllChildren(parentContainer);
        }
        int index = 0;
        foreach (Node node in phases.GetChildren())
        {
            
            Panel panel = node.GetNode<Panel>("Panel");
            StyleBoxFlat styleBox = new StyleBoxFlat();
            if (index == 0)
            {
                panel.Modulate = new Color(1, 1, 1, 1);
                SetPanelInput(panel, Control.MouseFilterEnum.Pass);
            }
            else
            {
                panel.Modulate = new Color(1, 1, 1, .3f);
                SetPanelInput(panel, Control.MouseFilterEnum.Ignore);
            }
            styleBox.BgColor = new Color("#E8E9EB");
            styleBox.CornerRadiusBottomLeft = 10;
            styleBox.CornerRadiusBottomRight = 10;
            styleBox.CornerRadiusTopLeft = 10;
            styleBox.CornerRadiusTopRight = 10;
            panel.AddThemeStyleboxOverride("panel", styleBox);

            // Increments index for next iteration
            index += 1;

        }
        // Scrolls down by the vertical gap between the active row and the first one: rows at y
        // 1200 and 200 give (0, 1000), so the column moves down 1000 px.
        Vector2 currentPhasePosition = phases.GetChild<Control>(phaseIndex).GlobalPosition;
        Vector2 positionDifference = (phases.GetChild<Control>(0).GlobalPosition - currentPhasePosition).Abs();
        positionDifference.X = 0;
        Tween tween = CreateTween();
        tween.TweenProperty(phases, "global_position", phases.GlobalPosition + positionDifference, .5f).SetTrans(Tween.TransitionType.Expo);
        phaseIndex = 0;
        Label playerFinished = GetNode<Label>("Background/VBoxContainer/PlayerAttack/Panel/FinishedLabel");
        Label enemyFinished = GetNode<Label>("Background/VBoxContainer/EnemyAttack/Panel/FinishedLabel");
        enemyFinished.Visible = false;
        playerFinished.Visible = false;
        phaseSlider.Visible = true;
        StartPlayerTurn();
    }

    /// <summary>
    /// Moves to the next phase, so phases must have a child at the new index. It fades both ability
    /// slot panels out, fades in only the one for the new phase, and scrolls the column up by the
    /// gap between the two rows. Only the new row takes mouse input.
    /// </summary>
    public void NextPhase()
    {
        Vector2 currentPhasePosition = phases.GetChild<Control>(phaseIndex).GlobalPosition;
        phaseIndex += 1;
        Vector2 futurePhasePosition = phases.GetChild<Control>(phaseIndex).GlobalPosition;
        Panel panelPlayerAbilitiesAttack = GetNode<Panel>("Background/VBoxContainer/ChooseAttackAbilities/Panel2");
        Panel panelPlayerAbilitiesDefense = GetNode<Panel>("Background/VBoxContainer/ChooseDefenseAbilities/Panel2");

        Tween tween = CreateTween();
        tween.TweenProperty(panelPlayerAbilitiesAttack, "modulate", new Color(1, 1, 1, 0), .3f).SetTrans(Tween.TransitionType.Linear);
        // Reassigning the tween appends the phase-1 or phase-2 fade-in to the defense fade-out
        // tween, so it starts after that 0.3 s fade.
        tween = CreateTween();
        tween.TweenProperty(panelPlayerAbilitiesDefense, "modulate", new Color(1, 1, 1, 0), .3f).SetTrans(Tween.TransitionType.Linear);

        if (phaseIndex == 1)
        {
            tween.TweenProperty(panelPlayerAbilitiesAttack, "modulate", new Color(1, 1, 1, 1), .3f).SetTrans(Tween.TransitionType.Linear);
        }
        if (phaseIndex == 2)
        {
            tween.TweenProperty(panelPlayerAbilitiesDefense, "modulate", new Color(1, 1, 1, 1), .3f).SetTrans(Tween.TransitionType.Linear);
        }

        // Example: rows 300 px apart move the column up 300 px; X is zeroed so the column only
        // scrolls vertically.
        Vector2 positionDifference = (futurePhasePosition - currentPhasePosition).Abs();
        positionDifference.X = 0;
        SetPanelInput(phases.GetChild<Control>(phaseIndex).GetNode<Panel>("Panel"), Control.MouseFilterEnum.Pass);
        SetPanelInput(phases.GetChild<Control>(phaseIndex-1).GetNode<Panel>("Panel"), Control.MouseFilterEnum.Ignore);
        tween = CreateTween();
        tween.TweenProperty(phases, "global_position", phases.GlobalPosition - positionDifference, .3).SetTrans(Tween.TransitionType.Back);
        tween = CreateTween();
        // The new row fades to full opacity and the previous one to 0.2 alpha, each in its own
        // tween so they run together.
        tween.TweenProperty(phases.GetChild<Control>(phaseIndex).GetNode("Panel"), "modulate", new Color(1, 1, 1, 1), .3).SetTrans(Tween.TransitionType.Linear);
        tween = CreateTween();
        tween.TweenProperty(phases.GetChild<Control>(phaseIndex - 1).GetNode("Panel"), "modulate", new Color(1, 1, 1, .2f), .3).SetTrans(Tween.TransitionType.Back);
        // Phases 1 and 2 only change the view; phase 3 starts the player's attack, phase 4 the
        // enemy's attack against the player's defense, and phase 5 hides the slider until
        // EndPlayerTurn shows it again.
        if (phaseIndex == 1)
        {
            PlaySwipeSound();
        }
        if (phaseIndex == 2)
        {
            PlaySwipeSound();
        }
        if (phaseIndex == 3)
        {
            PlayerAttack();
            PlaySwipeSound();
        }
        if (phaseIndex == 4)
        {
            PlayerDefense();
            PlaySwipeSound();
        }
        if (phaseIndex == 5)
        {
            phaseSlider.Visible = false;
            PlaySwipeSound();
            PlayTurnFinishedSound();
        }
    }
    /// <summary>
    /// Needs all three conditions: an open inventory, the fight flag on the player, and the "i"
    /// action pressed in this frame.
    /// </summary>
    public override void _Process(double delta)
    {
        // i input closes the inventory while it is open during a fight
        if (Input.IsActionJustPressed("i") && scr_globals.IsInventoryOpen && player.FightActive)
        {
            // The UI method is called by name, so the inventory node must expose a method named
            // Close.
            player.GetNode<scr_inventory_player_ui>("player_inventory/GridContainer/sce_inventory_player_ui").Call("Close");
            GetNode<ColorRect>("Background").Visible = true;
        }
    }
    public void OnInventoryBtnDown()
    {
        // Hides the fight background while the inventory is open; _Process shows it again when the
        // inventory is closed with "i".
        player.GetNode<scr_inventory_player_ui>("player_inventory/GridContainer/sce_inventory_player_ui").Call("Open");
        GetNode<ColorRect>("Background").Visible = false;
    }
    /// <summary>
    /// Swipe is a positional 2D player; the other sound helpers use non-positional players found by
    /// node name.
    /// </summary>
    private void PlaySwipeSound() {
        GetNode<AudioStreamPlayer2D>("swipe").Play();
    }

    private void PlayPlayerAttackFinishedSound()
    {
        GetNode<AudioStreamPlayer>("PlayerAttackFinished").Play();
    }

    private void PlayEnemyAttackFinishedSound()
    {
        GetNode<AudioStreamPlayer>("EnemyAttackFinished").Play();
    }

    private void PlayTurnFinishedSound()
    {
        GetNode<AudioStreamPlayer>("TurnFinished").Play();
    }

    private void PlayBackgroundMusicTurnbasedFight()
    {
        // Started from StartCombat after the level music was stopped in _Ready.
        GetNode<AudioStreamPlayer>("backgroundMusicTurnbasedFight").Play();
    }
    
}
