/*
 * Pauses and resumes every ParticleSystem under this GameObject. The systems are collected again
 * on each call, so ones added later are included.
 */
using UnityEngine;
using SmoothMoves;

public class ShurikenPauseable : MonoBehaviour {
	ParticleSystem [] particles;
	
	public void Pause(){
		particles = gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem part in particles)
		{
			if(!part.isPaused)
			{
				// false skips children, because the array already holds every nested system.
				part.Pause(false);
			}
		}
	}
	
	public void Unpause(){	
		particles = gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem part in particles)
		{
			if(part.isPaused)
			{
				part.Play(false);
			}
		}
	}
}
