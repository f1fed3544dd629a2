/*
 * Instantiates the assigned level scene under this node, places the shared player at the
 * PlayerSpawn node and spawns an enemy at each node whose name contains EnemySpawn. Turns
 * alternate in the physics loop. The player's DestinationReached clears playerTurn, then each
 * chasing enemy in turnOrder may move in list order, and its DestinationReached advances
 * currentTurn. When the index passes the end of the list, the player gets the turn back. Setting
 * scr_globals.changeScene swaps this level for the level-select scene.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class scr_level : Node2D
{
    public PackedScene level;
    TileMap tileMap = new TileMap();
    Godot.Collections.Array<scr_enemy> turnOrder = new Godot.Collections.Array<scr_enemy>();
    scr_player_overworld player = null;
    int currentTurn = 0;
    Node levelNode = null;

    public override void _Ready()
    {
        if (level == null) {
            GD.Print("If this message shows it is bad!"); 
            return;
        } 
        levelNode = level.Instantiate();
        GD.Print(levelNode.Name);
        AddChild(levelNode);

        RegEx findEnemySpawnPoint = new RegEx();
        // (?i) makes the match case-insensitive and Search finds the text anywhere in the name, so
        // enemyspawn2 also counts.
        findEnemySpawnPoint.Compile("(?i)EnemySpawn");

        scr_globals.changeScene = false;      
        
        foreach (Node node in GetChild(0).GetChildren()) {
            if (node.Name == "PlayerSpawn") {
                GD.Print("Gloabal: " + scr_globals.playerSceneInstance);
                player = scr_globals.playerSceneInstance as scr_player_overworld;
                GD.Print("Local: " + player);
                player.GlobalPosition = (node as Node2D).GlobalPosition;
                player.DestinationReached += endPlayerTurn;
                levelNode.AddChild(player);
            } else if (findEnemySpawnPoint.Search(node.Name) != null && scr_globals.enemyScene != null) {
                scr_enemy enemy = scr_globals.enemyScene.Instantiate() as scr_enemy;
                enemy.GlobalPosition = (node as Node2D).GlobalPosition;
                enemy.DestinationReached += nextTurn;
                turnOrder.Add(enemy);
                levelNode.AddChild(enemy);
            }
        }

        // Runs after the spawn loop because the PlayerSpawn node may come after some enemy spawn
        // nodes.
        foreach(scr_enemy enemy in turnOrder) {
            if (enemy.player == null) {
                enemy.player = player;
            }
        }
    }

    public override void _Process(double delta)
    {
        if (scr_globals.changeScene) {
            LoadLevelScene();
        }
    }

    public override void _PhysicsProcess(double delta)
    {
        if (!player.playerTurn && !player.FightActive) {
            if (currentTurn < turnOrder.Count) {
                // A non-chasing enemy is skipped. A chasing one has canMove set every frame until
                // its DestinationReached calls nextTurn.
                if (turnOrder[currentTurn].chasePlayer == false) {
                    currentTurn++;
                } else if (turnOrder[currentTurn].chasePlayer == true) {
                    turnOrder[currentTurn].canMove = true;
                }
            } else {
                // For example, with two enemies the index reaches 2 after both have acted, so it
                // resets to 0 and the player moves next.
                currentTurn = 0;
                player.playerTurn = true;
            }
        }
    }

    private void nextTurn() {
        currentTurn++;
    }

    private void endPlayerTurn() {
        player.playerTurn = false;
    }

    // The player outlives the level: its handler leaves with the level
    public override void _ExitTree()
    {
        player.DestinationReached -= endPlayerTurn;
    }

    protected void LoadLevelScene() {
        // Resets the turn count to 20 and detaches the player's node from the level, so the shared
        // player can be reused.
        player.Turns = 20;
        player.turnUI.UpdateTurnUIActive(20);
        GetNode(levelNode.Name.ToString()).RemoveChild(GetNode(levelNode.Name + "/playerBody"));
        scr_globals.changeScene = false;
        scr_globals.rootNode.RemoveChild(this);
        scr_globals.rootNode.AddChild(scr_globals.levelSelectSceneInstance);
    }

    public void RemoveEnemy(scr_enemy enemy) {
        GD.Print("Enemy to remove: " + enemy);
        GD.Print("Balance before: " + player.Balance);
        // The enemy's balanceDrop is credited to the player before the enemy leaves the turn order
        // and is queued for freeing.
        player.Balance += enemy.balanceDrop;
        GD.Print("Balance after: " + player.Balance);
        turnOrder.Remove(enemy);
        GetNode(levelNode.Name.ToString()).RemoveChild(enemy);
        enemy.QueueFree();
    }
}
