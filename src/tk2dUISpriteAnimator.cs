using UnityEngine;

/// <summary>
/// User Interface Sprite Animator.
/// Same as a sprite animator, but not affected by the Time.TimeScale property.
/// </summary>
[AddComponentMenu("2D Toolkit/UI/Core/tk2dUISpriteAnimator")]
public class tk2dUISpriteAnimator : tk2dSpriteAnimator {
	
	/// <summary>
	/// Advances with tk2dUITime.deltaTime rather than Time.deltaTime, so UI animations keep playing
	/// while Time.timeScale is 0.
	/// </summary>
	public override void LateUpdate() {
		UpdateAnimation( tk2dUITime.deltaTime ); // the time is update on the Time static class, but only when some touch happens on the scene.
	}
}
