/*
 * Drives a tk2d sliced sprite as a progress bar: each ratio scales only the area inside the sprite
 * borders, and the borders always keep their size.
 */
using UnityEngine;

namespace RalvoNo
{
public class ProgressBarManager
{
    protected tk2dSlicedSprite _bar;
    protected bool _hideOnZero;
    protected Rect _limits;
    private float _sizeXRatio;
    private float _sizeYRatio;

    public ProgressBarManager(tk2dSlicedSprite bar) : this(bar, false)
    {
    }

    public ProgressBarManager(tk2dSlicedSprite bar, bool hideOnZero)
    {
        _bar = bar;
        _sizeXRatio = 1;
        _sizeYRatio = 1;
        _hideOnZero = hideOnZero;
        Bounds st = _bar.GetBounds();
        Vector2 aux = new Vector2((_bar.borderLeft + _bar.borderRight) * st.size.x, (_bar.borderTop + _bar.borderBottom) * st.size.y);
        // The border sums times the bounds size become the fixed minimum, and the rest of the
        // dimensions is the growable range; e.g. width 200 with a border part of 20 gives xMin 20
        // and width 180.
        _limits = new Rect(aux.x, aux.y, _bar.dimensions.x - aux.x, _bar.dimensions.y - aux.y);
    }

    #region Updates

    public float sizeXRatio
    {
        get { return _sizeXRatio; }
        set
        {
            _sizeXRatio = value;
            UpdateDimensions();
        }
    }

    public float sizeYRatio
    {
        get { return _sizeYRatio; }
        set
        {
            _sizeYRatio = value;
            UpdateDimensions();
        }
    }

    private void UpdateDimensions()
    {
        // The new size is range times ratio plus the border minimum, so ratio 0.5 in that example
        // gives 110. Ratios are not clamped. With hideOnZero set, the bar is deactivated whenever
        // either ratio is zero or below.
        _bar.dimensions = new Vector2(_limits.width * _sizeXRatio + _limits.xMin, _limits.height * _sizeYRatio + _limits.yMin);

        if (_hideOnZero)
        {
            _bar.gameObject.SetActive(sizeXRatio > 0 && sizeYRatio > 0);
        }
    }

    #endregion
}
}
