/*
 * Pauses gameplay behind a popup that edits music, sound effect and left mode settings and can
 * lead to quitting. The caller passes a PauseData, and ReadingParameters stores its callback.
 * Opening copies each setting into a pair of state fields that start equal. The music and effects
 * buttons mute at once. Resume saves settings only when a pair differs, then closes. GoOffState
 * hands the quit flag to the callback after a 0.1 second wait.
 */
using UnityEngine;
using Memory;
using System;
using TheGreatEscape.Data.Services.Domain;

/// <summary>
///  Clase de datos para invocar popupPause
/// </summary>
public class PauseData
{
    public Action<bool> endCallback;

    //constructor
    public PauseData(Action<bool> endCallback)
    {
        this.endCallback = endCallback;
    }
}

public class PopupPauseScreen : ScreenWithBack<PopupPauseScreenState>
{
    public DorviLor.Button btnResume;
    public DorviLor.Button btnQuit;
    public DorviLor.Button btnSonidos;
    public DorviLor.Button btnEffects;
    public DorviLor.Button btnHelp;

    public AudioClip soundIn;
    public AudioClip soundOut;

    ModelLocator loc = ModelLocator.instance;

	public PopupPauseScreen() :base() {}
    
    protected override void DoInAnimation()
    {
        base.DoInAnimation();
        if (soundIn != null)
        {
            _audioManager.Play(soundIn);
        }
    }

    protected override void DoOutAnimation()
    {
        base.DoOutAnimation();
        if (soundOut != null)
        {
            _audioManager.Play(soundOut);
        }
    }

    protected override PopupPauseScreenState GetNewStateData()
    {
        return new PopupPauseScreenState();
    }

    protected override void Opening()
    {
        base.Opening();
        //display music
        stateData.hasMusic = !loc.musicPlayer.isMuted;
        // Each pair starts equal here; Resume sends settings only when a pair no longer matches.
        stateData.hasMusicTmp = stateData.hasMusic; 
        stateData.hasSoundFx = !loc.audioManager.isMuted;
        stateData.hasSoundFxTemp = stateData.hasSoundFx;
        stateData.hasLeftMode = loc.UserInfo.LeftModeOn;
        stateData.hasLeftModeTemp = stateData.hasLeftMode;
        // locked mirrors the muted state: a button reads locked while its sound is off.
        btnSonidos.locked = !stateData.hasMusic;
        btnEffects.locked = !stateData.hasSoundFx;

    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);
        
        // Getting action when popup is closed and game is set to gameplay again

        PauseData data = (PauseData)parameters;


        stateData.endCallback = data.endCallback;
    }

    public override void Reset()
    {
    }
    private void ToggleLeftyMode()
    {
		stateData.hasLeftModeTemp = !stateData.hasLeftModeTemp;
    }
    private void ChangeMusic() {
        stateData.hasMusic = !stateData.hasMusic;
        btnSonidos.locked = !stateData.hasMusic;
        // Muting takes effect right away; it is persisted through ModifySettings only when Resume
        // runs.
        ModelLocator.instance.musicPlayer.SetMute(!stateData.hasMusic);
    }

    private void ChangeSoundFXs()
    {
		stateData.hasSoundFx = !stateData.hasSoundFx;
		btnEffects.locked = !stateData.hasSoundFx;
        ModelLocator.instance.audioManager.SetMute(!stateData.hasSoundFx);
    }

    protected override void GoOffState()
    {
        if (stateData.endCallback != null)
        {
            // GetCallback binds the value of quit at this moment, so the callback later receives
            // true only if OnQuitGame ran before closing.
            loc.appTimerManager.Wait(TimeSpan.FromSeconds(0.1), GetCallback(stateData.endCallback, stateData.quit));
        }
        base.GoOffState();
    }
    Action GetCallback(Action<bool> func, bool result)
    {
        return () => { func(result);};

    }
    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnResume, Resume);
        RegisterButton(btnQuit, OpenQuit);
        RegisterButton(btnSonidos, ChangeMusic);
        RegisterButton(btnEffects, ChangeSoundFXs);
        RegisterButton(btnHelp, ShowHelp);
        // Set after RegisterButton so onTapLocked takes whatever onTap holds then, letting a
        // muted, locked button still respond to taps.
        btnSonidos.onTapLocked = btnSonidos.onTap;
        btnEffects.onTapLocked = btnEffects.onTap;
    }

    private void ShowHelp()
    {
        GoToSection("PopupTips");
    }
    private void Resume()
    {
        // Example: music is on at opening and is toggled off then on again, which leaves both
        // values true, so no ModifySettings call is made.
        if (stateData.hasMusicTmp != stateData.hasMusic ||
		    stateData.hasSoundFxTemp != stateData.hasSoundFx ||
		    stateData.hasLeftModeTemp != stateData.hasLeftMode)
        {
            loc.AccountAPI.ModifySettings(stateData.hasLeftMode, stateData.hasMusic, stateData.hasSoundFx, null);
        }
        Close();
    }
    /// <summary>
    /// Method that opens the quit game's screen.
    /// </summary>
    private void OpenQuit()
    {
        // Ignores further taps once quitting has started.
        if (stateData == null || stateData.quit) return;
        ModelLocator.instance.navigationManager.OpenSection<QuitGameplayPopup>(
            delegate (QuitGameplayPopup quitScreen)
            {
                quitScreen.QuitAction = new Action(OnQuitGame);
                quitScreen.ResumeAction = new Action(Resume);
            }, false
        );
    }
    /// <summary>
    /// Method that Quits the game.
    /// </summary>
    private void OnQuitGame()
    {
        // Setting quit before Resume makes GoOffState pass true to endCallback; Resume itself
        // still saves any changed settings and closes.
        stateData.quit = true;
        ModelLocator.instance.appTimerManager.Wait(TimeSpan.FromSeconds(0.1), new Action(Resume));
    }
    /// <summary>
    /// Method that Cancels the Quit
    /// </summary>
    private void OnCancelQuit()
    {
    }

    protected override void BackClicked()
    {
        Close();
    }
}
/// <summary>
/// State data
/// </summary>
public class PopupPauseScreenState
{
    public Action<bool> endCallback;
    public CollectablesManager collectablesManager;
    public bool quit;
    public bool hasMusic;
    public bool hasSoundFx; 
    public bool hasMusicTmp;
    public bool hasSoundFxTemp;
    public bool hasLeftMode;
    public bool hasLeftModeTemp;
}
