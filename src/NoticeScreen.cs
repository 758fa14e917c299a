using ConfigCommons;
using MiniJSON;
using DorviLor;
using Commons;
using ConfigCommons.Serialization;
using UnityEngine;

public class NoticeScreen : ScreenWithBack<NoticeScreenState>
{
	private bool _initiated = false;

	protected override void GoOnState()
	{
		base.GoOnState();
		TryOpenWebView();
	}

	private void Update()
	{
		if (_initiated && WebMediator.IsVisible())
		{
			ProcessMessages();
		}
	}

	private void TryOpenWebView()
	{
		#if UNITY_ANDROID && !UNITY_EDITOR
		WebMediator.Install(Commons.ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix() + ".AndroidWebView");
		#endif

		WebMediator.LoadUrl(ModelLocator.instance.localizationManager.GetText("NoticeScreen.EventsWebPage"));
		WebMediator.SetMargin(0, 0, 0, 0);
		WebMediator.Show();
		_initiated = true;
	}

	public override void Reset(){}

	protected override void BackClicked()
	{
	}

	private void ProcessMessages()
	{
		while (true)
		{
			WebMediator.WebMediatorMessage message = WebMediator.PollMessage();
			if (message == null)
			{
				break;
			}
			if (message.path == "closeBrowser")
			{
				DeactivateWebView();
				return;
			}
		}
	}

	private void DeactivateWebView()
	{
		WebMediator.Hide();
		WebMediator.LoadUrl("about:blank");
		ModelLocator.instance.navigationManager.OpenSection<MainLandingScreen>();
	}
}
