/*
 * Turns one entry of an array of particle GameObjects on or off by index; an index outside the
 * array throws.
 */
using UnityEngine;

public class ParticlesContainer : MonoBehaviour {
    public GameObject[] particles;

    public void ActivateParticles(int index) {
        particles[index].SetActive(true);
    }

    public void DeactivateParticles(int index) {
        particles[index].SetActive(false);
    }
}
