/*
 * Freezes every state of the Animation on this component and later restores it. Pause stores each
 * state's enabled flag, speed and time by state name, then stops the state and rewinds it to 0.
 * Unpause writes the stored values back and empties the three dictionaries, so it must follow a
 * Pause. Both methods read the inherited animation property, not the anim field.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationPauseable : MonoBehaviour {
	public Animation anim;
	private Dictionary<string, bool> _animStateEnabled = new Dictionary<string, bool>();
	private Dictionary<string, float> _animStateSpeed = new Dictionary<string, float>();
	private Dictionary<string, float> _animStateTime = new Dictionary<string, float>();
	
	public void Pause(){
		if(animation != null){
			PauseBoneAnim();
		}
	}
	
		public void Unpause(){
		if(animation != null){
			UnpauseBoneAnim();
		}
	}
	
	protected void PauseBoneAnim()
	{
		_animStateEnabled.Clear();
		_animStateSpeed.Clear();
		_animStateTime.Clear();
		foreach (AnimationState state in animation) 
		{
			_animStateEnabled.Add(state.name, state.enabled);
			_animStateSpeed.Add(state.name, state.speed);
			_animStateTime.Add(state.name, state.time);
			state.speed = 0.0f;
			state.time = 0.0f;
			state.enabled = false;
		}
	}
	protected void UnpauseBoneAnim()
	{
		foreach (AnimationState state in animation) 
		{
			// A state with no stored entry, such as one added after Pause, makes the indexer throw
			// KeyNotFoundException.
			state.speed = _animStateSpeed[state.name];
			state.time = _animStateTime[state.name];
			state.enabled = _animStateEnabled[state.name];
		}
		_animStateSpeed.Clear();
		_animStateTime.Clear();
		_animStateEnabled.Clear();
	}
}
