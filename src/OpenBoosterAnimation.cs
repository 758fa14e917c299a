/*
 * Serializable settings for one booster opening animation: its name used for lookup, its clip,
 * particles, booster image objects and swipe direction flags.
 */
using System;
using DorviLor;
using Commons;
using EasyGestureEngine;
using UnityEngine;


[Serializable]
public class OpenBoosterAnimation : IDisposable
{
	public string name;
	public Animation anim;
	public string animName;
	public ParticleSystem particleToExecute;
	public GameObject[] boosterImageBottom;
	public GameObject[] boosterImageTop;
	public bool LeftSwipeType;
	public bool RightSwipeType;
	public bool UpSwipeType;
	public bool DownSwipeType;

	public void StartAnim(Action onEnded, Action onRunning)
	{
		anim.Play();
	}

	public EasyTouch.SwipeType GetSwipeType()
	{
		if (LeftSwipeType) 	 return EasyTouch.SwipeType.Left;
		if (RightSwipeType)  return EasyTouch.SwipeType.Right;
		if (UpSwipeType) 	 return EasyTouch.SwipeType.Up;
		if (DownSwipeType) 	 return EasyTouch.SwipeType.Down;
		return EasyTouch.SwipeType.None;
	}

	public void Dispose()
	{
	}
}
