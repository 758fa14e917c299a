/*
 * Offers to resurrect after a lost battle for a hard-currency cost. Yes buys the resurrection
 * through the purchase service, or opens the crown shop first when the balance is short; No or
 * back declines. Either way the chosen callback is stored and run from GoOffState once the screen
 * closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class ResurrectScreen : ScreenWithBack<ResurrectionScreenState>
{
    public class ResurrectionData
    {
        public int resurrectionCost;
        public System.Action actionYes;
        public System.Action actionNo;
        public UserCard[] playerCards;
    }
    
    public DorviLor.Button btnYes;
    public DorviLor.Button btnNo;
    public AudioClip soundIn;
    public AudioClip soundOut;
    public GameObject rewardTilePrefab;
    public Transform rewardPos;
    public GameObject iconGems;
    public GameObject iconCrown;

    private List<GameObject> _rewards = new List<GameObject>();

    protected override void DoInAnimation () {
        base.DoInAnimation();
        if (soundIn != null) {
            _audioManager.Play(soundIn);
        }
    }
    
    protected override void DoOutAnimation () {
        base.DoOutAnimation();
        if (soundOut != null) {
            _audioManager.Play(soundOut);
        }
    }

    private ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }

    public override void Reset()
    {

    }

    protected override void BackClicked()
    {
        ContinueLoseFlow();
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);

        // Parameters must be ResurrectionData; its fields are copied into the state used by the
        // buttons and the closing step.
        ResurrectionData data = (ResurrectionData)parameters; 

        stateData.resurrectionCost = data.resurrectionCost;
        stateData.actionYes = data.actionYes;
        stateData.actionNo = data.actionNo;
        stateData.playerCards = data.playerCards;
    }
    
    protected override void Opening() {
        base.Opening();
        iconCrown.SetActive(true);
        iconGems.SetActive(false);
        loc.appBackground.SetActive(true);
    }

    protected override void FillDynamicTextsParameters (System.Collections.Generic.Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters (target);
        target ["cost"] = stateData.resurrectionCost.ToString();
        // AfterPopUpClose refreshes these texts, so the balances shown change after a purchase
        // popup closes.
        target ["coins"] = loc.UserInfo.SoftCurrency;
        target ["gems"] = loc.UserInfo.HardCurrency;
    }

    public override void AfterPopUpClose ()
    {
        base.AfterPopUpClose ();
        ForceUpdateTexts();
    }

    protected override void RegisterButtons ()
    {
        base.RegisterButtons ();
        RegisterButton (btnYes, TestBuy);
        RegisterButton (btnNo, ContinueLoseFlow);
    }

    private void BuyGem() {
        gameObject.SetActive(false);
        // The screen is hidden while the shop is open and shown again by the shop's callback; yes
        // must then be pressed again.
        ShopScreen.OpenCrownsPurchaseFromInGame("Resurrect", () => gameObject.SetActive(true));
    }

    private void TestBuy() {
        // Example: a cost of 10 with 7 gems opens the shop; 10 or more gems resurrects directly.
        if (loc.UserInfo.HardCurrency < stateData.resurrectionCost) {
            BuyGem();
        } else {
            loc.navigationManager.OpenLoader("Loading");
            // The loader stays open until ResurrectionCallback closes it and leaves with
            // actionYes.
            loc.PurchaseProductService.Resurrect(stateData.playerCards, ResurrectionCallback);
        }   
    }

    private void ResurrectionCallback() {
        loc.navigationManager.CloseCurrentLoader();
        DoClose(stateData.actionYes);
    }

    private void ContinueLoseFlow() {
       DoClose(stateData.actionNo);
    }
    
    private void DoClose(System.Action onEnded) {
        stateData.finalAction = onEnded;
        Close();
    }

    protected override void GoOffState ()
    {
        loc.appBackground.SetActive(false);

        // The stored callback runs after the background is hidden and before the base closing
        // step; closing without DoClose leaves it null and nothing runs.
        if(stateData.finalAction != null)
            stateData.finalAction();

        base.GoOffState ();
    }

    protected override ResurrectionScreenState GetNewStateData()
    {
        return new ResurrectionScreenState();
    }
}
