/*
 * Plays the card fusion sequence for a target card and its sacrifices, handed over by the evolve
 * screen. LoadAsyncAssets asks the fusion service to fuse the cards and, on its answer, reloads
 * the target card from user data. Opening then fills the sacrifice display and builds the
 * character, and GoOnState starts the displayer. When the displayer ends, the character celebrates
 * and the XP bar animates. A level-up branches into a stats comparison run by detailAnimScript;
 * three flags record how far that branch has gone, and End, the skip handlers and the big back
 * button read them to decide whether to advance, wait or close.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rest;

using Net;

using UnityEngine;
using IxvoDex.Commons;

public class CardEvolvingAnimation : ScreenWithBack<CardEvolvingAnimation.ScreenState>
{
	public DorviLor.Button btnBackBig;
	
	public tk2dSlicedSprite xpBarSprite;
	public EvolvingCardsDisplayer cardsDiplayers;
	public GameObject characterLayer;
	
	public GameObject levelUpFX;
		
	public AudioClip evolutionFX;
	public AudioClip[] levelUpSound;
	public AudioClip statsLevelUpFx;
	
	/// <summary>
	/// Index of the next clip in levelUpSound; DoLevelUp wraps it back to 0 when it reaches the
	/// array length, so the clips play in turn.
	/// </summary>
	private int _levelUpIndx;
	
	public float levelBarDuration = 3f;	//  duracion de animacion de la barra de xp	
	public float barAnimationDelay = 3f; //  tiempo hasta animacion barra de XP
	
	public GameObject feedbackBig;
	public GameObject feedbackSmall;

	public AnimHelp baseCharAnimHelp;
	public EvolvingDetailAnimation detailAnimScript;
	
	private CardXPBar _xpBar;	
	private Animation _player;
	private AnimationEventListener _eventListener;	
	private CinematicCardCharacter _character;
	
	/// <summary>
	/// Set by BackClicked only after SkipedAnim has run, so an End call made from inside SkipedAnim
	/// still sees false; afterwards it stops End from starting the stats animation.
	/// </summary>
	private bool _skiped;
	
	
	protected override bool shouldHideBack { get { return false; } }
	
	/// <summary>
	/// Set once the stats branch has begun, by StartStatsAnimation or SkipedAnim; both check it so
	/// the branch never starts twice.
	/// </summary>
	private bool _isStartAnimationFusion;
	/// <summary>
	/// Guards StartSecondAnimationFusion so that only the first of OnEndedBaseCharAnim,
	/// BackClickedSecond or SkipedAnim starts the detail animation.
	/// </summary>
	private bool _isStartSecondAnimationFusion;
	/// <summary>
	/// Set by OnAnimationFinish; after a level-up, End closes the screen only once this is true.
	/// </summary>
	private bool _isFinishAnimationFusion;

	/// <summary>
	/// Continuation passed to LoadAsyncAssets, held until the fusion service calls back.
	/// </summary>
	private Action _loadAsyncEnded;
	
    private ModelLocator loc
	{
		get { return ModelLocator.instance; }
	}
	
	void Awake ()
	{
		_player = GetComponent<Animation>();
	}
	
	public override void Reset ()
	{
		
	}
	
	protected override void RegisterButtons()
	{
		base.RegisterButtons();	
		RegisterButton(btnBackBig, this.BackClickedMap);
	}

	/// <summary>
	/// Counts presses of btnBackBig, starting at 0, so the first press runs entry 1 of
	/// _backClickedActionMap.
	/// </summary>
	private int _backClickedId;
	private Dictionary<int, Action> _backClickedActionMap;

	/// <summary>
	/// Advances the counter and runs the mapped action: press one runs BackClickedFirst, press two
	/// BackClickedSecond, and press three and every later press stay at 3 and run End, which closes
	/// only when its own checks allow.
	/// </summary>
	private void BackClickedMap()
	{
		if(_backClickedId ==3)
		{
			_backClickedId = 3;
		}
		else
		{
			_backClickedId ++;
		}
		_backClickedActionMap[_backClickedId].Invoke();

	}
	
	/// <summary>
	/// Builds the XP bar, fills the back-press map with keys 1 to 3, and hooks the end of the
	/// sacrifice display to SacrificeEnded, which starts the chain of callbacks.
	/// </summary>
	public override void Initialize ()
	{
		base.Initialize();
		_xpBar = new CardXPBar(xpBarSprite);
		_backClickedActionMap = new Dictionary<int, Action> ();
		_backClickedActionMap[1] = BackClickedFirst;
		_backClickedActionMap[2] = BackClickedSecond;
		_backClickedActionMap[3] = End;
		cardsDiplayers.onAnimationEnded = this.SacrificeEnded;
	}
	
	/// <summary>
	/// The character component is disposed before its GameObject is destroyed. _xpBar and
	/// _character are set to null, so StartBarAnimation and MiniLevelUpAnimEnded return early if
	/// they run after closing.
	/// </summary>
	public override void Dispose ()
	{
		detailAnimScript.Dispose();
		
		if(_xpBar != null)
		{
			_xpBar.Dispose();
			_xpBar = null;
		}

		if (_character != null)
		{
			_character.Dispose();
			Destroy(_character.gameObject);
			_character = null;
		}

		base.Dispose ();
	}
	protected override ScreenState GetNewStateData ()
	{
		return new ScreenState();
	}
	
	protected override void ReadingParameters (object parameters)
	{
		base.ReadingParameters (parameters);
		
		ScreenData data = (ScreenData)parameters;
		
		stateData.prevSection = data.prevSection;
		stateData.cardToEvolve = data.cardToEvolve;
		stateData.cardsToSacrifice = data.cardsToSacrifice;
		// oldCard is a separate UserCard loaded from cardToEvolve before fusion. EvolutionEnded
		// later swaps cardToEvolve for the fused card, and WasLevelUp and the texts compare
		// against this copy.
		stateData.oldCard = new UserCard();
		stateData.oldCard.set(stateData.cardToEvolve);
		stateData.costEvolve = data.costEvolve;
		
		stateData.initialLevel = stateData.cardToEvolve.Level;
		stateData.initialXP = stateData.cardToEvolve.Xp;
		
		stateData.battleData = data.battleData;

		// The bar starts from the card as it was before fusion.
		_xpBar.ChangeCard(stateData.cardToEvolve);
	}
	
	/// <summary>
	/// Runs when the displayer's sacrifice animation ends; the bar waits barAnimationDelay seconds,
	/// 3 by default, so the celebration plays first.
	/// </summary>
	void SacrificeEnded()
	{
		_character.DoCelebrateAnim();
		loc.timersManager.Wait(TimeSpan.FromSeconds(barAnimationDelay), StartBarAnimation);	
	}
	
	void StartBarAnimation()
	{
		if (_xpBar == null)
		{
			// The screen has been closed before completing this AT.
			return;
		}
		// The bar calls DoMiniLevelUp for a level gained mid-animation and OnXPBarAnimationEnd at
		// its end; levelBarDuration sets how long the fill runs.
		_xpBar.DoAddXPAnimation(TimeSpan.FromSeconds(this.levelBarDuration), stateData.cardToEvolve, OnXPBarAnimationEnd, DoMiniLevelUp);
	}
	
	/// <summary>
	/// doLevelUp selects the full level-up clip; without a level-up the screen moves to End after
	/// the 500 ms wait in WaitToEnd.
	/// </summary>
	private void OnXPBarAnimationEnd(bool doLevelUp)
	{
		if(doLevelUp)
			DoLevelUp("sacrificeFull");
		else
			WaitToEnd();
	}
	
	void DoMiniLevelUp()
	{
		DoLevelUp("sacrificeLevelUpSmall");
	}
	
	/// <summary>
	/// Tells the displayer whether the level rose, refreshes texts, plays the clip named by label
	/// and then the next level-up sound. Example with two clips: successive calls use index 0, then
	/// 1, then 0 again.
	/// </summary>
	void DoLevelUp(string label)
	{
		cardsDiplayers.WasLevelUp = WasLevelUp();
		ForceUpdateTexts();

		PlayAnimation(label);
		if(_levelUpIndx >= levelUpSound.Length)
			_levelUpIndx = 0;
			
		loc.audioManager.Play(levelUpSound[_levelUpIndx]);
		_levelUpIndx ++;
	}
	
	void PlayAnimation(string label)
	{
		// Stopping first makes the clip restart even if the same label is already playing.
		_player.Stop();
		_player.Play(label);
	}
	
	void WaitToEnd()
	{
		// End runs 500 ms later through the Waiter singleton, which is given this gameObject.
		MonoSingleton<Waiter>.Instance.Wait(TimeSpan.FromMilliseconds(500),gameObject, End);
	}
	
	/// <summary>
	/// Skips ahead through SkipedAnim; because _skiped is set afterwards, any later End closes the
	/// screen instead of starting the stats animation.
	/// </summary>
	protected override void BackClicked()
	{
        if (loc.UserInfo.isSuperUser && loc.UserInfo.HasCompletedMainTutorial())
        {
            Debug.Log("[AUTOMATIZATION LOG :: FINISH GUEST USER PLAY TUTORIAL TEST]");
        }
        SkipedAnim();
		
		_skiped = true;
    }	
	
	private bool WasLevelUp()
	{
        // True only when the fused card's level is above the pre-fusion copy. A fusion that adds
        // XP without a level returns false, and the whole stats branch is skipped.
        return stateData.oldCard.Level < stateData.cardToEvolve.Level;
    }
	
	/// <summary>
	/// After a level-up that is not skipped and has not entered the stats branch, it starts that
	/// branch instead of closing. After a level-up whose stats animation has not finished, it does
	/// nothing, so the screen stays open until OnAnimationFinish. Otherwise it clears pending
	/// timers, hides both HUDs, calls UnitsClicked on the bottom HUD and closes.
	/// </summary>
	private void End ()
	{

		if(WasLevelUp() && !_skiped && !_isStartAnimationFusion)
		{
			StartStatsAnimation();
            return;
		}		
		if(WasLevelUp() && !_isFinishAnimationFusion)
        {
            return;
        }

		loc.timersManager.Clear();
		ModelLocator.instance.bottomHUD.gameObject.SetActive(false);
        ModelLocator.instance.topHUD.gameObject.SetActive(false);
        ModelLocator.instance.bottomHUD.UnitsClicked();
		Close();

    }
	
	
	/// <summary>
	/// Switches from the XP bar to the stats comparison. It stops clips, shows the big feedback,
	/// clears pending timers so no bar or wait callback fires, disposes the bar and hides the
	/// sacrifice placeholders, then starts the detail animation without skipping.
	/// </summary>
	void StartStatsAnimation ()
	{
		_player.Stop();
		feedbackBig.SetActive(true);
		feedbackSmall.SetActive(false);
		loc.timersManager.Clear ();
		_xpBar.Dispose();
		cardsDiplayers.SetActivePlaceHolders(false);

		
 		_isStartAnimationFusion = true;
		
		OnEndedBaseCharAnim();
		
	}
	
	void OnEndedBaseCharAnim()
    {
		// Starts the detail animation once, and only after a level-up.
		if (!_isStartSecondAnimationFusion && WasLevelUp())
		{
			_isStartSecondAnimationFusion = true;
			//Disable
			this.xpBarSprite.gameObject.transform.parent.gameObject.SetActive(false);
			StartSecondAnimationFusion(false);
		}
	}
	
	/// <summary>
	/// Callback given to detailAnimScript; once it runs, End can close the screen.
	/// </summary>
	void OnAnimationFinish ()
	{
		_isFinishAnimationFusion = true;
	}
	
	/// <summary>
	/// First big-back press: after a level-up, starts the stats branch if it has not begun; with no
	/// level-up it ends. If the branch has already started, it does nothing.
	/// </summary>
	void BackClickedFirst()
	{
		if (WasLevelUp() && !_isStartAnimationFusion)
		{
			this.StartStatsAnimation();
			return;
		}
		else if (!WasLevelUp())
		{
			End ();
		}
	}
	
	/// <summary>
	/// Second press: after a level-up, starts the detail animation in skip mode if nothing has
	/// started it yet.
	/// </summary>
	void BackClickedSecond ()
	{
 		if (!WasLevelUp())
			return;
		
	
		
		if(!_isStartSecondAnimationFusion)
		{
			_isStartSecondAnimationFusion = true;
			
			
			//Disable
			this.xpBarSprite.gameObject.transform.parent.gameObject.SetActive(false);
			StartSecondAnimationFusion(true);
		}
	
	}
	
	/// <summary>
	/// Based on the animation state, skip to the next state or the end of the animation.
	/// </summary>
	private void SkipedAnim ()
	{
        // If we are finished or it isn't a level up, finish the animation.
        if (_isFinishAnimationFusion || !WasLevelUp())
		{
			this.End();
            return;
		}
        
		if (_isStartAnimationFusion)
		{
            // Player pressed skip twice in this section. Do nothing
			return;
		}
        
		// Same steps as StartStatsAnimation, except that the base character animation is played
		// here and the detail animation is then started in skip mode.
		if(!_isStartAnimationFusion)
		{
            _player.Stop();
			feedbackBig.SetActive(true);
			feedbackSmall.SetActive(false);
			loc.timersManager.Clear ();
			_xpBar.Dispose();			
			_isStartAnimationFusion = true;
			
			baseCharAnimHelp.animation.Play();

		}		
		
		cardsDiplayers.SetActivePlaceHolders(false);
		if(!_isStartSecondAnimationFusion)
		{
			_isStartSecondAnimationFusion = true;
						
			//Disable
			this.xpBarSprite.gameObject.transform.parent.gameObject.SetActive(false);
			StartSecondAnimationFusion(true);
		}
	}
	
	/// <summary>
	/// Hands the before and after cards, the finish callback and the stats sound to
	/// detailAnimScript; in skip mode the arrows are hidden.
	/// </summary>
	void StartSecondAnimationFusion(bool skipAnim)
    {
        detailAnimScript.Initialized(stateData.oldCard, stateData.cardToEvolve, OnAnimationFinish, statsLevelUpFx, skipAnim);
		
		detailAnimScript.detailAnim.Play();
		detailAnimScript.arrows.SetActive(!skipAnim);
	}
	
	/// <summary>
	/// Loading stays unfinished until the fusion service calls EvolutionEnded, which runs onEnded.
	/// </summary>
	public override void LoadAsyncAssets (Action onEnded)
	{
		_loadAsyncEnded = onEnded;
        loc.CardFusionService.FuseCard(stateData.cardToEvolve, stateData.cardsToSacrifice, EvolutionEnded);
	}
	
	/// <summary>
	/// Reports the fusion with the pre-fusion card, then reloads cardToEvolve by id so its level
	/// and XP reflect the fusion result. The continuation is cleared after use so it runs only
	/// once.
	/// </summary>
	private void EvolutionEnded()
	{
		Reporting.CardFusion(stateData.oldCard, stateData.cardToEvolve, stateData.cardsToSacrifice, stateData.costEvolve);
        stateData.cardToEvolve = loc.UserInfo.GetCardById(stateData.cardToEvolve.Id);

		EvolveCardScreen.CallMetric (EvolveCardScreen.METRIC_END_EVOLUTION, stateData.cardToEvolve);
		
		_loadAsyncEnded();
		_loadAsyncEnded = null;
	}
	
	/// <summary>
	/// Starts the sacrifice display and its sound; everything after this follows from the
	/// displayer's onAnimationEnded.
	/// </summary>
	protected override void GoOnState ()
	{
		base.GoOnState();
		cardsDiplayers.Play();
		loc.audioManager.Play(evolutionFX);
	}
	
	/// <summary>
	/// level comes from the bar while it exists, so the text follows the bar as it climbs. attack,
	/// hp, the maxima and oldLevel come from the pre-fusion card, and lvl from the fused one.
	/// </summary>
	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
		
		if (stateData == null)
			return;

		if(_xpBar != null)
		{
			target["level"] = _xpBar.currentLevel;
		}
		target["lvl"] = stateData.cardToEvolve.Level;
		target["attack"] = stateData.oldCard.Attack;
		target["maxAttk"] = stateData.oldCard.Card.MaxAttack;
		target["maxHP"] = stateData.oldCard.Card.MaxHP;
		target["oldLevel"] = stateData.oldCard.Level;
		target["hp"] = stateData.oldCard.HitPoints;
	}
	
	protected override void Opening ()
	{
		base.Opening ();
        ModelLocator.instance.bottomHUD.gameObject.SetActive(false);
		ModelLocator.instance.topHUD.gameObject.SetActive(false);

        //CANTIDAD VISUAL DE CARTAS A SACRIFICAR
        int cardAmount = 5;

        // Only cardAmount cards are requested; Fill hides any placeholders beyond the array.
        List<UserCard> cards = stateData.cardsToSacrifice.Firsts(cardAmount);
		cardsDiplayers.Fill(cards.ToArray ());
		
		// We create the prefab manually
		GameObject characterObj = Instantiate(MonoSingleton<GlobalPrefabRegistry>.Instance.cinematicCharacterPrefab) as GameObject;
		characterObj.transform.parent = characterLayer.transform;
		characterObj.transform.localPosition = Vector3.zero;
		characterObj.transform.localScale = Vector3.one;
		// _character is kept so SacrificeEnded can play the celebration and Dispose can destroy
		// it.
		_character = characterObj.GetComponent<CinematicCardCharacter>();
		_character.Create(null, stateData.cardToEvolve, loc.timersManager); 		
		
		loc.musicPlayer.Stop();
	}
	
	/// <summary>
	/// Public entry point that starts the 500 ms wait before End.
	/// </summary>
	public void LevelUpAnimEnded () 
	{		
		WaitToEnd();
	}
	
	/// <summary>
	/// Public entry point that resumes the bar after a mid-animation level-up; returns if Dispose
	/// has already cleared the bar.
	/// </summary>
	public void MiniLevelUpAnimEnded ()
	{
		if(_xpBar == null)
		{
			// The screen has been closed before completing this AT.
			return;
		}
		_xpBar.ContinueAnimation();
	}
	
	#region ScreenState
	/// <summary>
	/// Filled from ScreenData in ReadingParameters; its cardToEvolve is replaced by the fused card
	/// in EvolutionEnded.
	/// </summary>
	public class ScreenState
	{
		public string prevSection;

		public SinglePlayerGameData battleData;
		public UserCard oldCard;
		public UserCard cardToEvolve;
		public UserCard[] cardsToSacrifice;
		public int costEvolve;
		
		public int initialLevel;
		public int initialXP;
		
		public bool playLevelUpFX = true;
	}
	
	/// <summary>
	/// Parameters built by EvolveCardScreen.BuyCardEvolution.
	/// </summary>
	public class ScreenData 
	{
		public string prevSection;
		public SinglePlayerGameData battleData;
		public UserCard cardToEvolve;
		public UserCard[] cardsToSacrifice;
		public int costEvolve;
		
		public ScreenData (string prevSection, UserCard cardToEvolve, UserCard[] cardsToSacrifice, int costEvolve, SinglePlayerGameData pBattleData)
		{
			this.prevSection = prevSection;
			this.cardToEvolve = cardToEvolve;
			this.cardsToSacrifice = cardsToSacrifice;
			this.costEvolve = costEvolve;
			battleData = pBattleData;
		}
	}

	/// <summary>
	/// Pairs a card before and after evolution.
	/// </summary>
	public class CardEvolutionData
	{
		public UserCard oldCard;
		public UserCard newCard;
		
		public CardEvolutionData (UserCard oldCard, UserCard newCard)
		{
			this.oldCard = oldCard;
			this.newCard = newCard;
		}
	}
	#endregion
}
