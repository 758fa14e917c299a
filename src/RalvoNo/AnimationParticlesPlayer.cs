/*
 * Restarts every particle system found under each configured object whose name matches the
 * requested one; stopping before playing makes an effect that is already running start over.
 */
using UnityEngine;

namespace RalvoNo
{
public class AnimationParticlesPlayer : MonoBehaviour
{
    public GameObject[] particles;

	public void PlayParticle(string _name)
	{
		foreach (GameObject particle in particles)
		{
			if(particle.name == _name)
			{			
				System.Collections.Generic.List<ParticleSystem> particleSystems = new System.Collections.Generic.List<ParticleSystem>();
				GameObjectUtils.FindParticles(particle, particleSystems, true);
				
				foreach(ParticleSystem _particle in particleSystems)
				{
					_particle.Stop();
					_particle.Play();
				}
			}
		}
	}
}
}
