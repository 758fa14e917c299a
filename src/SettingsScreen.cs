/*
 * Runs the settings screen: music and sound-effect toggles, help and tips shortcuts, legal links
 * and a logout path. Opening copies the current mute state into SettingsScreenState twice, as the
 * live value and as a snapshot. The toggles mute immediately, and CloseScreen sends settings to
 * the account API only when either value differs from its snapshot. Help requests are stored as
 * flags and acted on in GoOffState, so the next section opens as this one goes off.
 */
using System;
using UnityEngine;
using Net;
using DorviLor;
using System.Collections.Generic;
using Commons;
public class SettingsScreen : ScreenWithBack<SettingsScreenState>
{
	public Button btnSonidos;
	public Button btnEffects;

	public Button btnHelp;
	public Button btnFaq;

	public Button btnDena;

	public Button btnTermin;
	public Button btnPolicy;
	public Button btnLogoutFacebook;

	public GameObject bgWithFacebook;
	public GameObject bgWithoutFacebook;

	public GameObject containerToMove;
	public GameObject containerPolicy;

	public GameObject accountContainer;

	public Vector3 _originalPositionBtn;
	public Vector3 _finalPositionBtn;

	public AudioClip soundIn;
	public AudioClip soundOut;

	private ModelLocator loc
	{
		get
		{
			return ModelLocator.instance;
		}
	}

	protected override bool shouldHideBack
	{
		get
		{
			return false;
		}
	}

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

	protected override SettingsScreenState GetNewStateData()
	{
		return new SettingsScreenState();
	}

	public override void Reset()
	{
	}

	protected override void Opening()
	{
		base.Opening();
		loc.navigationManager.LocateInZ(this, ModelLocator.instance.topHUD);
		SetFacebookState();
		// The Tmp and Temp fields are the snapshot that CloseScreen compares against, so they must
		// be set here on every open.
		stateData.hasMusicTmp = stateData.hasMusic = !loc.musicPlayer.isMuted;
		stateData.hasSoundFxTemp = stateData.hasSoundFx = !loc.audioManager.isMuted;
		// A locked toggle stands for the off state: locked means that channel is muted.
		btnSonidos.locked = !stateData.hasMusic;
		btnEffects.locked = !stateData.hasSoundFx;
	
	}

	private void SetFacebookState()
	{
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons();

		RegisterButton(btnSonidos, ChangeMusic);
		RegisterButton(btnEffects, ChangeSoundFXs);

		RegisterButton(btnHelp, ShowHelp);
		RegisterButton(btnFaq, ShowFaq);

		RegisterButton(btnDena, GoToDenaMobage);
		RegisterButton(btnLogoutFacebook, LogoutFacebook);
		RegisterButton(btnTermin, TermsUse);
		RegisterButton(btnPolicy, PrivacyPolicy);

		// Sets each toggle's locked-tap handler to its normal handler, so a muted toggle can still
		// be tapped to turn it back on.
		btnSonidos.onTapLocked = btnSonidos.onTap;
		btnEffects.onTapLocked = btnEffects.onTap;
	}

	private void TermsUse()
	{
		Application.OpenURL("http://game-studio.example/terms-of-service.php");
	}

	private void PrivacyPolicy()
	{
		Application.OpenURL("http://game-studio.example/privacy-policy.php");
	}

	private void LogoutFacebook()
	{
		// LogoutGame is passed as the generic popup's callback instead of running directly.
		GoToSection("GenericPopUp",
			new PopupLockScreen.GenericPopUpData("LogoutFacebook", PopupLockScreen.PopUpType.LOGOUT_FACEBOOK, LogoutGame) );
	}

	private void LogoutGame()
	{
		loc.navigationManager.OpenLoader("Loading");
		// Calls the callback with no exception, so the success branch runs: local user data is
		// removed and the application quits.
		LogoutCallback(null);
	}

	private void LogoutCallback(Exception exception)
	{
		if (exception != null)
		{
			loc.navigationManager.CloseCurrentLoader();
			Debug.LogError(exception);
		}
		else
		{
			ModelService.getInstance().RemoveLocalUserData(loc.UserInfo);
			Application.Quit();
		}
	}

	private void GoToDenaMobage()
	{
		loc.navigationManager.OpenLoader("Loading");
	}

	private void UserProfileClosed()
	{
		loc.topHUD.topBarComponent.ApplyProperties();
		loc.navigationManager.CloseCurrentLoader();
	}

	protected override void BackClicked()
	{
		CloseScreen();
	}

	private void ChangeMusic()
	{
		stateData.hasMusic = !stateData.hasMusic;
		btnSonidos.locked = !stateData.hasMusic;
		ModelLocator.instance.musicPlayer.SetMute(!stateData.hasMusic);
	}

	private void ChangeSoundFXs()
	{
		stateData.hasSoundFx = !stateData.hasSoundFx;
		btnEffects.locked = !stateData.hasSoundFx;
		ModelLocator.instance.audioManager.SetMute(!stateData.hasSoundFx);
	}

	private void ShowFaq()
	{
		// Only a flag is set here; GoOffState opens Help after CloseScreen has saved any changes
		// and closed the screen.
		stateData.showHelp = true;
		CloseScreen();
	}

	private void ShowHelp()
	{
		stateData.showHelpToPlay = true;
		CloseScreen();
	}

	protected override void GoOffState()
	{
		// Both flags are checked before the base call, so each requested section is asked for
		// before this screen finishes going off.
		if (stateData.showHelp)
		{
			GoToSection("Help");
		}
		if (stateData.showHelpToPlay)
		{
			GoToSection("PopupTips");
		}
		base.GoOffState();
	}

	private void CloseScreen()
	{
		// For example, music is on at open (snapshot true) and toggled twice, so it is back to
		// true and nothing is sent. A single toggle sends the new music and effects values along
		// with the unchanged left-mode setting.
		if (stateData.hasMusicTmp != stateData.hasMusic || stateData.hasSoundFxTemp != stateData.hasSoundFx)
		{
			loc.AccountAPI.ModifySettings(loc.UserInfo.LeftModeOn, stateData.hasMusic, stateData.hasSoundFx, null);
		}
		Close();
	}

	protected override void FillDynamicTextsParameters( Dictionary<string, object> target )
	{
		base.FillDynamicTextsParameters(target);

		target[ "version" ] = Commons.ConfigFactory.Instance.GetGameConfig.GetGameVersion();
	}
}

public class SettingsScreenState
{
	public bool hasMusicTmp;
	public bool hasSoundFxTemp;
	public bool hasMusic;
	public bool hasSoundFx;
	public bool showHelp;
	public bool showHelpToPlay;

}
