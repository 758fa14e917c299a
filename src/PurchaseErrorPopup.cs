/*
 * Shows a purchase error popup whose title, text and image come from the assigned
 * PurchaseErrorType. Only the crowns error shows the get-more button, which opens the shop with
 * the crowns tab preselected. Close dismisses the popup, and OnCloseAction runs once it has fully
 * gone off. Fades defer the base animation until the screen fade finishes.
 */
using UnityEngine;
using DorviLor;
using RalvoNo;

public class PurchaseErrorPopup : RalvoNo.Section
{
    public System.Action OnCloseAction;

    public PurchaseErrorType ErrorType;
    public tk2dSprite ImgError;
    public tk2dSpriteCollectionData[] SpriteCollectionDatas;
    public ScreenTransitionManager ScreenTransitionManager;

    public AudioClip SoundIn;
    public AudioClip SoundOut;

    private ButtonComponent _btnClose;
    private LabelComponent _txtInfo;
    private LabelComponent _txtTitle;
    private ButtonComponent _btnGetMore;


    protected override void DoInAnimation()
    {
        ScreenTransitionManager.PlayFadeIn(() => base.DoInAnimation());
        ModelLocator.instance.audioManager.Play(SoundIn);
    }

    protected override void DoOutAnimation()
    {
        ScreenTransitionManager.PlayFadeOut(() => base.DoOutAnimation());
        ModelLocator.instance.audioManager.Play(SoundOut);
    }

    protected override void GoOffState()
    {
        base.GoOffState();

        if (OnCloseAction != null)
        {
            OnCloseAction();
        }
    }

    protected override void Opening()
    {
        _txtTitle.Text = ErrorType.Title;
        _txtInfo.Text = ErrorType.ErrorInfo;
        ErrorType.Sprite.SetSprite(ImgError, SpriteCollectionDatas);
        // This is a reference comparison; the private constructor means instances can only be
        // created inside PurchaseErrorType, so this matches exactly the NoCrowns object.
        _btnGetMore.gameObject.SetActive(ErrorType == PurchaseErrorType.NoCrowns);
    }

    protected override void RegisterButtons()
    {
        RegisterButton(_btnClose, Close);

        Commons.Metrics.LogEvent("GetMoreCrowns");
        RegisterButton(_btnGetMore, () => {
            // The lambda runs before the shop opens and sets its starting tab to crowns. The
            // trailing true is the value ShopScreen.Open passes for a non-popup shop.
            ModelLocator.instance.navigationManager.OpenSection<ShopScreen>(
                screen => screen.GoDirectlyToCrownsPurchase = true, true);
        });
    }

    protected override void RegisterUiComponents()
    {
    }

    protected override void SaveObjectsReferences()
    {
        _btnClose = AbstractComponent.Find<ButtonComponent>("Content/Header/BtnClose", gameObject);
        _txtTitle = AbstractComponent.Find<LabelComponent>("Content/Header/TxtTitle", gameObject);
        _txtInfo = AbstractComponent.Find<LabelComponent>("Content/Body/TxtInfo", gameObject);
        _btnGetMore = AbstractComponent.Find<ButtonComponent>("Content/Body/BtnGetMore", gameObject);
    }
}

/// <summary>
/// The private constructor limits instances to those built here: the three static fields.
/// </summary>
public class PurchaseErrorType
{
    public string Title;
    public string ErrorInfo;
    public DorviLor.SpriteData Sprite;

    public static PurchaseErrorType NoCoins = new PurchaseErrorType("NoCoins", Reward.IMG_SOFT_CURRENCY);
    public static PurchaseErrorType NoCrowns = new PurchaseErrorType("NoCrowns", Reward.IMG_HARD_CURRENCY);
    public static PurchaseErrorType Error = new PurchaseErrorType("Error", new DorviLor.SpriteData("GenericPopUp", "Warning"));

    private PurchaseErrorType(string id, DorviLor.SpriteData sprite)
    {
        // Texts are looked up once, when the type is first initialized, from keys built from the
        // id. For example, "NoCoins" gives "PurchaseErrorPopup.NoCoinsTitle" and
        // "PurchaseErrorPopup.NoCoinsInfo". The localization manager therefore has to be ready
        // before any static member is touched.
        Title = ModelLocator.instance.localizationManager.GetText("PurchaseErrorPopup." + id + "Title");
        ErrorInfo = ModelLocator.instance.localizationManager.GetText("PurchaseErrorPopup." + id + "Info");
        Sprite = sprite;
    }
}
