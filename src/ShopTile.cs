/*
 * Fills a shop tile with a product's store image, a cost button coloured by currency type, a
 * discount badge, and a timer for time-limited products. FillEmpty instead shows a disabled
 * placeholder tile. A click locks the shop screen and its scroll, then opens either a purchase
 * error popup or a confirmation popup whose confirm action is CallService. Crown products are
 * bought through Net.PurchaseAPI and all other products through PurchaseProductService. The
 * results either open the booster-opening screen with the summoned cards or refresh the shop list
 * and close the loader. SaveObjectsReferences must run before Fill or FillEmpty, since both use
 * the buy button and timer it looks up.
 */
using UnityEngine;
using System.Collections.Generic;
using DorviLor;

public class ShopTile : RalvoNo.Section
{

	public RalvoNo.Button BtnTile;
	public GameObject Discount;
	public GameObject DiscountText;
	public GameObject ImgBackground;
	private ButtonComponent _btnBuy;
    private LabelComponent _txtTimer;

    Product _product;
	ShopScreen _shopScreen;
	private int _updateCount;

    public void Fill(ShopScreen shopScreen, Product product)
    {
		_shopScreen = shopScreen;
		_product = product;

		_product.SetStoreSpriteTo( ImgBackground );

		SetCoinSpriteForBuyButton( _btnBuy );
		_btnBuy.SetText( _product.GenericCost );

		// The timer's parent object is shown only for time-limited products. Its text is written
		// later by FillDynamicTextsParameters.
		_txtTimer.transform.parent.gameObject.SetActive( _product.IsTimeLimited );

		Discount.SetActive( _product.Discount > 0 );
		BtnTile.Show();
	}

	public void FillEmpty(ShopScreen shopScreen)
	{
		_shopScreen = shopScreen;
		_product = null;
		
		_btnBuy.gameObject.SetActive( false );
		_txtTimer.transform.parent.gameObject.SetActive( false );
		
		// The tile button is disabled and _product is null, because OnClick and the text refresh
		// both read _product.
		BtnTile.buttonEnabled = false;
		
		Discount.SetActive( false );
		
		ModelLocator.instance.ChangePicture( ImgBackground, "EmptyBooster", "Store", "_a" );
		
		BtnTile.Show();
	}

    protected override void FillDynamicTextsParameters(System.Collections.Generic.Dictionary<string, object> target)
    {
		// Empty tiles skip this step, so their timer text and discount parameter are never
		// written.
		if ( _product != null )
		{
			_txtTimer.Text = GetTimerText();
			target[ "discountPercent" ]	= _product.Discount;
		}
    }
	
    protected override void Opening()
    {
		Vector3 position = gameObject.transform.position;
		BoxCollider BtnTileCollider = BtnTile.hitArea.gameObject.GetComponent<BoxCollider>();

		DiscountText.transform.Rotate( 0, 0, 20 );

		// Moves the tile collider 10 units lower on z than the tile, which changes how it is
		// ordered for hit tests.
		BtnTileCollider.transform.position = new Vector3( position.x, position.y, position.z - 10 );

		BtnTile.Hide();
	}

    protected override void RegisterButtons()
    {
		RegisterButton( BtnTile, OnClick );
        RegisterButton( _btnBuy, OnClick );
	}

    protected override void RegisterUiComponents()
	{
	}


    protected override void SaveObjectsReferences()
    {
        _btnBuy = RalvoNo.AbstractComponent.Find<ButtonComponent>("BtnTile/BtnBuy", gameObject);
        _txtTimer = RalvoNo.AbstractComponent.Find<LabelComponent>("BtnTile/Timer", gameObject);
    }

	private void OnClick()
	{
		ModelLocator.instance.tutorialManager.ListenEvent( "boosterClicked" );
		
		_shopScreen.SetInteractivity( false );
		_shopScreen.Scroll.SetInteractivity( false );

		// A null result means the product can be bought. Any other value is passed to the error
		// popup, which is opened without a close action.
		PurchaseErrorType purchaseError = _product.CanBeBought();
		if ( purchaseError != null )
		{
			ShowPurchaseErrorPopup( purchaseError , null );
		} else 
		{
			// The setup callback gives the popup the product and sets CallService as the action to
			// run when the purchase is confirmed.
			ModelLocator.instance.navigationManager.OpenSection<ConfirmPurchasePopup>( (popup) => {
				ModelLocator.instance.tutorialManager.ListenEvent( "openSection" );
				popup.Product = _product;
				popup.OnConfirmAction = CallService;
			}, false);
		}
	}

	
	private void CallService()
	{
		ModelLocator modelLocator = ModelLocator.instance;

		modelLocator.navigationManager.OpenDefaultLoader();
		modelLocator.tutorialManager.ListenEvent( "buyBooster" );


		// Crown purchases pass the IDs of every crown product in the catalogue, including this
		// one, as the IDs to consume alongside the purchased ID.
		if ( _product.IsCrowns )
		{
			var idsToConsume = new List<string>();
			foreach ( Product crownProduct in modelLocator.Products.GetAll() )
			{
				if ( crownProduct.IsCrowns )
					idsToConsume.Add( crownProduct.Id );
			}

			Net.PurchaseAPI.Purchase( _product.Id, idsToConsume.ToArray(), new Net.SharedObject(), this.GoogleIAPResult );
		}
		else
		{
			modelLocator.PurchaseProductService.ProductPurchase( _product, PurchaseResult );
		}
	}

	
	/// <summary>
	/// On failure, the error popup is opened with CloseLoaderAndRefreshProductList as its close
	/// action. On success, that method runs at once.
	/// </summary>
	private void GoogleIAPResult(string productId, Net.SharedObject output, System.Exception problems)
	{
		if ( problems != null )
		{
			ShowPurchaseErrorPopup( PurchaseErrorType.Error, CloseLoaderAndRefreshProductList );
		}
		else
		{
			CloseLoaderAndRefreshProductList();
		}
	}

