/*
 * Popup asking the player to rate the app: the rate button opens the platform's store page through
 * the native layer and then closes, while the decline and back buttons just close.
 */
using DorviLor;
using System.Collections.Generic;

public class PopupRateUs : ScreenWithBack<PopupRateUsState>
{
	public Button btnRateUs;
	public Button btnNoRateUs;

	public override void Reset()
	{

	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons ();
		RegisterButton (btnRateUs, RateUs);
		RegisterButton (btnNoRateUs, Close);
	}

	private void RateUs()
	{

		Native.NativeFactory.Instance.Commons.OpenMarket();
		Close ();
	}

	protected override void Opening()
	{
		base.Opening ();
	}

	protected override void BackClicked()
	{
		Close ();
	}

	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);

	}
}

public class PopupRateUsState
{

}
