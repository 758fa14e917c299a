/*
 * Plays the booster opening and then hands the summoned cards to the PostOpenBooster screen.
 * Opening reports the purchase, picks the Card animation, skins the booster images and adds the
 * cards to the user's collection. A single-finger touch then plays the open animation, and
 * ConsumeBooster, reachable through EventListener, opens the post screen. Back skips straight to
 * the post screen. The post screen calls back into this instance to tint the backgrounds over time
 * and, on summon again, to replay the whole flow with new cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfigCommons;
using DorviLor;
using Commons;
using ConfigCommons.Serialization;
using EasyGestureEngine;
using HoneyBeeNetworkSDK;
using UnityEngine;

public class OpenBoosterAnimationScreen : ScreenWithBack<OpenBoosterAnimationScreenState>
{
	public string animationName;
	public OpenBoosterAnimation[] objectsToAnim;
	
	public BoxCollider SwipeCollider;
	public ParticleSystem particleToExecute;
	public Animation glowAnimation;
	public ParticleSystem sparks;
	public AudioClip openPackageFX;
	public tk2dBaseSprite[] tinteableBacks;
	private Color _newColor;
	private Color[] _lastColors;
	private FullTimer _timer;

	public GameObject boosterImage;
	public GameObject boosterImageTop;
	private bool _goToCardBoosterScreen;
	
	
	private OpenBoosterAnimation _currentAnim;
	private Action _onCloseAction;
	private ShopScreen _shopScreen;


	public override void Reset(){}

	public override void Initialize()
	{
		base.Initialize();
		ModelLocator.instance.topHUD.SetActive(false);
		ModelLocator.instance.bottomHUD.SetActive(false);
		// The timer's onRunning tick drives the background tint started by ChangeBacksColor.
		_timer = ModelLocator.instance.appTimerManager.CreateFullTimer();
		_timer.onRunning = UpdateBackColors;
	}

	protected override void ReadingParameters(object parameters)
	{
		base.ReadingParameters(parameters);
		var initParameters = (OpenBoosterAnimationScreenData)parameters;
		stateData.cards = 	 	initParameters.cards;
		stateData.battleData =  initParameters.battleData;
		stateData.boosterToBuy = initParameters.boosterToBuy;
		stateData.prevSection = initParameters.prevSection;
		_shopScreen = initParameters.shopScreen;
		stateData.postOpenBooster = initParameters.postOpenBooster;
		_onCloseAction 	= 		 initParameters.OnCloseAction;
	}

	private OpenBoosterAnimation GetAnimByType(string type)
	{
		for (var i = 0; i < objectsToAnim.Length; i++)
		{
			if(objectsToAnim[i].name == type)
			{
				return objectsToAnim[i];
			}
		}
		return null;
	}

	private void SaveCardsToShowAnim()
	{
		foreach (var userCard in stateData.cards)
		{
			ModelLocator.instance.AddUserCardFromPortal(userCard);
		}
	}

	public void ConsumeBooster()
	{
		// After a back press has already opened the post screen, a later consume does nothing.
		if(stateData.skiped)
		{
			return;
		}
		// Sparks and the animation object are detached while the post screen opens. They are then
		// parented under glowAnimation's parent, whatever their parent was before.
		sparks.gameObject.transform.parent = null;
		_currentAnim.anim.gameObject.transform.parent = null;
		GoToPostBoosterScreen();
		sparks.gameObject.transform.parent = glowAnimation.gameObject.transform.parent;
		_currentAnim.anim.gameObject.transform.parent = glowAnimation.gameObject.transform.parent;
	}

	private void GoToPostBoosterScreen()
	{
		glowAnimation.Play();
		var newData = new PostOpenBoosterData();
		newData.cards = 			stateData.cards;
		newData.product = 			stateData.boosterToBuy;
		// Passed as a delegate so the post screen can tint this screen's backgrounds.
		newData.changeBackColor = 	ChangeBacksColor;
		newData.openBoosterScreen = this;
		newData.shopScreen = 		_shopScreen;
		
		ModelLocator.instance.navigationManager.OpenSection(Main.PostOpenBooster, newData);
		btnBack.Hide();
	}

	//************************ SUMMON AGAIN ************************//
	public void SummonAgain(OpenBoosterAnimationScreenData openBoosterAnimationScreenData)
	{
		// Reuses this instance: it clears the skip flag and restores the back button, then reruns
		// ReadingParameters, Initialize and Opening before playing the animation. Data built by
		// PostOpenBooster sets only product, cards and shop screen, so battle data, previous
		// section and close action arrive as null.
		stateData.skiped = false;
		btnBack.gameObject.SetActive(true);
		ReadingParameters(openBoosterAnimationScreenData);
		Initialize();
		Opening();
		_currentAnim.anim.Play();
	}
	//************************ SUMMON AGAIN END ************************//
	

	protected override void BackClicked()
	{
		// With cards, back skips the animation and plays the open effects before showing the post
		// screen. Without cards it returns to the previous section when battle data exists, and
		// otherwise it just closes.
		if (stateData != null && stateData.cards.Count > 0)
		{
			stateData.skiped = true;
			_currentAnim.anim.gameObject.SetActive(false);
			_currentAnim.particleToExecute.Play();
			sparks.Play();
			ModelLocator.instance.audioManager.Play(openPackageFX);
			GoToPostBoosterScreen();
		}
		else if (stateData.battleData != null)
		{
			GoToSection(stateData.prevSection, stateData.battleData);
		}
		else
		{
			Close();
		}
	}

	protected override OpenBoosterAnimationScreenState GetNewStateData()
	{
		return new OpenBoosterAnimationScreenState();
	}

	private void OpenBooster()
	{
		_currentAnim.anim.Play(_currentAnim.animName);
		_currentAnim.particleToExecute.Play();
		sparks.Play();
		ModelLocator.instance.audioManager.Play(openPackageFX);
	}

	protected override void Opening()
	{
		base.Opening();
		EasyTouch.On_TouchUp += TouchScreen;
		// The purchase is reported with the hard cost and type 2 when HardCashCost is positive,
		// and otherwise with the soft cost and type 1. For example, a hard cost of 50 reports 50
		// and 2.
		bool isCoinBuy = (stateData.boosterToBuy.HardCashCost > 0);
		Reporting.BuyBooster(stateData.boosterToBuy.Id, isCoinBuy ? stateData.boosterToBuy.HardCashCost.ToString() : stateData.boosterToBuy.SoftCashCost.ToString(), isCoinBuy ? "2" : "1", stateData.cards.ToArray());

		var currentType = "Card";
		_currentAnim = GetAnimByType(currentType);
		_currentAnim.anim.gameObject.SetActive(true);
		ChangeBoosterImage(_currentAnim.boosterImageBottom, _currentAnim.boosterImageTop);

		// Cards are added to the user's collection when the screen opens, before any touch.
		SaveCardsToShowAnim();
	}

	private void ChangeBoosterImage(GameObject[] boosterImageBottom, GameObject[] boosterImageTop)
	{
		for (int i = 0; i < boosterImageBottom.Length; i++)
		{
			var child = boosterImageBottom[i];
			stateData.boosterToBuy.SetStoreBottomSpriteTo(child);
		}
		for (int i = 0; i < boosterImageTop.Length; i++)
		{
			var child = boosterImageTop[i];
			stateData.boosterToBuy.SetStoreTopSpriteTo(child);
		}  
	}

	private void TouchScreen(Gesture gesture)
	{
		// Only a one-finger touch opens the booster. The handler then unsubscribes, so the booster
		// opens once per Opening.
		if (gesture.touchCount == 1)
		{
			OpenBooster();
			EasyTouch.On_TouchUp -= TouchScreen;
		}
	}

	public override void Dispose()
	{
		EasyTouch.On_TouchUp -= TouchScreen;
		base.Dispose();
	}

	/// <summary>
	/// Snapshots each back's current color and then starts the timer for the given duration;
	/// UpdateBackColors does the blending.
	/// </summary>
	private void ChangeBacksColor(Color destination, TimeSpan duration)
	{
		_newColor = destination;
		_lastColors = new Color[tinteableBacks.Length];
		for (int i = 0; i < _lastColors.Length; i++)
		{
			_lastColors[i] = tinteableBacks[i].color;
		}
		_timer.Start(duration);
	}

	private void UpdateBackColors()
	{
		// Visits indexes 0 to Length-1 and sets each back to Color.Lerp from the destination to
		// its saved color by the timer's timeRatio.
		for (var i = -1; ++i < tinteableBacks.Length; ) 
			tinteableBacks[i].color = Color.Lerp(_newColor, _lastColors[i], _timer.timeRatio);
	}

}

/// <summary>
/// Input for the animation screen; any field left unset arrives as null.
/// </summary>
public class OpenBoosterAnimationScreenData
{
	public List<UserCard> cards;
	public Product boosterToBuy;
	public SinglePlayerGameData battleData;
	public string prevSection;
	public Action OnCloseAction;
	public PostOpenBooster postOpenBooster;
	public ShopScreen shopScreen;
}

/// <summary>
/// State copied from the input. skiped records that back has already opened the post screen.
/// </summary>
public class OpenBoosterAnimationScreenState
{
	public List<UserCard> cards;
	public Product boosterToBuy;
	public bool skiped;
	public ShopScreen shopScreen;
	public PostOpenBooster postOpenBooster;
	public SinglePlayerGameData battleData;
	public string prevSection;
}
