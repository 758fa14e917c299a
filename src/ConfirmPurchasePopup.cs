/*
 * Shows a confirmation popup for buying one Product, which must be assigned before the section
 * opens. Opening fills the info text, confirm text, title, icon and the buy button's currency look
 * from that Product. Both buttons close the popup, but cancel first clears OnConfirmAction, so
 * GoOffState runs the callback only after a buy. Fades go through the shared
 * ScreenTransitionManager.
 */
using UnityEngine;
using RalvoNo;

public class ConfirmPurchasePopup : Section
{
    public GameObject ImgItemToBuy;

    /// <summary>
    /// Invoked once the popup has fully gone off after a buy tap; the cancel and back paths set it
    /// to null first, so nothing runs for them.
    /// </summary>
    public System.Action OnConfirmAction;

    public Product Product;
    public ScreenTransitionManager ScreenTransitionManager;

    public AudioClip SoundIn;
    public AudioClip SoundOut;

    private ButtonComponent _btnBuy;
    private ButtonComponent _btnCancel;

    private LabelComponent _txtConfirmPurchase;
    private LabelComponent _txtInfo;
    private LabelComponent _txtTitle;

    protected override void DoInAnimation()
    {
        // The base in-animation is deferred to the fade's completion callback, so the section
        // animates only after the screen fade ends, while the sound starts at once.
        ScreenTransitionManager.PlayFadeIn(() => base.DoInAnimation());
        ModelLocator.instance.audioManager.Play(SoundIn);
    }

    protected override void DoOutAnimation()
    {
        ScreenTransitionManager.PlayFadeOut(() => base.DoOutAnimation());
        ModelLocator.instance.audioManager.Play(SoundOut);
    }

    protected override void RegisterButtons()
    {
        RegisterButton(_btnBuy, OnBtnBuyClick);
        RegisterButton(_btnCancel, OnBtnCancelClick);
    }

    protected override void RegisterUiComponents()
    {
    }

    protected override void Opening()
    {
        _txtInfo.Text = Product.InfoText;
        _txtConfirmPurchase.Text = Product.ConfirmPurchaseText;

        SetTitle();
        SetCoinSpriteForBuyButton(_btnBuy);
        Product.SetIconSpriteTo(ImgItemToBuy);
    }

    private void SetTitle()
    {
        // The checks are separate ifs rather than else-ifs, so when a product reports more than
        // one kind, the last match sets the title. When none matches, the label keeps whatever
        // text it already had.
        if (Product.IsSummon)
        {
            _txtTitle.Text = ModelLocator.instance.localizationManager.GetText("ConfirmPurchasePopup.TxtTitleSummon");
        }
        if (Product.IsPotion)
        {
            _txtTitle.Text = ModelLocator.instance.localizationManager.GetText("ConfirmPurchasePopup.TxtTitleItems");
        }
        if (Product.IsCrowns)
        {
            _txtTitle.Text = ModelLocator.instance.localizationManager.GetText("ConfirmPurchasePopup.TxtTitleCrowns");
        }
    }

    protected override void FillDynamicTextsParameters(System.Collections.Generic.Dictionary<string, object> target)
    {
        target["cost"] = Product.GenericCost;
    }


    protected override void GoOffState()
    {
        base.GoOffState();

        if (OnConfirmAction != null)
        {
            OnConfirmAction();
        }
    }

    protected override void OnBtnBackClicked()
    {
        OnBtnCancelClick();
    }

    protected override void SaveObjectsReferences()
    {
        _btnBuy = AbstractComponent.Find<ButtonComponent>("Content/Footer/GroupComponent/BtnBuy", gameObject);
        _btnCancel = AbstractComponent.Find<ButtonComponent>("Content/Footer/GroupComponent/BtnCancel", gameObject);
        _txtConfirmPurchase = AbstractComponent.Find<LabelComponent>("Content/Footer/TxtConfirmPurchase", gameObject);
        _txtInfo = AbstractComponent.Find<LabelComponent>("Content/Body/TxtInfo", gameObject);
        _txtTitle = AbstractComponent.Find<LabelComponent>("Content/Header/TxtTitle", gameObject);
    }

    private void OnBtnBuyClick()
    {
        Close();
    }
    private void OnBtnCancelClick()
    {
        OnConfirmAction = null;
        Close();
    }

    private void SetCoinSpriteForBuyButton(ButtonComponent button)
    {
        // Hard currency takes precedence over soft: a product with both costs above zero gets the
        // hard-currency icon on a blue background. A product with both costs at zero has its icon
        // hidden and its background left as configured. ApplyProperties then pushes the edited
        // Data to the button.
        if (Product.HardCashCost > 0)
        {
            button.Data.IconSpriteData = Reward.IMG_HARD_CURRENCY;
            button.Data.BackgroundSpriteData.SpriteId = "btnBlue";
        }
        else if (Product.SoftCashCost > 0)
        {
            button.Data.IconSpriteData = Reward.IMG_SOFT_CURRENCY;
            button.Data.BackgroundSpriteData.SpriteId = "btnGreen";
        }
        else
        {
            button.Data.HasIcon = false;
        }
        button.ApplyProperties();
    }
}
