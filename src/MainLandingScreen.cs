/*
 * Drives the main hub screen. On opening it shows the top and bottom bars and picks the event or
 * no-event art, depending on whether a current event exists. It also places the user's deck cards
 * on up to five character pedestals. On entering its state it fills the ticker, mirrors some
 * pedestals and starts the fusion tutorial when due. It then either shows a delayed force-update
 * popup or tries the daily reward. Buttons open the world map, the shop, the current event's
 * landing screen and the fan page.
 */
using UnityEngine;
using System;
using IxvoDex.Commons;
using RalvoNo;

public class MainLandingScreen : Section
{
    private const int A_DAY_IN_SECONDS = 86400;
    private const int MAX_CHARACTERS = 5;

    /// <summary>
    /// Static, so it outlives each opening of the screen. It holds the day numbers already checked
    /// for a daily reward during this app run and is cleared once a reward is shown.
    /// </summary>
    private static readonly System.Collections.Generic.List<int> DaysCheckedForDailyRewards = new System.Collections.Generic.List<int>();

    public DorviLor.ButtonBase EventCollider;
    public DorviLor.ButtonBase MapCollider;
    public DorviLor.ButtonBase PvpCollider;
    public DorviLor.ButtonBase ShopCollider;

    public GameObject Facebook;

    private CharacterPedestalComponent[] _allcharacters;

    private AssetBundleComponent _eventAssetBundle;
    private GameEvent _gameEvent;

    private AssetBundleComponent _noEventAssetBundle;

    private TickerComponent _tickerComponent;

    private ButtonComponent _btnFace;
    
    protected override void GoOnState()
    {
        base.GoOnState();

        // FILL TICKER
        var texts = ModelLocator.instance.TickerTexts.GetAll().Transform(tickerText => tickerText.Text);
        _tickerComponent.SetTexts(texts, 5f, Fonts.AllerDisplay);

        Vector3 reversed = new Vector3(-1, 1, 1);

        // Pedestals 1, 3 and 4 are mirrored on X by the negative scale, while 0 and 2 keep their
        // normal orientation.
        _allcharacters[0].transform.localScale = Vector3.one;
        _allcharacters[1].transform.localScale = reversed;
        _allcharacters[2].transform.localScale = Vector3.one;
        _allcharacters[3].transform.localScale = reversed;
        _allcharacters[4].transform.localScale = reversed;

        var modelLocator = ModelLocator.instance;

        if (!modelLocator.UserInfo.HasCompletedFusionTutorial() && modelLocator.UserInfo.HasWonLocation("loc1"))
        {
            ShowFusionTutorial();
        }

        if (modelLocator.UserInfo.HasCompletedMainTutorial() && modelLocator.UserInfo.HasCompletedFusionTutorial() && modelLocator.UserInfo.ShowForceUpdate())
        {
            // The popup opens half a second later. On this path the daily reward is not tried.
            MonoBehaviourUtils.ExecuteDelayedAction(() =>
            {
                modelLocator.navigationManager.OpenSection(Main.ForceUpdatePopUp);
            }, 0.5f);
        }
        else if (!modelLocator.tutorialManager.isDoingTutorial)
        {
            TryShowDailyReward();
        }
    }

    private void ShowFusionTutorial()
    {
        ModelLocator.instance.tutorialManager.Start("fusion");
        ModelLocator.instance.tutorialManager.UpdateScreenZ(ModelLocator.instance.topHUD);
    }

    protected override void Opening()
	{
        ModelLocator.instance.ShowTopAndBottomBar(this);
        ModelLocator.instance.bottomHUD.InsideMain();

		_gameEvent = GameEvent.GetCurrentEvent();
        var isGameEventAvailable = _gameEvent != null;
        _eventAssetBundle.gameObject.SetActive(isGameEventAvailable);
        _noEventAssetBundle.gameObject.SetActive(!isGameEventAvailable);

		foreach (var charactersPedestal in _allcharacters)
        {
            charactersPedestal.gameObject.SetActive(false);
        }
        
		// Each deck card takes the next pedestal in order. Pedestals beyond the deck size stay
		// hidden from the loop above.
		int i = 0;
        foreach (var card in ModelLocator.instance.UserInfo.GetCardsDeckList())
        {
            string cardId = card.Card.Id;

            _allcharacters[i].CardId = cardId;
            _allcharacters[i].gameObject.SetActive(true);

            i++;
        }

        if (ModelLocator.instance.UserInfo.FacebookId == null)
        {
            Facebook.gameObject.SetActive(false);
        }
	}

