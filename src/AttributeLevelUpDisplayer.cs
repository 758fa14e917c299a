/*
 * Animates an attribute value rising from a start limit to an end limit while a level-up animation
 * plays, timed by a FullTimer from the app timer manager. Call SetLimits before StartAnim, because
 * HasToAnim and the interpolated value both read those limits. Once StartAnim has run,
 * currentAttValue is recomputed from the timer's progress on every read. The timer's running and
 * ended callbacks let the caller refresh its UI. Dispose releases the timer.
 */
using System;
using Commons;

[Serializable]
public class AttributeLevelUpDisplayer : IDisposable
{
    public string name;
    public int endStatsValue
    {
        get { return _end; }
    }
    public int currentAttValue
    {
        get
        {
            // Before any StartAnim this returns _start. After it, for example start 10, end 20 and
            // timeRatio 0.3: 10 + RoundToInt(10 * 0.7) = 17.
            return _animPlayed ? _start + UnityEngine.Mathf.RoundToInt((_end - _start) * (1 - _timer.timeRatio)) : _start;
        }
    }
    public float durationSec = 1f;

    public UnityEngine.Animation levelUpAnim;
    public tk2dTextMesh displayer;

    private int _start;
    private int _end;
    private FullTimer _timer;
    private bool _animPlayed;

    public void SetLimits(int start, int end)
    {
        _start = start;
        _end = end;
    }

    public bool HasToAnim()
    {
        // Equal or falling limits mean there is nothing to animate, so only a strict increase
        // returns true.
        return _start < _end;
    }

    public void StartAnim(Action<AttributeLevelUpDisplayer> onEnded, Action<AttributeLevelUpDisplayer> onRunning)
    {
        // The animation plays only when HasToAnim is true, but the timer below still starts and
        // both callbacks still fire.
        AnimIfHas();
        _timer = ModelLocator.instance.appTimerManager.CreateFullTimer(OnEndedAnimation(onEnded, this));
        _timer.onRunning = OnRunningAnimation(onRunning, this);
        _timer.Start(TimeSpan.FromSeconds(durationSec));
        _animPlayed = true;
    }

    public void AnimIfHas()
    {
        if (!HasToAnim()) return;
        levelUpAnim.gameObject.SetActive(true);
        levelUpAnim.Play();
    }

    /// <summary>
    /// Wraps the caller's callback so it receives this displayer as its argument. OnEndedAnimation
    /// does the same for the end callback.
    /// </summary>
    private Action OnRunningAnimation(Action<AttributeLevelUpDisplayer> callback, AttributeLevelUpDisplayer value)
    {
        return () =>
        {
            callback(value);
        };
    }

    private Action OnEndedAnimation(Action<AttributeLevelUpDisplayer> callback, AttributeLevelUpDisplayer value)
    {
        return () =>
        {
            callback(value);
        };
    }

    /// <summary>
    /// Unlike the other overload, this plays the animation even when the limits do not rise. It
    /// also tints the text mesh if one is assigned.
    /// </summary>
    public void StartAnim(UnityEngine.Color textColor, Action onEnded, Action onRunning)
    {
        if (displayer != null)
        {
            displayer.color = textColor;
            displayer.Commit();
        }
        levelUpAnim.gameObject.SetActive(true);
        levelUpAnim.Play();
        _timer = ModelLocator.instance.appTimerManager.CreateFullTimer(onEnded);
        _timer.onRunning = onRunning;
        _timer.Start(TimeSpan.FromSeconds(durationSec));
        _animPlayed = true;
    }

    public void Dispose()
    {
        if (_timer != null)
        {
            _timer.Dispose();
            // Clearing the field makes a second Dispose do nothing.
            _timer = null;
        }
    }
}
