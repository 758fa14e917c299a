/*
 * Drives a character's status bar: hit-point and special-move bars, class icon, level text, and a
 * slot that cycles between the level and each active status. _states holds the cycle with the
 * shown entry at index 0. GoToNext moves that entry to the end, fades out, shows the new head and
 * fades in, then restarts a 2.5 second timer while more than one entry exists. InitTimer must run
 * before ShowActiveStates, which uses the timer.
 */
using System;
using System.Collections.Generic;

using Commons;

using UnityEngine;


public class StatusBar : MonoBehaviour
{
    private const string LEVEL = "showLevel";

    private Commons.SimpleTimer _timer;
    /// <summary>
    /// The level entry is always present and is never removed by ShowActiveStates.
    /// </summary>
    private List<string> _states = new List<string>(new string[] { LEVEL });

    public tk2dTextMesh[] level;
    public float maxHP { get; set; }
    public float maxSpecialMove { get; set; }

    public Action onHPChanged;

    public tk2dSprite classIcon;

    public StatusBarBase hitPoints;
    public StatusBarBase specialMove;

    public ScreenTransitionManager stateAnimator;
    public tk2dSprite stateIcon;
    public GameObject levelContainer;

    private string currentDisplaying { get { return _states[0]; } }

    public void InitTimer(Commons.TimersManager timersManager)
    {
        _timer = timersManager.CreateTimer(GoToNext);
    }

    public void TryPlayFadeIn()
    {
        if (animation != null)
            animation.Play("fadeIn");
    }

    public void TryPlayFadeOut()
    {
        if (animation != null)
            animation.Play("fadeOut");
    }

    public void setHitPoints(float hp)
    {
        hitPoints.setRatio(hp, maxHP);
        if (onHPChanged != null)
            onHPChanged();
    }

    public void setSpecialMove(float sp)
    {
        specialMove.setRatio(sp, maxSpecialMove);
    }

    public void SetClass(Card card)
    {
        // The sprite name is built from the card's Element.
        classIcon.SetSprite("Gameplay_Enemigo_Element_" + card.Element);
    }

    public void SetLevel(int level)
    {
        string text = ModelLocator.instance.localizationManager.GetText("ingame.hudLevel");
        text = string.Format(text, level);
        foreach (var lvl in this.level)
            lvl.SetText(text);
    }

    public bool visible
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public void ShowActiveStates(List<string> states)
    {
        // No statuses and only the level in the cycle means nothing to change.
        if (states.Count <= 0 && _states.Count <= 1)
            return;

        string current = currentDisplaying;

        // Walks backward so RemoveAt does not shift unvisited entries.
        int i = _states.Count;
        while (--i >= 0)
        {
            string state = _states[i];
            if (state != LEVEL && !states.Contains(state))
                _states.RemoveAt(i);
        }

        i = -1;
        while (++i < states.Count)
        {
            // Statuses are stored lowercased and later used in the sprite name
            // "status_<name>_small".
            string state = states[i].ToLower();

            if (!_states.Contains(state))
                _states.Add(state);
        }

        // If the entry on display has gone, or the level is shown with no timer while statuses
        // wait, the cycle restarts at once instead of waiting for the timer.
        if (!_states.Contains(current) || (current == LEVEL && _states.Count > 1 && !_timer.isPlaying))
        {
            _timer.Stop();

            // Example: cycle [showLevel] and statuses ["Poison"] give [showLevel, poison]; the
            // level is shown with no timer, so GoToNext rotates to poison, fades out, shows its
            // icon and starts the timer.
            if (currentDisplaying == LEVEL)
                GoToNext();
            else
                PlayOut();

        }
    }

    #region Auto-DisplaySwitcher
    private void GoToNext()
    {
        string current = currentDisplaying;

        _states.RemoveAt(0);
        _states.Add(current);

        PlayOut();
    }

    private void PlayOut()
    {
        stateAnimator.PlayFadeOut(ShowCurrent);
    }

    private void ShowCurrent()
    {
        levelContainer.SetActive(currentDisplaying == LEVEL);
        // The icon is shown exactly when the level container is hidden.
        stateIcon.renderer.enabled = !levelContainer.activeSelf;
        if (stateIcon.renderer.enabled)
            stateIcon.SetSprite("status_" + currentDisplaying + "_small");
        stateAnimator.PlayFadeIn(TryStartTimer);
    }

    private void TryStartTimer()
    {
        if(_states.Count > 1)
            _timer.Start(TimeSpan.FromSeconds(2.5));
    }

    #endregion
}
