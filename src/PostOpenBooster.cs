/*
 * Shows the cards from an opened booster as scrollable pages of card detail tiles over the
 * animation screen, and offers to buy the same product again. Tapping advances a page, and on the
 * last page it leaves like back. Leaving closes both this screen and the animation screen and then
 * tells the shop screen. Summon again instead buys the product, closes only this screen and
 * replays the animation screen with the new cards. The flag it sets stops both back and the shop
 * callback.
 */
using System;
using System.Collections.Generic;
using ConfigCommons;
using Commons;
using EasyGestureEngine;
using DorviLor;
using UnityEngine;
using RalvoNo;
using RalvoNo.Data;

public class PostOpenBooster : ScreenWithScrollTiles<PostOpenBoosterState, CardDetailTile, UserCard>
{
    private static readonly TimeSpan fadeDuration = TimeSpan.FromSeconds(0.3);
    private static readonly TimeSpan backDuration = TimeSpan.FromSeconds(0.3);

    public OpenBoosterScroll scroll;
    public DorviLor.Button goToNextCardButton;
    public AudioClip gachaCardFX;
    public ComponentHolder BtnSummonAgain;
    private ButtonBase _btnSummonAgain;
    private bool _summonAgainClicked;
    public ButtonBase SkipContent;

    protected override bool shouldShowTopHud{ get { return false; } }
    protected override bool shouldShowBottomHud{ get { return false; } }

    public override void Initialize()
    {
        base.Initialize();
        scroll.onScrollStart += OnScrollStart;
    }

    public override void Dispose()
    {
        scroll.onScrollStart -= OnScrollStart;
        base.Dispose();
    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(goToNextCardButton, GoToNextPageWithTap);
        _btnSummonAgain = ((ButtonComponent)BtnSummonAgain.GetComponentInstance()).Button;
        RegisterButton(_btnSummonAgain, OnSummonAgainClick);
    }

    private void GoToNextPageWithTap()
    {
        if (scroll.hasNextPage)
        {
            GoToNextPage();
        }
        else
        {
            BackClicked();
        }
    }

    protected override void UpdateNextPrevButtons()
    {
        // Prev and next appear only when there is more than one page. Each is locked when there is
        // no page in its direction.
        var hasMorePages = scroll.totalPages > 1;
        if (btnPrev != null)
        {
            btnPrev.gameObject.SetActive(hasMorePages);
            btnPrev.locked = !scroll.hasPrevPage;
        }
        if (btnNext != null)
        {
            btnNext.gameObject.SetActive(hasMorePages);
            btnNext.locked = !scroll.hasNextPage;
        }
    }

    private void OnScrollStart()
    {
        var hideFirstPage = scroll.ShouldHideFirstPage();
        ModelLocator.instance.audioManager.Play(gachaCardFX);
    }

