/*
 * Offers to resurrect in a single-player game in exchange for hard currency. Opening sets the pay
 * button's price from ResurrectCost, adds a small reward view under Rewards for each reward of the
 * current game, and lays them out horizontally. Paying with enough currency calls the purchase
 * service behind a loader; otherwise the crowns shop opens. The caller must set Resurrect,
 * NoResurrect and SinglePlayerGame. Leaving without a successful resurrection calls NoResurrect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalvoNo;

public class ResurrectPopup : Section
{
    public ButtonComponent BtnPay;
    public GameObject Content;
    public GameObject Rewards;

    public Action Resurrect;
    public Action NoResurrect;
    public SinglePlayerGameData SinglePlayerGame;
    private bool _resurrect;


    protected override void RegisterButtons()
    {
        RegisterButton(BtnPay, CheckIfCanResurrectOrMustBuy);
    }

    protected override void Opening()
    {
        BtnPay.Data.IconSpriteData = Reward.IMG_HARD_CURRENCY;
        BtnPay.Data.TextTwo = ModelLocator.instance.ResurrectCost.ToString();
        BtnPay.ApplyProperties();

        foreach (var reward in SinglePlayerGame._rewards)
        {
            GameObject rewardGo = new GameObject("Reward");
            rewardGo.transform.parent = Rewards.transform;
            rewardGo.transform.localPosition = Vector3.zero;

            ComponentHolder component = ComponentHolder.CreateComponentAt<RewardLittleComponent>(rewardGo);
            RewardLittleComponent rewardComponent = (RewardLittleComponent)component.GetComponentInstance();
            // Each reward view is enlarged and gets its quantity text offset before the group lays
            // the views out.
            rewardComponent.Data.Scale = 1.25f;
            rewardComponent.Data.TextPosition = new Vector2(-12, -19);
            rewardComponent.Reward = reward;
        }

        ComponentHolder groupComponent = ComponentHolder.CreateComponentAt<GroupComponent>(Rewards);
        GroupComponent groupComponentInstance = (GroupComponent)groupComponent.GetComponentInstance();
        groupComponentInstance.Data.Anchor = TextAnchor.MiddleCenter;
        groupComponentInstance.Data.ContentLayout = ContentLayout.Horizontal;
        groupComponentInstance.Data.ContentInnerPadding = 15;
        groupComponentInstance.LocateComponents();
    }

    protected override void SaveObjectsReferences()
    {
        BtnPay = AbstractComponent.Find<ButtonComponent>("Content/BtnPay", gameObject);
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
    }

    void CheckIfCanResurrectOrMustBuy()
    {
        // Example: with 3 currency and a cost of 5, the shop opens; with exactly 5, the purchase
        // proceeds.
        if (ModelLocator.instance.UserInfo.HardCurrency < ModelLocator.instance.ResurrectCost)
        {
            BuyGem();
        }
        else
        {
            ModelLocator.instance.navigationManager.OpenLoader("Loading");
            ModelLocator.instance.PurchaseProductService.Resurrect(SinglePlayerGame.playerCards, ResurrectionCallback);
        }
    }

    private void ResurrectionCallback()
    {
        ModelLocator.instance.navigationManager.CloseCurrentLoader();

        // Set before Close, so GoOffState sees a completed resurrection and skips NoResurrect.
        _resurrect = true;
        Close();
        Resurrect();
    }

    protected override void GoOffState()
    {
        base.GoOffState();
        ModelLocator.instance.appBackground.SetActive(false);

        if (!_resurrect)
        {
            // Any exit without the purchase callback having run reports that no resurrection
            // happened.
            NoResurrect();
        }
    }

    void BuyGem()
    {
        ShopScreen.OpenCrownsPurchaseFromInGame("Resurrect");
    }
}
