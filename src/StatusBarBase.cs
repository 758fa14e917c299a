/*
 * Sets a sliced bar's fill to current/max clamped to 0..1; for example 30 of 120 gives 0.25, and
 * 150 of 120 gives 1.
 */
using UnityEngine;


public class StatusBarBase : MonoBehaviour
{
    public tk2dSlicedSprite bar;
    private ProgressBarManager _bar;

    public float ratio { get { return _bar.sizeXRatio; } }

    private void Awake()
    {
        _bar = new ProgressBarManager(bar, true);
    }

    public virtual void setRatio(float current, float max)
    {
        if (_bar == null)
            return;

        _bar.sizeXRatio = Mathf.Clamp01(current / max);
    }
}
