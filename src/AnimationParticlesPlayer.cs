/*
 * Restarts from the beginning every particle system that ModelLocator.instance.FindParticles
 * collects under each listed object whose name equals the given string.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationParticlesPlayer : MonoBehaviour
{
	public GameObject[] particles;
    
	public void PlayParticle(string name)
	{
		foreach(GameObject particle in particles)
		{
			if(particle.name == name)
			{
				List<ParticleSystem> list = new List<ParticleSystem>();
				
				ModelLocator.instance.FindParticles(particle, list, true);
				foreach(ParticleSystem p in list)
				{
					// Stopping before Play makes a system that is already playing start over
					// instead of continuing.
					p.Stop();
					p.Play();
				}
			}
		}
    }
}
