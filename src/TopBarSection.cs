/*
 * Connects the top bar's buttons to shop, energy and message-centre actions. The bar component is
 * looked up by a fixed child path during initialization. Gem purchases open the crown shop tagged
 * "HUD". Energy opens the full-energy popup when tokens are full, otherwise the buy-energy popup.
 * Back clicks and the account-upgrade button do nothing.
 */
using UnityEngine;
using System;
using Common;
using Commons;
using RalvoNo;
using DorviLor;

public class TopBarSection : RalvoNo.Section
{
	public TopBarComponent topBarComponent;
	
	protected override void OnBtnBackClicked()
	{
	}
	
	public override void Initialize(ISectionDefinition definition)
	{
		// RegisterButtons reads this component's buttons, so it is assigned before the base
		// initialization runs.
		topBarComponent = transform.Find("bar/TopBarComponent").gameObject.GetComponent<TopBarComponent>();
		base.Initialize(definition);
	}

	protected override void Opening ()
	{
	}

	protected override void RegisterUiComponents()
	{
	}
	
	protected override void RegisterButtons()
	{
		RegisterButton(topBarComponent.moreHCButton, BuyGem);
		RegisterButton(topBarComponent.moreEnergyButton, BuyEnergy);

		RegisterButton(topBarComponent.btnAccountUpgrade, this.AccountUpgrade);
		RegisterButton(topBarComponent.btnMessagesBox, this.TryOpenMessageBox);
	}

	private void AccountUpgrade()
	{
	}
	
	private void OnCallbackFacebookUpgrade( Exception exception )
	{
		// A failure is only logged; success produces no further action here.
		if( exception != null )
		{
			Debug.Log("OnCallbackFacebookUpgrade exception " + exception.Message.ToString());
			return;
		}
	}

	private void OnUpgradeToFacebookAccountSuccess()
	{
		// Reports the user's Facebook ID and reapplies the bar's properties so it reflects the
		// upgraded account.
		Reporting.FacebookConnect(ModelLocator.instance.UserInfo.FacebookId);
		topBarComponent.ApplyProperties();

	}
	
	private void BuyEnergy()
	{
		if( ModelLocator.instance.IsEnergyTokenFull() )
		{
			ModelLocator.instance.navigationManager.OpenSection(Main.EnergyFullPopUp);
		}
		else
		{
            ModelLocator.instance.navigationManager.OpenSection(Main.BuyEnergyPopUp, new PopUpBuyEnergyScreenData());
		} 
	}

	private void BuyGem()
	{
		ShopScreen.OpenCrownsPurchase("HUD");
	}

	private void TryOpenMessageBox()
	{
		ModelLocator.instance.navigationManager.OpenSection(Main.MessageCenterPopUp);
	}
}