    public override void SetInteractivity(bool _enabled)
    {
        base.SetInteractivity(_enabled);
        ModelLocator.instance.topHUD.SetInteractivity(_enabled);
        ModelLocator.instance.bottomHUD.SetInteractivity(_enabled);
    }

    protected override void RegisterButtons()
	{
		RegisterButton(_btnFace, LikeFacebookPage);
		
		RegisterButton(MapCollider, () => 
		{
            ModelLocator.instance.navigationManager.OpenSection(Main.WorldMap, null);
		});
		
		RegisterButton(ShopCollider, () => 
		{
			OpenSection<ShopScreen>(true);
		});

		RegisterButton(EventCollider, () => 
		{
			if (_gameEvent != null)
			{
				// Does nothing when Opening found no current event.
				OpenSection<Event2LandingScreen>(screen => screen.gameEvent = _gameEvent);
			}
		});
	}

    private void LikeFacebookPage()
    {
    	string facePage = ModelLocator.instance.localizationManager.GetText("facebook", "fanPage");
    	// The page URL opens only inside the callback, after the like value has been sent.
    	ModelLocator.instance.AccountAPI.ModifyFacebookLikeValue(true, () => 
    	{
		    Application.OpenURL(facePage);
    	});
    }

	protected override void SaveObjectsReferences()
	{
		_eventAssetBundle = AbstractComponent.Find<AssetBundleComponent>("AssetBundles/eventAssetBundle", gameObject);
		_noEventAssetBundle = AbstractComponent.Find<AssetBundleComponent>("AssetBundles/noEventAssetBundle", gameObject);
		_tickerComponent = AbstractComponent.Find<TickerComponent>("TickerObjects/ticker", gameObject);
		_btnFace = AbstractComponent.Find<ButtonComponent>("Facebook/btnLike", gameObject);


		_allcharacters = new CharacterPedestalComponent[MAX_CHARACTERS];
        for (int i = 0; i < MAX_CHARACTERS; i++)
        {
            _allcharacters[i] = AbstractComponent.Find<CharacterPedestalComponent>("Characters/character" + i, gameObject);
        }
    }

    protected override void OnBtnBackClicked()
    {
        var popUpData = new PopupLockScreen.GenericPopUpData("QuitApplicationPopup", PopupLockScreen.PopUpType.QUIT_APPLICATION);
        ModelLocator.instance.navigationManager.OpenSection(Main.GenericPopUp, popUpData);
    }

    private void TryShowDailyReward()
    {
        // Before a full day of real time since startup has passed, the reward flag is checked
        // directly without a server call. Example: at 200000 seconds, currentDay is 2, so day 2 is
        // queried at most once until a reward is shown and the list is cleared.
        if (Time.realtimeSinceStartup >= A_DAY_IN_SECONDS)
        {
            var currentDay = (int)(Time.realtimeSinceStartup/A_DAY_IN_SECONDS);

            if (!DaysCheckedForDailyRewards.Contains(currentDay))
            {
                DaysCheckedForDailyRewards.Add(currentDay);

                ModelLocator.instance.navigationManager.OpenDefaultLoader();
                ModelLocator.instance.RedeemDailyRewardService.CheckForDailyReward(DoShowDailyRewards);
            }
        }
        else
        {
            DoShowDailyRewards();
        }
    }

    private void DoShowDailyRewards()
    {
        var modelLocator = ModelLocator.instance;
        // Closes the loader that TryShowDailyReward opens before the server check.
        modelLocator.navigationManager.CloseCurrentLoader();

        if (modelLocator.UserInfo.HasDailyReward)
        {
            modelLocator.navigationManager.OpenSection(Main.DailyReward);
            DaysCheckedForDailyRewards.Clear();
        }
    }
}
