/*
 * Runs the shop: the summon, items and crowns tabs each rebuild a horizontal scroll of product
 * tiles from a list delegate, and the active tab is shown by its locked state. Every static Open
 * overload ends in one that sets fields through the navigation manager before the section opens.
 * Opening reads those fields to pick the starting tab, show popup-only elements and grey out the
 * non-crown tabs. Back closes a popup shop but goes to the main landing screen otherwise. During a
 * tutorial the fore camera depth is raised and scrolling is turned off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalvoNo;

public class ShopScreen : RalvoNo.Section
{
    public const string METRIC_GET_MORE_COLLECTION = "GetMoreCollection";
    public const string METRIC_GET_MORE_SELECTION = "GetMoreSelection";
    public const string METRIC_SHOP = "Shop";
    public const string METRIC_LOSE_BATTLE = "EstimuloPerdio";
    public const string METRIC_EVOLUTION_LIMIT = "SinCartasEvolucion";
    public const string METRIC_PRE_BATTLE = "PreviewEnemigos";

    public BoxCollider TilesCollider;
    public string OpenShopMetricName;
    public GameObject[] PopupElements;

    // Indica si se abre la screen directamente en la seccion de purchase de Crowns
    public bool GoDirectlyToCrownsPurchase;
    // Indica si la Screen se abre como popup (evento Back lo cierra) o section (lleva a la pantalla principal)
    private bool _isPopup;
    /// <summary>
    /// When true, Opening greys out and locks the summon and items tabs.
    /// </summary>
    private bool _disableNonCrownPurchaseButtons;
    private bool _disableScroll;

    private Action _onCloseScreen;
    /// <summary>
    /// Keeps the last list delegate, so RefreshProductList can rebuild the current tab with fresh
    /// data.
    /// </summary>
    private Func<List<Product>> _getCurrentProductsList;

    private ScrollablePanel _scroll;
    public ScrollablePanel Scroll { get { return _scroll; } }

    private ButtonComponent _btnSummon;
    private ButtonComponent _btnCrowns;
    private ButtonComponent _btnItems;
    private ButtonComponent _btnClose;

    private LabelComponent _lblSummon;
    private LabelComponent _lblCrowns;
    private LabelComponent _lblItems;
    private tk2dCamera _foreCamera;
    /// <summary>
    /// Fore camera depth saved by Opening during a tutorial, so GoOffState can put it back.
    /// </summary>
    private float _lastDepth;

    public static void OpenCrownsPurchaseFromInGame(string openShopMetricName, Action onCloseScreen = null)
    {
        Open(openShopMetricName, onCloseScreen, true, true);
    }

    public static void OpenCrownsPurchase(string openShopMetricName, Action onCloseScreen = null)
    {
        Open(openShopMetricName, onCloseScreen, true, false);
    }

    public static void Open(string openShopMetricName, Action onCloseScreen, bool goDirectlyToCrownsPurchase, bool isPopup)
    {
        // Crowns-only mode also locks the other tabs: disableNonCrownPurchaseButtons takes the
        // value of goDirectlyToCrownsPurchase. As a result, OpenCrownsPurchase opens on crowns
        // with summon and items greyed out.
        Open(openShopMetricName, onCloseScreen, goDirectlyToCrownsPurchase, isPopup, goDirectlyToCrownsPurchase);
    }

    public static void Open(string openShopMetricName, Action onCloseScreen, bool goDirectlyToCrownsPurchase, bool isPopup, bool disableNonCrownPurchaseButtons)
    {
        Open(openShopMetricName, onCloseScreen, goDirectlyToCrownsPurchase, isPopup, disableNonCrownPurchaseButtons, false);
    }
    
    public static void Open(string openShopMetricName, Action onCloseScreen, bool goDirectlyToCrownsPurchase, bool isPopup, bool disableNonCrownPurchaseButtons, bool disableScroll)
    {
        // The lambda fills the fields before the section opens, which Opening relies on. The last
        // argument is !isPopup, so a popup shop passes false and a full section passes true.
        ModelLocator.instance.navigationManager.OpenSection<ShopScreen>(shopScreen =>
        {
            shopScreen.OpenShopMetricName = openShopMetricName;
            shopScreen._onCloseScreen = onCloseScreen;
            shopScreen.GoDirectlyToCrownsPurchase = goDirectlyToCrownsPurchase;
            shopScreen._isPopup = isPopup;
            shopScreen._disableNonCrownPurchaseButtons = disableNonCrownPurchaseButtons;
            shopScreen._disableScroll = disableScroll;
        }, !isPopup);
    }

    public void RefreshProductList()
    {
        ShowProducts(_getCurrentProductsList);
    }

    public override void SetInteractivity(bool _enabled)
    {
        base.SetInteractivity(_enabled);
        ModelLocator.instance.topHUD.SetInteractivity(_enabled);
        ModelLocator.instance.bottomHUD.SetInteractivity(_enabled);
    }

    public void ShopTopAndBottomBar(bool value)
    {
        // The bars are shown only for a non-popup shop that asks for them; every other case hides
        // both. The upgrade-account button is disabled either way.
        if (!_isPopup && value)
        {
            ModelLocator.instance.topHUD.SetActive(true);
            ModelLocator.instance.bottomHUD.SetActive(true);
        }
        else
        {
            ModelLocator.instance.topHUD.SetActive(false);
            ModelLocator.instance.bottomHUD.SetActive(false);
        }
        ModelLocator.instance.topHUD.topBarComponent.Data.CanShowUpgradeAccountButton = false;
    }

    public void OnOpenBoosterBack()
    {
        RefreshProductList();
        ModelLocator.instance.bottomHUD.SetActive(true);
        ModelLocator.instance.topHUD.SetActive(true);

        if (ModelLocator.instance.tutorialManager.isDoingTutorial){
            ShowTutorial();
        }
    }

    private void ShowTutorial()
    {
        ModelLocator.instance.tutorialManager.UpdateScreenZ(ModelLocator.instance.topHUD);
        ModelLocator.instance.tutorialManager.ListenEvent("enterToPortal");
    }

    protected override void GoOnState()
    {
        base.GoOnState();
        
        CallMetric(METRIC_SHOP);
        ShopTopAndBottomBar(true);
        ModelLocator.instance.tutorialManager.ListenEvent("enterToPortal");
    }

    protected override void GoOffState()
    {
        base.GoOffState();

        if (_onCloseScreen != null)
        {
            _onCloseScreen();
            if (ModelLocator.instance.tutorialManager.isDoingTutorial){
                _foreCamera.camera.depth = _lastDepth;
            }
        }
    }

    protected override void Opening()
    {
        var loc = ModelLocator.instance;
        if (loc.tutorialManager.isDoingTutorial){
            // The camera is found by its hierarchy path. Its depth is forced to 4, so it renders
            // after any camera with a lower depth.
            _foreCamera = GameObject.Find("tk2dCamera/tk2dCameraFore").GetComponent<tk2dCamera>();
            _lastDepth = _foreCamera.camera.depth;
            _foreCamera.camera.depth = 4;
        }

        loc.ShowTopAndBottomBar(this);
        loc.bottomHUD.InsideStore();
        foreach (GameObject element in PopupElements)
        {
            element.gameObject.SetActive(_isPopup);
        }
        // Picking a tab here also builds the first product list.
        if (GoDirectlyToCrownsPurchase)
        {
            OnBtnCrownsClick();
        }
        else
        {
            OnBtnBoostersClick();
        }

        // This must run after the tab is chosen, because SetPressedButton rewrites the locked flag
        // of every registered button and would undo an earlier lock.
        if (_disableNonCrownPurchaseButtons)
        {
            LockButtonWithGreyColor(_btnSummon);
            LockButtonWithGreyColor(_btnItems);
        }
    }

    protected override void RegisterButtons()
    {
        RegisterButton(_btnSummon, OnBtnBoostersClick);
        RegisterButton(_btnItems, OnBtnItemsClick);
        RegisterButton(_btnCrowns, OnBtnCrownsClick);
        RegisterButton(_btnClose, OnBtnBackClicked);
    }

    protected override void RegisterUiComponents()
    {
        if (!ModelLocator.instance.tutorialManager.isDoingTutorial){
            // The scroll is registered through a getter because ShowProducts replaces _scroll on
            // each tab change, so the current panel is read each time it is needed.
            RegisterUiInteractiveComponent(() => _scroll);
        }
    }

    protected override void SaveObjectsReferences()
    {
        _btnClose = AbstractComponent.Find<ButtonComponent>("HeaderPopup/BtnClose", gameObject);
        _btnSummon = AbstractComponent.Find<ButtonComponent>("Body/BtnSummon", gameObject);
        _btnItems = AbstractComponent.Find<ButtonComponent>("Body/BtnItems", gameObject);
        _btnCrowns = AbstractComponent.Find<ButtonComponent>("Body/BtnCrowns", gameObject);
        _lblSummon = AbstractComponent.Find<LabelComponent>("Body/legalLabels/legalSummon", gameObject);
        _lblCrowns = AbstractComponent.Find<LabelComponent>("Body/legalLabels/legalItem", gameObject);
        _lblItems = AbstractComponent.Find<LabelComponent>("Body/legalLabels/legalCrowns", gameObject);
    }

    private void CallMetric(string eventName)
    {
        ModelLocator.instance.MetricEvent(eventName, new object[] {
            "referral", OpenShopMetricName,
            "clientLvl", ModelLocator.instance.UserInfo.ClientLevel
        });
    }

    private void ShowProducts(Func<List<Product>> getProductsDelegate)
    {
        if (_scroll != null)
        {
            // The previous panel is disposed before its replacement is built.
            _scroll.Dispose();
        }

        _getCurrentProductsList = getProductsDelegate;
        List<Product> products = getProductsDelegate();
        // The list is reversed in place, so tiles appear in the opposite order to the delegate's
        // list.
        products.Reverse();

        TileData tileData = TileData.TileDataBuilder.New()
                .WithMinimumWidth(240)
                .WithMinimumHeight(345)
                .Build();

        TilesContainer<ShopTile> tilesContainer = TilesContainer<ShopTile>.TilesContainerBuilder.New()
                .WithDefaultTileData(tileData)
                .WithItemsPerRow(1000)
                .Build();

        // Pads the row with empty tiles up to four. With 1 product, three empty tiles come first
        // and then the product tile, giving 4. With 4 or more products, no padding is added.
        for(int i = products.Count; i < 4; i++){
            tilesContainer.AddNewTile(tile => {
                tile.FillEmpty(this);
            });
        }

        tilesContainer.AddNewTiles(products, (tile, product) =>
        {
            tile.Fill(this, product);
        }, tileData);

        _scroll = ScrollBuilder.New(this)
            .WithOrientation(ScrollOrientation.Horizontal)
            .WithCameraMask(TilesCollider)
            .WithPositionOffsetY(-80)
            .BuildScrollablePanel(tilesContainer);
        // Scrolling is turned off when the caller asked for it or a tutorial is running.
        _scroll.EnableScroll = !_disableScroll && !ModelLocator.instance.tutorialManager.isDoingTutorial;
    }

    protected override void OnBtnBackClicked()
    {
        if (_isPopup)
        {
            Close();
        }
        else
        {
            ModelLocator.instance.navigationManager.OpenSection<MainLandingScreen>(true);
        }
    }

    private void ActiveLegalLabel(){
        // Each label follows its button's locked state; right after SetPressedButton, that shows
        // only the active tab's label.
        _lblSummon.gameObject.SetActive(_btnSummon.Button.locked);
        _lblItems.gameObject.SetActive(_btnItems.Button.locked);
        _lblCrowns.gameObject.SetActive(_btnCrowns.Button.locked);

    }

    private void OnBtnBoostersClick()
    {
        SetPressedButton(_btnSummon);
        ShowProducts(() => Product.SummonArticles);
        ActiveLegalLabel();
    }

    private void OnBtnItemsClick()
    {
        SetPressedButton(_btnItems);
        ShowProducts(() => Product.PotionArticles);
        ActiveLegalLabel();
    }

    private void OnBtnCrownsClick()
    {
        SetPressedButton(_btnCrowns);
        ShowProducts(() => Product.CrownArticles);
        ActiveLegalLabel();
    }

    private void SetPressedButton(ButtonComponent pressedButton)
    {
        // Every registered button is compared, including close. Only the pressed tab ends up
        // locked, and the rest are unlocked.
        foreach (DorviLor.ButtonBase button in RegisteredButtons)
        {
            button.locked = button == pressedButton.Button;
        }
    }

    private void LockButtonWithGreyColor(ButtonComponent button)
    {
        // Uses the same locked flag as the active tab, but with a grey locked background.
        button.Data.BackgroundLockedSpriteData.SpriteId = "btnGrey";
        button.Button.locked = true;
    }

}

public class ShopScreenData
{
}
