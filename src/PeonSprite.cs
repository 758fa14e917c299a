/*
 * Plays the avatar's idle, spawn and jump clips, stopping the current one first. Only idle and
 * spawn re-enable the renderer.
 */
using UnityEngine;

public class PeonSprite : MonoBehaviour {

	
	public void GoIdle() {
		renderer.enabled = true;
		animation.Stop();
		animation.Play("location avatar_PeonIdle");
	}
	
	public void DoIn() {
		renderer.enabled = true;
		animation.Stop();
		animation.Play("location avatar_PeonSpawn");
	}
	
	public void Jump() {
		animation.Stop();
		animation.Play("location avatar_PeonJump");
	}
}
