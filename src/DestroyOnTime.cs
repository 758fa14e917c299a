/*
 * Destroys its GameObject `time` seconds after Start, using a timer from the shared timers
 * manager. The timer is disposed both when it fires and in OnDestroy, so destroying the object
 * early also stops the timer.
 */
using UnityEngine;
using System;

public class DestroyOnTime : MonoBehaviour 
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
		Destroy(gameObject);
	}
	
	void OnDestroy()
	{
		DestroyTimer();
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
