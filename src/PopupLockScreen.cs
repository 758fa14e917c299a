using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <inheritdoc />
public class PopupLockScreen : ScreenWithBack<PopupLockScreenState>
{
    /// <summary>
    /// Represents the different types of a popup
    /// 
    /// ONE_BUTTON_IMAGE, SOME_TEXT, ONE_BUTTON
    /// ONE_BUTTON_IMAGE, SOME_TEXT, ONE_BUTTON
    /// TWO_BUTTON_IMAGE, SOME_TEXT, YES_BUTTON, NO_BUTTON
    /// NO_CONNECTION, SOME_TEXT, RETRY_BUTTON
    /// ONE_BUTTON, SOME_TEXT, ONE_BUTTON
    /// TWO_BUTTONS_NOIMG, SOME_TEXT, YES_BUTTON, NO_BUTTON
    /// SELECT_DEFENSOR, SOME_TEXT, ONE_BUTTON
    /// SELL_UNIT_CONFIRM, SOME_TEXT, YES_BUTTON, NO_BUTTON
    /// PURCHASE_ERROR, Restore button on
    /// LOGOUT_FACEBOOK, SOME_TEXTS, YES_BUTTON, NO_BUTTON
    /// </summary>
    public enum PopUpType
    {
        /// <summary>
        /// Popup with text, one button and a image
        /// </summary>
        ONE_BUTTON_IMAGE,
        /// <summary>
        /// Popup with text, yes and no button and a image
        /// </summary>
        TWO_BUTTON_IMAGE,
        /// <summary>
        /// Popup with text and retry button
        /// </summary>
        NO_CONNECTION,
        /// <summary>
        /// Popup with text, one button
        /// </summary>
        ONE_BUTTON,
        /// <summary>
        /// Popup with text, yes and no button, without image
        /// </summary>
        TWO_BUTTONS_NOIMG,
        /// <summary>
        /// Popup for choosing the defensor in an attack
        /// </summary>
        SELECT_DEFENSOR,
        /// <summary>
        /// Popup to confirm if it wants to sell a unit
        /// </summary>
        SELL_UNIT_CONFIRM,
        /// <summary>
        /// Popup to communicate that the purchase has failed
        /// </summary>
        PURCHASE_ERROR,

        /// <summary>
        /// Popup to confirm quitting the application
        /// </summary>
        QUIT_APPLICATION,

        /// <summary>
        /// Popup to warn about logging out from game.
        /// </summary>
        LOGOUT_FACEBOOK
    }

    /// <summary>
    /// The retry limit we look for to fire different error popups
    /// </summary>
    private const int RETRY_LIMIT = 3;
    /// <summary>
    /// The popup in sound
    /// </summary>
    public AudioClip soundIn;
    /// <summary>
    /// The popup out sound
    /// </summary>
    public AudioClip soundOut;

    /// <summary>
    /// The close button
    /// </summary>
    public DorviLor.Button btnClose = null;
    /// <summary>
    /// The retry button
    /// </summary>
    public DorviLor.Button btnRetry = null;
    /// <summary>
    /// The no retry button
    /// </summary>
    public DorviLor.Button btnNoRetry = null;
    /// <summary>
    /// The continue on purchase error popuup button
    /// </summary>
    public DorviLor.Button btnContinuePurchaseError = null;
    /// <summary>
    /// The yes button
    /// </summary>
    public DorviLor.Button btnYes = null;
    /// <summary>
    /// The no button
    /// </summary>
    public DorviLor.Button btnNo = null;
    /// <summary>
    /// Sell-confirmation pair: yes runs yesAction and no runs noAction, the same as the generic
    /// yes/no pair.
    /// </summary>
    public DorviLor.Button btnYesSell = null;
    public DorviLor.Button btnNoSell = null;
    /// <summary>
    /// Logout pair: yes runs yesAction, but no only closes the popup and never calls noAction.
    /// </summary>
    public DorviLor.Button btnYesLogout = null;
    public DorviLor.Button btnNoLogout = null;
    /// <summary>
    /// The yes button that it has no option
    /// </summary>
    public DorviLor.Button btnOnlyYes = null;
    /// <summary>
    /// The yes button with image
    /// </summary>
    public DorviLor.Button btnYesImage = null;
    /// <summary>
    /// The yes button of the 2 buttons options
    /// </summary>
    public DorviLor.Button btnYesNoImg = null;
    /// <summary>
    /// The no button of the 2 buttons options
    /// </summary>
    public DorviLor.Button btnNoNoImg = null;
    /// <summary>
    /// Quit-confirmation pair: yes quits the application, no just closes the popup.
    /// </summary>
    public DorviLor.Button btnYesQuitApplication = null;
    public DorviLor.Button btnNoQuitApplication = null;
    /// <summary>
    /// The generic popup with 2 buttons
    /// </summary>
    public GenericPopUpTile GenericTwoButtonsNoImg = null;
    /// <summary>
    /// The generic popup with one button
    /// </summary>
    public GenericPopUpTile GenericOneButton = null;
    /// <summary>
    /// The generic popup for the select defenser in an attack
    /// </summary>
    public GenericPopUpTile SelectDefensor = null;
    /// <summary>
    /// The generic popup with 2 buttons and image
    /// </summary>
    public GenericPopUpTile GenericTwoButtons = null;
    /// <summary>
    /// The generic connection message
    /// </summary>
    public GameObject GenericConnection = null;
    /// <summary>
    /// The generic popup without image
    /// </summary>
    public GenericPopUpTile GenericNoImgOneButton = null;
    /// <summary>
    /// CheckPopUp switches on one tile for the matching PopUpType. None is switched off here, so
    /// each tile relies on starting inactive.
    /// </summary>
    public GenericPopUpTile PurchaseError = null;
    public GenericPopUpTile LogoutFacebook = null;
    public GenericPopUpTile GenericQuitApplication = null;
    /// <summary>
    /// The generic popup to notice that you have sell unit
    /// </summary>
    public GenericPopUpTile SellUnitConfirm = null;
    /// <summary>
    /// The text displaying the rewarded info
    /// </summary>
    public tk2dTextMesh txtRewardInfo = null;

