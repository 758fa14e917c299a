/*
 * Serializable pair of an id string and a sound clip that can be set in the Unity inspector.
 */
using UnityEngine;

[System.Serializable()]
public class StartStateSkin
{
	public string id;
	public AudioClip soundFX;
}
