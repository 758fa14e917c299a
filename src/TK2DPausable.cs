/*
 * Resumes every tk2dSpriteAnimator under the object. The animators are collected once in Awake, so
 * animators added later are not resumed.
 */
using UnityEngine;

public class TK2DPausable : MonoBehaviour {
	tk2dSpriteAnimator [] _clips;
	
	void Awake(){
		_clips = gameObject.GetComponentsInChildren<tk2dSpriteAnimator>();
	}
	
	public void Unpause(){
		foreach(tk2dSpriteAnimator clip in _clips)
		{
			clip.Resume();
		}
	}
}
