/*
 * Creates copies of template particle objects, found by child name under a scene container, and
 * places each copy either at a world position or at the world point seen through another camera at
 * the same screen spot. The container lookup is cached on the first call. The shared instance
 * keeps the cameras and converted positions of the last call in its fields, and each call
 * overwrites them.
 */
using System;
using UnityEngine;

namespace Commons {
	public class ParticleSystemFactory {

		public static readonly ParticleSystemFactory Instance = new ParticleSystemFactory();

		private GameObject particlesContainer;
		private Vector3 toScreenPos;
		private Vector3 fromWorldPos;			
		private Camera cameraFrom;
		private Camera cameraTo;	

		public ParticleSystemFactory() {
		}	

		public void CreateParticleSystem(String name, Vector3 pos)
		{
			if(particlesContainer == null)
				particlesContainer = GameObject.Find("ParticlesContainer/Particles");
			GameObject particleTehcnique;
			// Instantiate copies the named child, so the template under the container stays where
			// it is. A name with no matching child makes Find return null, and the .gameObject
			// access then throws.
			particleTehcnique = GameObject.Instantiate(particlesContainer.transform.Find(name).gameObject) as GameObject;
			particleTehcnique.transform.position = pos;
		}

		public void CreateParticleSystem(String name, Vector3 pos, String cameraToName, String cameraFromName)
		{			
			if(particlesContainer == null)
				particlesContainer = GameObject.Find("ParticlesContainer/Particles");
			GameObject particleTehcnique;
			particleTehcnique = GameObject.Instantiate(particlesContainer.transform.Find(name).gameObject) as GameObject;

			this.cameraTo = Camera.main.GetCameraByName(cameraToName);
			this.cameraFrom = Camera.main.GetCameraByName (cameraFromName);

			// If either camera is not found, the copy has already been created and stays at the
			// position Instantiate gave it.
			if(cameraTo == null || cameraFrom == null)
				return;

			// The screen point keeps the depth from cameraTo in z, and ScreenToWorldPoint uses
			// that z as the distance in front of cameraFrom.
			this.toScreenPos = cameraTo.WorldToScreenPoint(pos);		
			this.fromWorldPos = cameraFrom.ScreenToWorldPoint(toScreenPos);
			particleTehcnique.transform.position = new Vector3(this.fromWorldPos.x, this.fromWorldPos.y, this.fromWorldPos.z);
		}

		public void ClearAllSystems()
		{
		}
	}
}
