using Godot;

public partial class scr_level_tutorial : Node2D
{
   [Export]
    private Area2D tutorialArea1;

    [Export]
    private Area2D tutorialArea2;

    [Export]
    private Area2D tutorialArea3;

    [Export]
    private Area2D tutorialArea4;

    [Export]
    private Area2D tutorialArea5;

    public override void _Ready()
    {
        // Connect the body_entered and body_exited signals of every Area2D to their respective methods

        tutorialArea1.BodyEntered += _OnPlayerEnteredArea1;
        tutorialArea1.BodyExited += _OnPlayerExitedArea1;

        tutorialArea2.BodyEntered += _OnPlayerEnteredArea2;
        tutorialArea2.BodyExited += _OnPlayerExitedArea2;

        tutorialArea3.BodyEntered += _OnPlayerEnteredArea3;
        tutorialArea3.BodyExited += _OnPlayerExitedArea3;

        tutorialArea4.BodyEntered += _OnPlayerEnteredArea4;
        tutorialArea4.BodyExited += _OnPlayerExitedArea4;

        tutorialArea5.BodyEntered += _OnPlayerEnteredArea5;
        tutorialArea5.BodyExited += _OnPlayerExitedArea5;
    }

    // Function to handle player entering Area2D 1
    public void _OnPlayerEnteredArea1(Node2D body)
    {
        if (body.Name == "playerBody") // Check if the entered body is the player
        {
            // Show UI for Area2D 1
            tutorialArea1.GetParent<Node2D>().Visible = true;
        }
    }
    public void _OnPlayerExitedArea1(Node2D body)
    {
        if (body.Name == "playerBody") // Check if the exited body is the player
        {
            // Hide UI for Area2D 1
            tutorialArea1.GetParent<Node2D>().Visible = false;
        }
    }

    // Function to handle player entering Area2D 2
    public void _OnPlayerEnteredArea2(Node2D body)
    {
        if (body.Name == "playerBody") // Check if the entered body is the player
        {
            // Show UI for Area2D 2
            tutorialArea2.GetParent<Node2D>().Visible = true;
        }
    }

    public void _OnPlayerExitedArea2(Node2D body)
    {
        if (body.Name == "playerBody") // Check if the exited body is the player
        {
            // Hide UI for Area2D 2
            tutorialArea2.GetParent<Node2D>().Visible = false;
        }
    }
    public void _OnPlayerEnteredArea3(Node2D body)
    {
        if (body.Name == "playerBody") // Check if the entered body is the player
        {
            // Show UI for Area2D 3
            tutorialArea3.GetParent<Node2D>().Visible = true;
        }
    }
    public void _OnPlayerExitedArea3(Node2D body)
    {
        if (body.Name == "playerBody") // Check if the exited body is the player
        {
            // Hide UI for Area2D 3
            tutorialArea3.GetParent<Node2D>().Visible = false;
        }
    }

    // Function to handle player entering Area2D 4
    public void _OnPlayerEnteredArea4(Node2D body)
    {
        if (body.Name == "playerBody") // Check if the entered body is the player
        {
            // Show UI for Area2D 4
            tutorialArea4.GetParent<Node2D>().Visible = true;
        }
    }

    public void _OnPlayerExitedArea4(Node2D body)
    {
        if (body.Name == "playerBody") // Check if the exited body is the player
        {
            // Hide UI for Area2D 4
            tutorialArea4.GetParent<Node2D>().Visible = false;
        }
    }
    public void _OnPlayerEnteredArea5(Node2D body)
    {
        if (body.Name == "playerBody") // Check if the entered body is the player
        {
            // Show UI for Area2D 5
            tutorialArea5.GetParent<Node2D>().Visible = true;
        }
    }
    public void _OnPlayerExitedArea5(Node2D body)
    {
        if (body.Name == "playerBody") // Check if the exited body is the player
        {
            // Hide UI for Area2D 5
            tutorialArea5.GetParent<Node2D>().Visible = false;
        }
    }
}
