/*
 * Animates the XP bar after a match, then plays either a level-up sequence or a next-level
 * sequence and calls the owner back when it is done. FillInitial must run first: it creates the
 * progress bar and the single FullTimer, reads level and XP from the rewards and works out the
 * start and end fill ratios. DoXPAnimation runs the timer for a time proportional to the XP
 * received and redraws the bar on each tick. It then chains animation end events and short waits
 * until EndAnimation invokes the stored callback.
 */
using System;
using UnityEngine;
using Commons;

public class GameOverXPDisplayer : MonoBehaviour
{
    private const string REWARD_ID = "LevelUpReward";

    private ModelLocator loc { get { return ModelLocator.instance; } }

    public tk2dSlicedSprite xpBar;

    public AnimationEventListener levelUpAnim;
    public AnimationEventListener levelUpInfoAnim;
    public AnimationEventListener nextLevelAnim;

    public float levelUpDelay = 1f;
    public float levelUpInfoDelay = 1f;
    public float nextLevelDelay = 1f;

    public float xpDuration = 0.08f;

    private string _rewardsText = string.Empty;

    private ProgressBarManager _xpBar;

    private int _currentXP;
    private int _limitXP;
    private int _xpRemaining;
    private int _xpGived;
    private int _currentLevel;

    private float _startRatio;
    private float _endRatio;

    private FullTimer _timer;
    private Action _onAnimationEnded;

    private bool _wasLevelUp;

    /// <summary>
    /// XP still to count up; it shrinks as _xpGived grows during the animation and is shown in the
    /// game-over texts.
    /// </summary>
    public int xpRemaining { get { return _xpRemaining - _xpGived; } }
    public int currentLevel { get { return _currentLevel; } }
    public string rewardsText { get { return _rewardsText; } }

    public void FillInitial(GameOverRewards rewards, TimersManager timersManager)
    {
        _xpBar = new ProgressBarManager(xpBar);
        _timer = timersManager.CreateFullTimer();

        InitRewardsTexts(rewards);

        _currentLevel = rewards.lastLevel;
        _xpRemaining = rewards.receivedXP;
        _limitXP = rewards.limitXP;
        _currentXP = rewards.startXP;

        // Example: startXP 40, receivedXP 70 and limitXP 100 give a start ratio of 0.4 and an end
        // ratio of 1.1, which counts as a level-up. The end ratio can go past 1.
        _startRatio = (float)_currentXP / _limitXP;
        _endRatio = (float)(_currentXP + _xpRemaining) / _limitXP;
        _wasLevelUp = _endRatio >= 1;

        RenderBar(_startRatio);
    }

    public void DestroyTimer()
    {
        if (_timer != null)
        {
            _timer.Dispose();
            _timer = null;
        }
    }

    private void InitRewardsTexts(GameOverRewards rewards)
    {
        _rewardsText = string.Empty;

        if (rewards.energyBonus > 0)
        {
            string rewardEnergy = loc.localizationManager.GetText(REWARD_ID, "MaxEnergy");
            rewardEnergy = string.Format(rewardEnergy, rewards.energyBonus) + Environment.NewLine;
            _rewardsText += rewardEnergy;
        }

        _rewardsText += loc.localizationManager.GetText(REWARD_ID, "FreeRefill");
    }

    private void Wait(Action onEnded, TimeSpan duration, Action onRunning)
    {
        if (_timer == null)
            return;
        _timer.onEnded = onEnded;
        _timer.onRunning = onRunning;
        _timer.Start(duration);
    }

    private void UpdateBar()
    {
        // The bar sits at _startRatio when timeRatio is 1 and reaches _endRatio when it is 0, so
        // timeRatio is read as the share of time remaining.
        RenderBar(_startRatio + (_endRatio - _startRatio) * (1f - _timer.timeRatio));

        // Rounded up: with 70 XP and timeRatio 0.5, 35 XP count as given.
        _xpGived = Mathf.CeilToInt((1 - _timer.timeRatio) * _xpRemaining);
    }

    private void RenderBar(float ratio)
    {
        _xpBar.sizeXRatio = ratio;
    }


    public void DoXPAnimation(Action onEnded)
    {
        _onAnimationEnded = onEnded;

        // The duration scales with the XP received: 70 XP at 0.08 s each runs 5.6 s.
        Wait(_wasLevelUp ? new Action(ShowLevelUp) : new Action(ShowNextLevel), TimeSpan.FromSeconds(_xpRemaining * xpDuration), UpdateBar);
    }

    private void ShowLevelUp()
    {
        // Reports the move from the current level to the next, with XP before and after the gain.
        Reporting.UserLevelUp(_currentLevel.ToString(), (_currentLevel + 1).ToString(), _currentXP.ToString(), (_currentXP + _xpRemaining).ToString());

        levelUpAnim.onAnimationEnded = OnLevelUpEnded;
        levelUpAnim.animation.Play();
    }

    private void OnLevelUpEnded()
    {
        Wait(ShowLevelUpInfo, TimeSpan.FromSeconds(levelUpDelay), null);
    }
    private void ShowLevelUpInfo()
    {
        levelUpInfoAnim.onAnimationEnded = ShowLevelUpInfoEnded;
        levelUpInfoAnim.animation.Play();
    }
    private void ShowLevelUpInfoEnded()
    {
        Wait(EndAnimation, TimeSpan.FromSeconds(levelUpInfoDelay), null);
    }

    private void ShowNextLevel()
    {
        nextLevelAnim.onAnimationEnded = ShowNextLevelEnded;
        nextLevelAnim.animation.Play();
    }

    private void ShowNextLevelEnded()
    {
        Wait(EndAnimation, TimeSpan.FromSeconds(nextLevelDelay), null);
    }

    private void EndAnimation()
    {
        if (_onAnimationEnded != null)
            _onAnimationEnded.Invoke();
    }
}
