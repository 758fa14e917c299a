/*
 * Applies one alpha byte to every assigned tk2d sprite, sliced sprite and text mesh, either at
 * once through SetAlpha or over time through AlphaFromTo. AlphaFromTo stops a running tween,
 * stores the range, duration and callback in fields, and starts ManualTween. Each frame,
 * ManualTween writes a SmoothStep value between aFrom and aTo. endedAlpha then resets the fields
 * and calls the callback once. SetAlpha is ignored while a tween is running.
 */
using UnityEngine;
using System;
using System.Collections;

public class Tk2dAlphaObject : MonoBehaviour 
{
	public tk2dSprite[] sprites;
	public tk2dSlicedSprite[] slicedSprites;	
	public tk2dTextMesh[] texts;
	public byte alpha;
	/// <summary>
	/// True from AlphaFromTo until endedAlpha, and blocks SetAlpha in between.
	/// </summary>
	protected bool DoingAlpha = false;
	
	protected Color32 color;
	protected float aFrom;
	protected float aTo;
	protected float aTime;
	protected Action callback;
	
	void Awake()
	{
		UpdateAlpha();
	}
	
	public void SetAlpha(byte alpha)
	{
		if(DoingAlpha) return;
		this.alpha = alpha;
		UpdateAlpha();
	}

	public void AlphaFromTo(float aFrom, float aTo, float aTime, Action callback)
	{
		// StopCoroutine by name only stops coroutines that were started by the same name, which is
		// why StartCoroutine also uses the string.
		if(DoingAlpha) StopCoroutine("ManualTween");
		DoingAlpha = true;
		this.callback = callback;
		this.aFrom = aFrom;
		this.aTo = aTo;
		this.aTime = aTime;
		
		StartCoroutine("ManualTween");
	}
	
	IEnumerator ManualTween()
	{
		float timer = 0.0f;
		while(timer <= aTime)
		{
			float aF = Mathf.SmoothStep(aFrom, aTo, timer/aTime);
			// Maps 0..1 to a byte: aF 1.0 gives 255, and aF 0.5 gives 127.5, which is truncated to
			// 127.
			alpha = (byte)((aF*255.0f) % 256.0f);
			timer += Time.deltaTime;
			UpdateAlpha();
			yield return null;
		}
		endedAlpha();
	}
	
	protected void endedAlpha()
	{
		aFrom = 0.0f;
		aTo = 0.0f;
		aTime = 0.0f;
		DoingAlpha = false;
		UpdateAlpha();
		if(callback != null)
		{
			callback();
			// Cleared after the call, so each callback fires at most once per tween.
			callback = null;
		}
	}
	
	//Tween update callback
	protected void TweenUpdate(float v)
	{
		int a = (int)(v*255);
		alpha = (byte)a;
		Debug.Log("" +  v + " " + alpha);
		UpdateAlpha();
	}
	
	protected void UpdateAlpha()
	{
		foreach(tk2dSprite s in sprites)
		{
			color = s.color;
			color.a = alpha;
			s.color = color;
		}
		foreach(tk2dSlicedSprite s in slicedSprites)
		{
			color = s.color;
			color.a = alpha;
			s.color = color;
		}
		foreach(tk2dTextMesh t in texts)
		{
			color = t.color;
			color.a = alpha;
			t.color = color;
		}
	}
	void OnDestroy()
	{
		StopCoroutine("ManualTween");
	}
}
