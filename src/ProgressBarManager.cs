/*
 * Resizes a sliced sprite as a progress bar. The constructor measures the border size from the
 * sprite's current dimensions, and each ratio change sets the dimensions to the borders plus that
 * fraction of the remaining length, hiding the bar at zero when asked.
 */
using UnityEngine;

public class ProgressBarManager
{
	protected tk2dSlicedSprite _bar;
	protected Rect _limits;
	protected bool _hideOnZero;
	
	private float _sizeXRatio;
	private float _sizeYRatio;
	
	public ProgressBarManager(tk2dSlicedSprite bar) : this (bar, false) { }
	
	public ProgressBarManager(tk2dSlicedSprite bar, bool hideOnZero)
	{
		_bar = bar;
		_sizeXRatio = _sizeYRatio = 1;
		_hideOnZero = hideOnZero;
		
		Bounds bounds = _bar.GetBounds();
		
		Vector2 edges = new Vector2(
			(_bar.borderLeft + _bar.borderRight) * bounds.size.x, 
			(_bar.borderTop + _bar.borderBottom) * bounds.size.y
		);
		
		_limits = new Rect(
			edges.x, 
			edges.y,
			_bar.dimensions.x - edges.x, 
			_bar.dimensions.y - edges.y
		);
	}
	
	public float sizeXRatio
	{
		get
		{
			return _sizeXRatio;
		}
		set
		{
			_sizeXRatio = value;
			UpdateDimensions();
		}
	}
	
	public float sizeYRatio
	{
		get
		{
			return _sizeYRatio;
		}
		set
		{
			_sizeYRatio = value;
			UpdateDimensions();
		}
	}
	
	private void UpdateDimensions()
	{
		// With dimensions.x 100 and borders 20 wide, the width is 80, so ratio 0.5 gives 60 and
		// ratio 0 leaves only the 20 of borders.
		_bar.dimensions = new Vector2(
			(_limits.width * _sizeXRatio) + _limits.xMin, 
			(_limits.height * _sizeYRatio) + _limits.yMin
		);
		
		if (_hideOnZero)
		{
			_bar.gameObject.SetActive(sizeXRatio > 0 && sizeYRatio > 0);
		}
	}
}