    protected override void Opening()
    {
        base.Opening();

        ModelLocator.instance.audioManager.Play(gachaCardFX);
        // Offset by -300 on z from the animation screen's local position.
        transform.position = stateData.openBoosterScreen.transform.localPosition+new Vector3(0, 0, -300);
        var canSummonAgain = CanSummonAgain(stateData.product);
        if (canSummonAgain)
        {
            BtnSummonAgain.gameObject.SetActive(true);
            // Products costing hard currency get the btnBlue background on the summon again
            // button.
            if (stateData.product.HardCashCost > 0)
            {
                var comp = (ButtonComponent) BtnSummonAgain.GetComponentInstance();
                comp.Data.BackgroundSpriteData.SpriteId = "btnBlue";
                comp.ApplyProperties();
            }
        }
        else
        {
            BtnSummonAgain.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns true in two cases. The first is when the soft cost is positive, within the user's
    /// soft currency, and MaxTotalUserPurchases is not 1. The second is when the hard cost is
    /// positive and within the user's hard currency. Example: a soft cost of 100 with 150 soft
    /// currency and a purchase limit of 1 gives false unless the hard cost check passes. A product
    /// costing nothing in both currencies gives false.
    /// </summary>
    private bool CanSummonAgain(Product product)
    {
        var userInfo = ModelLocator.instance.UserInfo;
        bool canSummonAgain = false;
        if (product.SoftCashCost > 0 && product.SoftCashCost <= userInfo.SoftCurrency && product.MaxTotalUserPurchases!= 1)
        {
            canSummonAgain = true;
        }
        if (product.HardCashCost > 0 && product.HardCashCost <= userInfo.HardCurrency)
        {
            canSummonAgain = true;
        }
        return canSummonAgain;
    }

    protected override void BackClicked()
    {
        // Ignored once summon again was tapped. Otherwise it locks SkipContent and closes this
        // screen and the animation screen.
        if (!_summonAgainClicked)
        {
            SkipContent.locked = true;
            Close();
            stateData.openBoosterScreen.Close();
        }
    }

    protected override void GoOffState()
    {
        // The shop callback is bound before base.GoOffState and called after it, but only when
        // leaving without summon again. The summon path also closes through here and does not
        // return to the shop.
        var comeBack = new Action(stateData.shopScreen.OnOpenBoosterBack);
        base.GoOffState();
        if (!_summonAgainClicked)
        {
            comeBack();
        }
    }

    protected override void DoInAnimation()
    {
        // Out tiles are hidden during both animations and shown only once the screen is on state.
        SetOutTileVisibility(false);
        base.DoInAnimation();
    }

    protected override void DoOutAnimation()
    {
        SetOutTileVisibility(false);
        base.DoOutAnimation();
    }

    protected override void GoOnState()
    {
        base.GoOnState();
        SetOutTileVisibility(true);
    }

    protected override PostOpenBoosterState GetNewStateData()
    {
        return new PostOpenBoosterState();
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);
        var newParameters = (PostOpenBoosterData)parameters;
        stateData.cards =           newParameters.cards;
        stateData.product =         newParameters.product;
        stateData.openBoosterScreen = newParameters.openBoosterScreen;
        stateData.shopScreen = newParameters.shopScreen;
        stateData.changeBackColor = newParameters.changeBackColor;
    }

    private void OnSummonAgainClick()
    {
        _summonAgainClicked = true;
        // The button is disabled so that further taps cannot start a second purchase.
        _btnSummonAgain.buttonEnabled = false;
        CallService();
	}

    private void CallService()
    {
        ModelLocator.instance.navigationManager.OpenDefaultLoader();
        // The result arrives through PurchaseResult, which goes on to replay the animation screen.
        ModelLocator.instance.PurchaseProductService.ProductPurchase(stateData.product, PurchaseResult);
        ModelLocator.instance.navigationManager.CloseCurrentLoader();
	}

    private void PurchaseResult(PurchaseProductResult result)
    {
        GoToOpenBoosterScreen(result.SummmonedCards);
    }

    private void GoToOpenBoosterScreen(List<UserCard> summonedCards)
    {
        var newData = new OpenBoosterAnimationScreenData()
        {
            boosterToBuy    = stateData.product,
            cards           = summonedCards,
            shopScreen      = stateData.shopScreen
        };
        // This screen is closed before SummonAgain; with the flag set, GoOffState skips the shop
        // callback.
        Close();
        stateData.openBoosterScreen.SummonAgain(newData);
    }

    protected override PageScrollable<CardDetailTile, UserCard> GetScroll()
    {
        return scroll;
    }

    protected override UserCard[] GetFillData()
    {
        // Returns null when there is no state; otherwise there is one entry per card.
        return stateData != null ? stateData.cards.ToArray() : null;
    }

    protected override void InitTile(CardDetailTile tile, int row, int col){}

    protected override void FillTile(CardDetailTile tile, UserCard data)
    {
        GameObjectUtils.MoveToLayerOf(tile.gameObject, gameObject);
        tile.hasToShowRarityTitle = true;
        // The particle effect plays only for cards flagged to show as new after a booster
        // purchase.
        tile.hasToShowParticleAnimation = data.ShowAsNewWhenShowingAfterABoosterPurchase;
        tile.Fill(data, true);
    }

    protected override void ClearTile(CardDetailTile tile){}
}
