/*
 * Deactivates its GameObject `time` seconds after Start, using a timer from the shared timers
 * manager that is disposed when it fires.
 */
using UnityEngine;
using System;

public class HideOnTime : MonoBehaviour 
{
	public float time = 5.0f;
	protected Commons.SimpleTimer _timer;
	
	void Start () 
	{
		_timer = ModelLocator.instance.timersManager.CreateTimer();
		_timer.onEnded = destroyGO;
		_timer.Start(TimeSpan.FromSeconds(time));
	}
	
	protected void destroyGO()
	{
		DestroyTimer();
		// Unity's overloaded == reports a destroyed component as null, so nothing is touched if
		// the object is already gone.
		if(this == null)
		{
			return;
		}
		if(gameObject != null)
		{
			gameObject.SetActive(false);
		}
	}
	
	private void DestroyTimer()
	{
		if(_timer != null)
		{
			_timer.Dispose();
			_timer = null;
		}
	}
}
