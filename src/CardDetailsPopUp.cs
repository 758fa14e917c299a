/*
 * Shows one card's details in a popup, either as an owned card (UserCard) with fuse and sell
 * buttons or as a plain Card with the button group hidden and Message shown instead.
 * SaveObjectsReferences finds the child components by path. Opening then fills the detail
 * component, locks buttons and writes the sell price. Opening reads Card, UserCard, Message and
 * UserCardIsInTeam, so the opener must set them first. Selling may pass through ConfirmSellPopUp,
 * then calls the purchase service, and on completion runs OnCallBack and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalvoNo;

public class CardDetailsPopUp : Section
{
    public Card Card;
    public UserCard UserCard;
    public string Message;

    PopupComponent _popUp;
    LabelComponent _labelHowToObtain;
    CardDetailComponent _cardDetailComponent;
    ComponentHolder _groupComponent;
    ButtonComponent _btnFuse;
    ButtonComponent _btnSell;
    public PopupPicCardScreen.SortMode sortMode;
    public SinglePlayerGameData battleData;
    public GameObject detailsPH;
    private DorviLor.SectionDefinition _detailsDisplayerDef;
    private CardDetailTile _detailsDisplayer;

    public Action OnCallBack;
    public bool UserCardIsInTeam;

    protected override void RegisterButtons()
    {
        RegisterButton(_btnFuse, OnBtnFuseClick);
        RegisterButton(_btnSell, OnBtnSellClick);
    }

    protected override void Opening()
    {
        ShowCard();

        if (UserCard != null)
        {
            _labelHowToObtain.gameObject.SetActive(false);

            // Fuse is locked for a card at or above its max level, and nothing in this class
            // unlocks it again.
            if (UserCard.Level >= UserCard.Card.MaxLevel)
            {
                _btnFuse.Button.locked = true;
            }

            // The price is asked for a one-element list built the same way as the list DoSell
            // sends to Sell.
            var purchaseList = new List<UserCard>();
            purchaseList.Add(UserCard);
            _btnSell.Data.TextTwo = ModelLocator.instance.PurchaseProductService.SellPrice(purchaseList).ToString();
            _btnSell.ApplyProperties();

            // Cards in the team stay priced but cannot be sold; the lock is applied after the
            // label text is set.
            if (UserCardIsInTeam)
            {
                _btnSell.Button.locked = true;
            }
        }
        else
        {
            // Card-only mode: no fuse or sell actions, only the text explaining how to obtain the
            // card.
            _groupComponent.gameObject.SetActive(false);
            _labelHowToObtain.Text = Message;
        }

        if (ModelLocator.instance.tutorialManager.isDoingTutorial)
        {
            ModelLocator.instance.tutorialManager.UpdateScreenZ(this);
        }
    }

    protected override void SaveObjectsReferences()
    {
        _popUp = AbstractComponent.Find<PopupComponent>("Content/PopUp", gameObject);
        _labelHowToObtain = AbstractComponent.Find<LabelComponent>("Content/LabelHowToObtain", gameObject);
        _cardDetailComponent = AbstractComponent.Find<CardDetailComponent>("Content/CardDetailComponent", gameObject);
        _groupComponent = AbstractComponent.Find<ComponentHolder>("Content/GroupComponent", gameObject);
        _btnFuse = AbstractComponent.Find<ButtonComponent>("Content/GroupComponent/BtnFuse", gameObject);
        _btnSell = AbstractComponent.Find<ButtonComponent>("Content/GroupComponent/BtnSell", gameObject);
    }

    private void ShowCard()
    {
        if (UserCard != null)
        {
            _cardDetailComponent.SetUserCard(UserCard);
        }
        else
        {
            _cardDetailComponent.SetCard(Card);
        }

        // The detail component's own buttons are registered through this section's RegisterButton.
        _cardDetailComponent.RegisterButtons(RegisterButton);
    }

    void OnBtnFuseClick()
    {
        ModelLocator.instance.tutorialManager.ListenEvent("fuseClicked");
        ModelLocator.instance.navigationManager.OpenSection<FuseUnitsScreen>(fuseUnitsScreen =>
        {
            fuseUnitsScreen.BaseUserCard = UserCard;
        }, false, null);
    }

    void OnBtnSellClick()
    {
        // Cards with three or more stars go through ConfirmSellPopUp, which calls DoSell on
        // confirm; a two-star card, for example, is sold at once.
        if (UserCard.Card.Rarity.GetStarsCount() >= 3)
        {
            ModelLocator.instance.navigationManager.OpenSection<ConfirmSellPopUp>(
                sellPopUp => sellPopUp.OnCallBack = DoSell, false, null);
        }
        else
        {
            DoSell();
        }
    }

    void DoSell()
    {
        // The loader stays open during the asynchronous sale and is closed in SellEnded.
        ModelLocator.instance.navigationManager.OpenLoader("Loading");
        var purchaseList = new List<UserCard>();
        purchaseList.Add(UserCard);
        ModelLocator.instance.PurchaseProductService.Sell(purchaseList, SellEnded);
    }

    private void SellEnded()
    {
        // The notification manager gets the card count as it stands after the sale.
        ModelLocator.instance.notificationManager.SetPrevStateCards(ModelLocator.instance.UserInfo.Cards.Count);
        ModelLocator.instance.navigationManager.CloseCurrentLoader();
        // OnCallBack is called without a null check, so the opener must set it whenever selling is
        // possible.
        OnCallBack();
        Close();
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
    }
}
