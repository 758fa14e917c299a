/*
 * Freezes and restores the Animation states of the BoneAnimation found on this object, which is
 * looked up again on each Pause or Unpause. A non-empty set of stored values works as the paused
 * flag. A second Pause is ignored until TryUnpauseBoneAnim writes the values back, clears them and
 * drops the boneAnim reference. CharacterModelsPool also calls TryUnpauseBoneAnim directly when it
 * releases a model.
 */
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;

public class BoneAnimPauseable : MonoBehaviour {
	public BoneAnimation boneAnim;
	protected Dictionary<string, bool> bAnimStateEnabled = new Dictionary<string, bool>();
	protected Dictionary<string, float> bAnimStateSpeed = new Dictionary<string, float>();
	protected Dictionary<string, float> bAnimStateTime = new Dictionary<string, float>();
	
	public void Pause(){
		boneAnim = gameObject.GetComponent<BoneAnimation>();
		if(boneAnim != null){
			PauseBoneAnim();
		}
	}
	
	public void Unpause(){
		boneAnim = gameObject.GetComponent<BoneAnimation>();
		
		if(boneAnim != null){
			TryUnpauseBoneAnim();
		}
	}
	
	protected void PauseBoneAnim()
	{
		// Saving again while paused would record the zeroed speeds and times and lose the real
		// values.
		if(bAnimStateEnabled.Count > 0){
			return;
		}
		bAnimStateEnabled.Clear();
		bAnimStateSpeed.Clear();
		bAnimStateTime.Clear();
		foreach (AnimationState state in boneAnim.animation) 
		{
			bAnimStateEnabled.Add(state.name, state.enabled);
			bAnimStateSpeed.Add(state.name, state.speed);
			bAnimStateTime.Add(state.name, state.time);
			state.speed = 0.0f;
			state.time = 0.0f;
			state.enabled = false;
		}
	}
	public void TryUnpauseBoneAnim()
	{
		if(boneAnim == null){
			return;
		}
		foreach (AnimationState state in boneAnim.animation) 
		{
			// States without saved values (no matching Pause) are left as they are.
			if(!bAnimStateSpeed.ContainsKey(state.name)){
				continue;
			}
			state.speed = bAnimStateSpeed[state.name];
			state.time = bAnimStateTime[state.name];
			state.enabled = bAnimStateEnabled[state.name];
		}
		bAnimStateSpeed.Clear();
		bAnimStateTime.Clear();
		bAnimStateEnabled.Clear();
		// After this, a direct TryUnpauseBoneAnim call returns at once until Pause or Unpause
		// looks the component up again.
		boneAnim = null;
	}
}
