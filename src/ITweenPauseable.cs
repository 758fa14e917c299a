/*
 * Pauses and resumes every iTween running on this GameObject. Start and Update are empty.
 */
using UnityEngine;

public class ITweenPauseable : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}

	public void Pause()
	{
		iTween.Pause(gameObject);
	}

	public void Unpause()
	{	
		iTween.Resume (gameObject);
	}
}
