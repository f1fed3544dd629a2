/*
 * Plays named animations on the child AnimationPlayer, optionally falling back to "idle" at normal
 * speed when the animation finishes.
 */
using Godot;

public partial class scr_combat_animation : Area2D {
	[Export] public bool attackIsMelee = true;
	private AnimationPlayer _animationPlayer;
	
	/// <summary>
	/// Set by each PlayAnimation call, so it applies only to the most recently started animation.
	/// </summary>
	private bool playIdleAfterFinish;
	
	public override void _Ready() {
		_animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
		_animationPlayer.AnimationFinished += _animationPlayer_AnimationFinished;
	}
	
	private void _animationPlayer_AnimationFinished(StringName animName) {
		if (playIdleAfterFinish) {
			// Resets the speed so idle does not inherit the finished animation's speed scale.
			_animationPlayer.SpeedScale = 1;
			_animationPlayer.Play("idle");
		}
	}
	
	public void PlayIdleAnimation() {
		_animationPlayer.SpeedScale = 1;
		_animationPlayer.Play("idle");
	}
	
	public void PlayAnimation(string animationName, float animationSpeed = 1, bool playIdleAfterFinish = false) {
		// Unknown names are ignored, leaving the current animation, speed and idle flag unchanged.
		if(_animationPlayer.GetAnimation(animationName) != null) {
			// Stopping first makes a repeated name start over instead of continuing.
			_animationPlayer.Stop();
			this.playIdleAfterFinish = playIdleAfterFinish;
			_animationPlayer.SpeedScale = animationSpeed;
			_animationPlayer.Play(animationName);
		}
	}
}
