/*
 * Drives a horizontal progress bar showing a card's XP within its current level and animates XP
 * gains across level-ups. The fill is (xp - min) / (max - min), with the bounds taken from the
 * card's level class. DoAddXPAnimation starts a timer whose tick resizes the bar, and AnimEnded
 * advances one level per full fill. Between levels it calls doMiniLevelUp and waits for
 * ContinueAnimation; on the last level it calls onAnimationEnd and animates any leftover XP.
 */
using System;
using UnityEngine;

public class CardXPBar : IDisposable
{
    private ProgressBarManager _bar;
    private int _currentLevel;
    private int _minXP;
    private int _maxXP;
    private int _currentXP;
    Commons.FullTimer _timer;

    Action _doMiniLevelUp;
    Action<bool> _onAnimationEnd;
    TimeSpan _levelAnimDuration;
    float _startSizeRatio;
    float _endSizeRatio;
    UserCard _newCard;

    public CardXPBar(tk2dSlicedSprite bar)
    {
        _bar = new ProgressBarManager(bar, true);
        _bar.sizeXRatio = 0;
        // One timer serves all animations: AnimEnded runs on completion and AnimSize on every
        // tick.
        _timer = ModelLocator.instance.appTimerManager.CreateFullTimer(AnimEnded);
        _timer.onRunning = AnimSize;
    }

    public int currentLevel
    {
        get { return _currentLevel; }
    }

    /// <summary>
    /// XP still needed to reach the upper bound of the current bar.
    /// </summary>
    public int nextXP
    {
        get { return _maxXP - _currentXP; }
    }

    public void ChangeCard(UserCard card)
    {
        _currentLevel = card.Level;
        _currentXP = card.Xp;
        UpdateLimits(card);
        RefreshSize();
    }

    public void ChangeCardSimulation(UserCard card, int xp, int level)
    {
        _currentLevel = level;
        _currentXP = xp;
        UpdateLimits(card, xp, level);
        RefreshSize();
    }
	
    private void RefreshSize()
    {
        _bar.sizeXRatio = GetRatio(_currentXP, _minXP, _maxXP);
    }

    /// <summary>
    /// Example: value 150, min 100, max 200 gives 0.5.
    /// </summary>
    private float GetRatio(float value, float min, float max)
    {
        return (value - min) / (max - min);
    }

    private void UpdateLimits(UserCard userCard)
    {
        // At the level limit the bar spans 0 to the XP for Level-1; otherwise it spans the XP for
        // Level-1 to the XP for Level.
        _minXP = userCard.ReachLevelLimit ? 0 : userCard.Card.CardLevelClass.GetXpForLevel(userCard.Level - 1);
        _maxXP = userCard.ReachLevelLimit ? userCard.Card.CardLevelClass.GetXpForLevel(userCard.Level - 1) : userCard.Card.CardLevelClass.GetXpForLevel(userCard.Level);
    }

    private void UpdateLimits(UserCard userCard, int xp, int level)
    {
        // The simulation compares the given level with MaxLevel instead of using ReachLevelLimit,
        // so hypothetical levels get the same bounds.
        _minXP = userCard.Card.MaxLevel <= level ? 0 : userCard.Card.CardLevelClass.GetXpForLevel(level - 1);
        _maxXP = userCard.Card.MaxLevel <= level ? userCard.Card.CardLevelClass.GetXpForLevel(userCard.Card.MaxLevel - 1) : userCard.Card.CardLevelClass.GetXpForLevel(level);
    }

    public void DoAddXPAnimation(TimeSpan duration, UserCard newCard, Action<bool> onAnimationEnd, Action doMiniLevelUp)
    {
        _doMiniLevelUp = doMiniLevelUp;
        _onAnimationEnd = onAnimationEnd;
        _levelAnimDuration = duration;
        _newCard = newCard;

        UpdateLimits(newCard);
        // The bounds already come from the new card; on a level-up the bar first fills to 1,
        // otherwise it goes straight to the new ratio.
        DoBarAnim(_bar.sizeXRatio, newCard.Level > _currentLevel ? 1 : GetRatio(_newCard.Xp, _minXP, _maxXP));
    }

    private void DoBarAnim(float startRatio, float endRatio)
    {
        _startSizeRatio = startRatio;
        _endSizeRatio = endRatio;
        // Duration scales with the distance covered: with 2 s per level, going from 0.25 to 1
        // takes 1.5 s.
        _timer.Start(TimeSpan.FromSeconds(_levelAnimDuration.TotalSeconds * (_endSizeRatio - _startSizeRatio)));
    }

    private void AnimEnded()
    {
        // Each completed fill that is still below the target level counts as one level gained, and
        // the bar restarts empty.
        if (_currentLevel < _newCard.Level)
        {
            _currentLevel++;
            _bar.sizeXRatio = 0;
            
            // More levels remain: the bar waits for the caller to call ContinueAnimation, and with
            // no doMiniLevelUp it stops here.
            if (_currentLevel < _newCard.Level)
            {
                if (_doMiniLevelUp != null)
                {
                   _doMiniLevelUp();
                }
            }
            else
            {
                if (_onAnimationEnd != null)
                {
                    _onAnimationEnd(true);
                }

                // Cleared so that the trailing partial-fill animation, which ends with
                // _currentLevel equal to the target, does not call it a second time.
                _onAnimationEnd = null;
                _currentXP = _newCard.Xp;

                // The leftover fill only runs when the new XP is past the threshold for the
                // current level.
                if (_newCard.Xp > _newCard.Card.CardLevelClass.GetXpForLevel(_newCard.Level - 1))
                {
                    DoBarAnim(0, GetRatio(_newCard.Xp, _minXP, _maxXP));
                }
            }
        }
        else if (_onAnimationEnd != null)
        {
            _onAnimationEnd(false);
        }
    }

    public void ContinueAnimation()
    {
        DoBarAnim(0, 1);
    }

    private void AnimSize ()
    {
        // The result is endRatio when timeRatio is 0 and startRatio when it is 1; with start 0.2,
        // end 1 and ratio 0.5 it is 0.6.
        _bar.sizeXRatio = _endSizeRatio - (_endSizeRatio - _startSizeRatio) * _timer.timeRatio;
    }
    
    public void Dispose()
    {
        if (_timer != null)
        {
            _timer.Dispose();
        }

        _timer = null;
    }
}
