/*
 * Controls the alpha of all child tk2d sprites over a timed run. Awake records each sprite's
 * starting alpha and sets every sprite to 0. Start runs a full timer whose onRunning callback sets
 * each alpha to its original value times (1 - timeRatio), clamped to 0..1.
 */
using UnityEngine;
using System;

public class SpecialMoveFX : MonoBehaviour
{
	public float fadeInDurationSec = 1f;
	
	private tk2dBaseSprite[] _sprites;
	private float[] _originalAlphas;
	private Commons.FullTimer _timer;

	void Awake()
	{
		_sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		_originalAlphas = new float[_sprites.Length];
		for(int i = 0; i < _sprites.Length; i++)
			_originalAlphas[i] = _sprites[i].color.a;
		SetSpritesAlpha(0f);
	}
	
	void Start ()
	{
		_timer = ModelLocator.instance.timersManager.CreateFullTimer();
		_timer.onRunning = UpdateAlphas;
		_timer.Start(TimeSpan.FromSeconds(fadeInDurationSec));
	}
	
	void OnDestroy()
	{
		if(_timer != null)
		{
			_timer.Dispose();
			_timer = null;
		}
	}
	
	void UpdateAlphas()
	{
		// If timeRatio is 0.25 and a sprite started at 0.8, its alpha becomes 0.8 × 0.75 = 0.6.
		SetSpritesAlpha(1-_timer.timeRatio);
	}
	
	void SetSpritesAlpha(float value)
	{	
		// Pre-increment from -1 visits indexes 0 to Length-1.
		for(int i = -1; ++i < _sprites.Length; )
		{
			Color c = _sprites[i].color;
			c.a = _originalAlphas[i] * Mathf.Clamp01(value);
			_sprites[i].color = c;
		}
	}
}
