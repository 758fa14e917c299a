/*
 * Tweens this object linearly to positionTo with iTween; on completion, Reborn jumps it back to
 * positionBorn and repeats using time, so initialTime sets only the first pass.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    public float time;
    public float initialTime;
    public Transform positionTo;
    public Transform positionBorn;
	// Use this for initialization
	void Start ()
	{
		Tween(initialTime);
	}
	
	void Reborn ()
	{
		transform.position = positionBorn.position;
		Tween(time);
	}
	
	void Tween (float timing)
	{
		iTween.MoveTo(this.gameObject, iTween.Hash("position", positionTo, "time", timing, "oncomplete", "Reborn", "easetype", iTween.EaseType.linear));
	}
}