	/// <summary>
	/// When the result is a summon, the summoned cards go to the booster-opening screen. Otherwise
	/// the loader closes and the product list refreshes.
	/// </summary>
	private void PurchaseResult( PurchaseProductResult result ) 
	{
		if ( !result.ProductWasPurchased )
		{
			ShowPurchaseErrorPopup( PurchaseErrorType.Error , CloseLoaderAndRefreshProductList );
		}

		if ( result.IsSummon )
		{
			GoToOpenBoosterScreen( result.SummmonedCards );
		}
		else 
		{
			CloseLoaderAndRefreshProductList();
		}
	}

	
	private void CloseLoaderAndRefreshProductList() 
	{
		_shopScreen.RefreshProductList();
		ModelLocator.instance.navigationManager.CloseCurrentLoader();
	}
	
	private void GoToOpenBoosterScreen( List<UserCard> summonedCards )
	{
		CallMetric("shop.buyBooster");

		OpenBoosterAnimationScreenData data = new OpenBoosterAnimationScreenData();
		data.boosterToBuy = _product;
		data.cards = summonedCards;
		data.shopScreen = _shopScreen;

		ModelLocator.instance.navigationManager.OpenSection( Main.OpenBooster, data );
	}

	private void Update()
	{
		// The first call refreshes at once, because _updateCount is 0 and the increment is
		// skipped. After that the count restarts at 1 and is tested before each increment, so a
		// refresh runs every 41st call and the timer text stays current.
		if ( _updateCount == 0 || _updateCount++ > 40 )
		{
			ForceUpdateTexts();
			_updateCount = 1;
		}
	}

	private static void ShowPurchaseErrorPopup( PurchaseErrorType errorType, System.Action onCloseAction )
	{
		ModelLocator.instance.navigationManager.OpenSection<PurchaseErrorPopup>( (popup) => {
			popup.OnCloseAction = onCloseAction;
			popup.ErrorType = errorType;
		}, false );
	}

	private void CallMetric( string eventName ) 
	{

		ModelLocator.instance.MetricEvent( eventName,
		                                  "id", _product.Id,
		                                  "name", _product.Name,
		                                  "referral", _shopScreen.OpenShopMetricName,
		                                  "clientLvl", ModelLocator.instance.UserInfo.ClientLevel);
	}

	/// <summary>
	/// Hard-currency cost takes precedence: a product with both costs gets the hard-currency icon
	/// on a blue background. A product with only a soft cost gets the soft icon on green. A product
	/// with neither cost loses the icon.
	/// </summary>
	private void SetCoinSpriteForBuyButton (ButtonComponent button)
	{
		if (_product.HardCashCost > 0)
		{
			button.Data.IconSpriteData = Reward.IMG_HARD_CURRENCY;
			button.Data.BackgroundSpriteData.SpriteId = "btnBlue";
		} else {
			if (_product.SoftCashCost > 0)
			{
				button.Data.IconSpriteData = Reward.IMG_SOFT_CURRENCY;
				button.Data.BackgroundSpriteData.SpriteId = "btnGreen";
			} else {
				button.Data.HasIcon = false;
			}
		}

		button.ApplyProperties();
	}

	private string GetTimerText() 
	{
		// The end timestamp is a server time in milliseconds. Once the remaining span is zero or
		// negative, the localized "Expired" text is shown instead of a countdown.
		System.TimeSpan remainingTime = Commons.TimeUtils.TimeSpanForServerMillisTime( _product.EndTimestamp );

		if( remainingTime.TotalMilliseconds <= 0 )
			return ModelLocator.instance.localizationManager.GetText("ShopTile.Expired");
		
		return ModelLocator.instance.localizationManager
			.GetText("ShopTile.TimerLeft")
				.Replace("{time}", Commons.TimeUtils.ConvertTimeSpanToString(remainingTime));
	}
}