    /// <summary>
    /// Model Locator
    /// </summary>
    private ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }
    private string _info;
    private string _title;
    private string _subTitle;
    /// <summary>
    /// Parameter object for opening this screen. ReadingParameters casts to it, so any other
    /// parameter type throws InvalidCastException. Fields that the chosen constructor does not set
    /// stay null, and CheckPopUp treats a null sprite or price as "nothing to show".
    /// </summary>
    public class GenericPopUpData
    {
        public PopUpType pUtype;
        public string screenId;
        public Action yesAction;
        public Action noAction;
        public string sprite;
        public string priceSellCardToShow;
        /// <summary>
        /// Only read as a Net.AbstractRequest.RequestData. Any other object becomes a null
        /// originalRequest, which keeps the quit button hidden on NO_CONNECTION and shows the
        /// loader on retry.
        /// </summary>
        public object data;
        public GenericPopUpData(string scrId, PopUpType puType, Action callbackYes, Action callbackNo, string price)
        {
            screenId = scrId;
            pUtype = puType;
            yesAction = callbackYes;
            noAction = callbackNo;
            priceSellCardToShow = price;
        }
        public GenericPopUpData(string scrId, PopUpType puType, Action callbackYes, Action callbackNo)
        {
            screenId = scrId;
            pUtype = puType;
            yesAction = callbackYes;
            noAction = callbackNo;
        }
        public GenericPopUpData(string scrId, PopUpType puType, Action callbackYes)
        {
            screenId = scrId;
            pUtype = puType;
            yesAction = callbackYes;
        }
        public GenericPopUpData(string scrId, PopUpType puType)
        {
            screenId = scrId;
            pUtype = puType;
        }
        public void SetImage(string spriteName)
        {
            sprite = spriteName;
        }
    }

    /// <summary>
    /// Reads the parameters of the popup
    /// </summary>
    /// <param name="parameters">Type of popup to instanziate</param>
    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);

        // Hard cast: parameters must be a GenericPopUpData. Null gives a NullReferenceException on
        // the next line.
        GenericPopUpData genericPopUpData = (GenericPopUpData)parameters;
        stateData.screenId = genericPopUpData.screenId;
        stateData.popUpType = genericPopUpData.pUtype;
        stateData.yesAction = genericPopUpData.yesAction;
        stateData.noAction = genericPopUpData.noAction;
        stateData.sprite = genericPopUpData.sprite;
        stateData.originalRequest = genericPopUpData.data as Net.AbstractRequest.RequestData;
        stateData.priveSellUnits = genericPopUpData.priceSellCardToShow;

        // Without a screenId, title, subTitle and info keep their empty-string defaults.
        if (stateData.screenId != null)
        {
            stateData.title = loc.localizationManager.GetText(stateData.screenId, "title");
            stateData.subTitle = loc.localizationManager.GetText(stateData.screenId, "subTitle");
            stateData.info = loc.localizationManager.GetText(stateData.screenId, "info");
        }
    }

    protected override void Opening()
    {
        base.Opening();
        // Relies on ReadingParameters having already filled stateData with the type, sprite and
        // price.
        CheckPopUp(stateData.popUpType);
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
    /// <summary>
    /// Checks the type of the popup to instanziate
    /// </summary>
    /// <param name="popUptype">The type of the popup</param>
    private void CheckPopUp(PopUpType popUptype)
    {
        // Each type activates exactly one tile. A new enum value without a case opens a popup with
        // no content.
        switch (popUptype)
        {
            case PopUpType.ONE_BUTTON:
                GenericNoImgOneButton.gameObject.SetActive(true);
                break;
            case PopUpType.TWO_BUTTON_IMAGE:
                GenericTwoButtons.gameObject.SetActive(true);
                if (stateData.sprite != null)
                {
                    GenericTwoButtons.SetImage(stateData.sprite);
                }
                break;
            case PopUpType.SELL_UNIT_CONFIRM:
                SellUnitConfirm.gameObject.SetActive(true);
                if (stateData.priveSellUnits != null)
                {
                    SellUnitConfirm.SetRewardAmount(stateData.priveSellUnits);
                    // Must run after SetRewardAmount, because the layout measures the quantity
                    // text's current renderer bounds.
                    SetPositionTextRewardSellPopupTile();
                }
                break;
            case PopUpType.NO_CONNECTION:
                // The quit button appears only once the failed request has been retried
                // RETRY_LIMIT (3) or more times. With no request attached, the player can only
                // retry.
                if (stateData.originalRequest != null && stateData.originalRequest.RetriesCount >= RETRY_LIMIT)
                {
                    btnNoRetry.Show();
                }
                else
                {
                    btnNoRetry.Hide();
                }
                GenericConnection.gameObject.SetActive(true);
                break;
            case PopUpType.ONE_BUTTON_IMAGE:
                GenericOneButton.gameObject.SetActive(true);
                if (stateData.sprite != null)
                {
                    GenericOneButton.SetImage(stateData.sprite);
                }
                break;
            case PopUpType.TWO_BUTTONS_NOIMG:
                GenericTwoButtonsNoImg.gameObject.SetActive(true);
                if (stateData.sprite != null)
                {
                    GenericOneButton.SetImage(stateData.sprite);
                }
                break;
            case PopUpType.SELECT_DEFENSOR:
                SelectDefensor.gameObject.SetActive(true);
                if (stateData.sprite != null)
                {
                    SelectDefensor.SetImage(stateData.sprite);
                }
                break;
            case PopUpType.QUIT_APPLICATION:
                GenericQuitApplication.gameObject.SetActive(true);
                break;
            case PopUpType.PURCHASE_ERROR:
                PurchaseError.gameObject.SetActive(true);
                break;
            case PopUpType.LOGOUT_FACEBOOK:
                LogoutFacebook.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Sets the position text reward sell popup tile.
    /// </summary>
    private void SetPositionTextRewardSellPopupTile()
    {
        // Centres the reward text and quantity together under the art, using world-space bounds.
        // Example: art centre x = 0, text width 1.2 and quantity width 0.8 give a total of 2.0, so
        // the text starts at -1.0 and the quantity at 0.2.
        GameObject rewardSkrineArt = SellUnitConfirm.rewardTile.gameObject;
        GameObject textReward = txtRewardInfo.gameObject;
        GameObject quantity = SellUnitConfirm.rewardTile.quantity.gameObject;
        float skrintArtWidth = rewardSkrineArt.GetComponent<tk2dSlicedSprite>().renderer.bounds.size.x;
        float textWidth = textReward.gameObject.renderer.bounds.size.x + SellUnitConfirm.rewardTile.quantity.renderer.bounds.size.x;
        float xPosition = rewardSkrineArt.transform.position.x - textWidth / 2;

        textReward.gameObject.transform.position = new Vector3(xPosition,
                                                                textReward.gameObject.transform.position.y,
                                                                textReward.gameObject.transform.position.z);

        quantity.transform.position = new Vector3(xPosition + textReward.gameObject.renderer.bounds.size.x,
                                                    quantity.transform.position.y,
                                                    quantity.transform.position.z);
    }

    /// <summary>
    /// Resets this instance.
    /// </summary>
    public override void Reset()
    {

    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnRetry, Retry);
        RegisterButton(btnNoRetry, DoNotRetry);
        RegisterButton(btnYesSell, Affirmative);
        RegisterButton(btnNoSell, Negative);
        RegisterButton(btnYes, Affirmative);
        RegisterButton(btnNo, Negative);
        RegisterButton(btnOnlyYes, NoOption);
        RegisterButton(btnYesImage, NoOption);
        RegisterButton(btnNoNoImg, NoCallbackNoImage);
        RegisterButton(btnYesNoImg, YesCallbackNoImage);
        RegisterButton(btnYesQuitApplication, QuitApplication);
        RegisterButton(btnNoQuitApplication, Close);
        RegisterButton(btnContinuePurchaseError, Close);
        RegisterButton(btnYesLogout, Affirmative);
        RegisterButton(btnNoLogout, Close);
    }

    /// <summary>
    /// Use for quit application.
    /// </summary>
    private void QuitApplication()
    {
        // automatization hook
        if (loc.UserInfo.isSuperUser && loc.UserInfo.HasCompletedMainTutorial())
        {
            Debug.Log("[AUTOMATIZATION LOG :: FINISH GUEST USER START POST TUTORIAL TEST]");
        }

        // The loader covers the screen while the application shuts down. Close still runs after
        // Application.Quit, which returns immediately and is ignored in the editor.
        ModelLocator.instance.navigationManager.OpenLoader("Loading");
        Application.Quit();
        Close();
    }

    /// <summary>
    /// Fills the dynamic texts parameters.
    /// </summary>
    /// <param name="target">Target.</param>
    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        target["info"] = stateData.info;
        target["subTitle"] = stateData.subTitle;
        target["title"] = stateData.title;
    }
    /// <summary>
    /// Retry this instance.
    /// </summary>
    private void Retry()
    {
        // Asset bundle downloads retry without the loader overlay. Any other request, or no
        // request at all, shows it.
        if (stateData.originalRequest == null || !(stateData.originalRequest.Service is DorviLor.AssetBundleDownloader))
        {
            loc.navigationManager.OpenLoader("Loading");
        }
        // The retry is deferred to GoOffState, so the request is re-sent only after the popup has
        // finished closing.
        DoClose(DoRetry);
    }
    /// <summary>
    /// Dos the retry.
    /// </summary>
    private void DoRetry()
    {
        ModelLocator.RetryLastRequest();
    }
    /// <summary>
    /// Dos the not retry.
    /// </summary>
    private void DoNotRetry()
    {
        Application.Quit();
    }
    /// <summary>
    /// Dos the close.
    /// </summary>
    /// <param name="onEnded">On ended.</param>
    private void DoClose(Action onEnded)
    {
        // GoOffState runs this action after the close. A null action just closes the popup.
        stateData.finalAction = onEnded;
        Close();
    }

    protected override void BackClicked()
    {
        // The lost-connection popup ignores back, so the player must choose retry or quit.
        if (stateData.popUpType != PopUpType.NO_CONNECTION)
        {
            Close();
        }
    }
    protected override void GoOffState()
    {
        // Runs before base.GoOffState, so the callback fires while this screen is still leaving.
        if (stateData.finalAction != null)
        {
            stateData.finalAction();
        }
        base.GoOffState();
    }
    /// <summary>
    /// Affirmative, NoOption and YesCallbackNoImage all close and then run yesAction. They differ
    /// only in which buttons are bound to them.
    /// </summary>
    private void Affirmative()
    {
        DoClose(stateData.yesAction);
    }
    private void Negative()
    {
        DoClose(stateData.noAction);
    }

    private void NoOption()
    {
        DoClose(stateData.yesAction);
    }

    private void YesCallbackNoImage()
    {
        DoClose(stateData.yesAction);
    }
    private void NoCallbackNoImage()
    {
        DoClose(stateData.noAction);
    }

    protected override PopupLockScreenState GetNewStateData()
    {
        return new PopupLockScreenState();
    }
}
/// <summary>
/// The state of the screen
/// </summary>
public class PopupLockScreenState
{
    /// <summary>
    /// Action to execute in the case of the affirmative button
    /// </summary>
    public Action yesAction;
    /// <summary>
    /// Action to execute in the case of the noutton
    /// </summary>
    public Action noAction;
    /// <summary>
    /// the text inside the popup
    /// </summary>
    public string screenId = null;
    /// <summary>
    /// the type of the popup
    /// </summary>
    public PopupLockScreen.PopUpType popUpType;
    /// <summary>
    /// the image inside the popup
    /// </summary>
    public string sprite = null;
    /// <summary>
    /// The failed request: RetriesCount decides whether NO_CONNECTION offers quit, and Service
    /// decides whether the loader is shown.
    /// </summary>
    public Net.AbstractRequest.RequestData originalRequest = null;
    /// <summary>
    /// The reward info to show.
    /// </summary>
    public string info = string.Empty;
    /// <summary>
    /// Subtitle of the screen.
    /// </summary>
    public string subTitle = string.Empty;
    /// <summary>
    /// Title of the screen.
    /// </summary>
    public string title = string.Empty;
    /// <summary>
    /// Set by DoClose and invoked from GoOffState once the popup is off.
    /// </summary>
    public Action finalAction = null;
    /// <summary>
    /// Price text for SELL_UNIT_CONFIRM. When null, the reward amount and its layout are skipped.
    /// </summary>
    public string priveSellUnits = null;
}
