/*
 * Destroys its GameObject once its particle systems have finished. The systems are collected at
 * Start, then a timer checks them every `duration` seconds. Each check restarts the timer while
 * any system is still running with its renderer's enabled flag equal to this component's enabled
 * flag.
 */
using UnityEngine;
using System;
using Commons;

public class ShurikenAutoDestroy : MonoBehaviour 
{
	public float duration = 1.0f;
	protected Commons.SimpleTimer _timer;
	protected ParticleSystem[] particles;
	
	void Start () 
	{
		particles = gameObject.GetComponentsInChildren<ParticleSystem>();
		_timer = ModelLocator.instance.timersManager.CreateTimer();
		_timer.onEnded = TestParticles;
		_timer.Start(TimeSpan.FromSeconds(duration));
	}
	
	void TestParticles()
	{
		if(particles == null){
			return;
		}
		// Starts true, so an empty array, or one holding only destroyed systems, leads straight to
		// Destroy.
		bool mustBreak = true;
		foreach(ParticleSystem part in particles){
			if(part != null)
			{
				if(!part.isStopped)
				{
					if(part.renderer.enabled == enabled){
						mustBreak = false;
					}
				}
			}
		}
		if(mustBreak){
			Destroy(gameObject);
		}
		else
		{
			// Schedules the next check one more `duration` later.
			_timer.Start(TimeSpan.FromSeconds(duration));
		}
	}
	
	void OnDestroy()
	{
		if(_timer != null)
		{
			_timer.Dispose();
			_timer = null;
		}
		particles = null;
	}
}
