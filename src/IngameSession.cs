/*
 * Loads a single-player stage through the start game service and builds the world and characters
 * with a step sequencer. It then runs the waves in order, each one passing through its start and
 * message screens before a new GameplayManager plays it. When gameplay ends, TryEndBattle either
 * offers resurrection while opponents remain or moves on to the next wave. Clearing the last wave,
 * refusing resurrection or quitting each report the stage and send the result to the end game
 * service. _blockPopUps keeps the pause and info popups closed during transitions.
 */
using System;
using System.Collections.Generic;
using Commons;
using UnityEngine;
using DorviLor;
using IxvoDex.Commons;

/*
 * This class controls the ingame logic of a battle and the view transitions between waves
 * (WaveStartScreen - MessageScreen - Gameplay - MessageScreen)*N
 * It works with World as the main view controller and the ViewControllers instanced to interact with the view
 */

public class IngameSession : Section
{
	public const string PREFAB_PATH = "Prefabs/Ingame";
	const string METRIC_START_SINGLEPLAYER = "regionMap.startBattle";
	const string METRIC_START_PVP = "pvp.startBattle";
	const string METRIC_END_SINGLEPLAYER = "regionMap.endBattle";
	const string METRIC_END_PVP = "pvp.startBattle";
	public const string METRIC_RESURRECT = "regionMap.Resurrect";
	/// <summary>
	/// The number of seconds WaitNextWave waits before showing the next wave screen.
	/// </summary>
	public float timeBetweenWave = 1.5f;

	const string DOJO_BACK = "DojoBackground";

	Location _location;
	BattleState _battle;
	StepSequencer _sequencer;
	GameplayManager _gameplayManager;
	/// <summary>
	/// True while screens change or while the result is being sent. ShowCharacterInfoPopUp and
	/// ShowPause do nothing while it is set.
	/// </summary>
	bool _blockPopUps;
	
	SectionDefinition _worldDef;
	World _world;
	public Commons.TimersManager timersManager;
	int _resurrectionCost;
	SinglePlayerGameData _singlePlayerData;
	/// <summary>
	/// Set by Quit so that the end game reply leaves to the map or the event screen instead of
	/// showing the game over screens.
	/// </summary>
	bool _quit;
    /// <summary>
    /// Starts as LOSE and becomes WIN only once every wave has been cleared.
    /// </summary>
    GameResultType _result = GameResultType.LOSE;
    /// <summary>
    /// Holds TryEndBattle's continuation until the resurrect popup answers, and is cleared after a
    /// single use.
    /// </summary>
    Action<bool> _resurrectionCallback;
	int _resurrectionAmount;
    readonly Dictionary<LocationWave, bool> captureDoneByLocation = new Dictionary<LocationWave, bool>();
	List<Potion> _potionsTotalOnBattle;
	int _enemiesKilledOnBattle;
	bool _isFirstTimePlayStage;
	SimpleTimer _timerBattle;
	private Action _onInitEnded;
    private ModelLocator loc { get { return ModelLocator.instance; } }

    string GetCurrentWaveId()
    {
		return _location.Waves[_battle.waveIndex].Id;
    }
		
	public override void Reset ()
	{
	}

	override public void ReadParameters(object parameters)
	{
		base.ReadParameters(parameters);
		// The parameters must be SinglePlayerGameData, because any other type makes this cast
		// throw.
		_singlePlayerData = (SinglePlayerGameData)parameters;
	}

	public override void LoadAsyncAssets (Action onEnded)
	{
		// Kept until CreationEnded, which runs after the server reply and the world creation are
		// both done.
		_onInitEnded = onEnded;
		loc.StartGameService.StartSinglePlayerGame(new List<UserCard>(_singlePlayerData.playerCards), _singlePlayerData.locationId, StartSinglePlayerCallback);
	}

	void StartSinglePlayerCallback(SinglePlayerGameData __singlePlayerGameData)
	{
		// The server data is merged first, so the cost, the location and the first-play flag all
		// read the server's values.
		_singlePlayerData.MergeWithServerData(__singlePlayerGameData);

        _resurrectionCost = _singlePlayerData.ResurrectionCost;
        _location = _singlePlayerData.Location;
        // The stage counts as played for the first time when its location has not yet been won.
        _isFirstTimePlayStage = !_location.isWon;

		CreateBattle(_singlePlayerData.playerCards, null );
        DoCreationSequence(_singlePlayerData.playerCards);
	}
	
	void CreateBattle(UserCard[] userCards, ICharacterInput userInput)
	{
		CreateBattle(userCards, userInput, -1);
	}
	
	void CreateBattle(UserCard[] userCards, ICharacterInput userInput, int randomSeed)
	{
		// During the tutorial the deck team replaces the passed cards, and the game data is
		// updated to match, so the result lists the same cards.
		if (loc.tutorialManager.isDoingTutorial) {
			userCards = GetPlayerCards ();
			_singlePlayerData.playerCards = userCards;
		}
		_battle = new BattleState(userCards, userInput, randomSeed, timersManager);
	}

    UserCard[] GetPlayerCards() {
        // Each deck entry's key is used as its slot index, so the keys must run from 0 to Count -
        // 1. For example, keys 0, 1 and 2 fill a three-card array.
        var playerCards = new UserCard[loc.UserInfo.DeckCardTeam.Count];
        foreach (var card in loc.UserInfo.DeckCardTeam) {
             playerCards[card.Key] = card.Value;
        }
        return playerCards;
    }

	void DoCreationSequence(UserCard[] userCards)
	{
		_blockPopUps = true;
		_worldDef = loc.CreateSection(gameObject, "world", "Prefabs/Ingame/World");
		_world = (World)_worldDef.Section;
		_world.ingame = this;
		_world.timersManager = this.timersManager;
		
		// Steps run in the order they are added: the background, one character per non-null card,
		// then the GUI. CreationEnded is called after them.
		_sequencer = new StepSequencer(CreationEnded, true, loc.appTimerManager, TimeSpan.FromSeconds(0.35));
		_sequencer.AddStep(new CreateBackgroundStep(_world, _location.BackgroundName));

		// Game events pass a null location to the character steps.
		Location locationToUse = (_singlePlayerData.IsGameEvent) ? null : _location;

		for (int i = 0; i < userCards.Length; i++)
		{
			UserCard card = userCards[i];

			// Empty slots are skipped, but each card keeps its own index i as its slot position.
			if (card != null)
			{
				_sequencer.AddStep(
                    new CreateCharacterStep(_world.leftSide, card, i, _battle.GetUserCharacter(card), timersManager, locationToUse, _world.shadowsContainer)
                );
			}
		}

		_sequencer.AddStep(new InitWorldGUIStep(_battle, _world));
		_sequencer.Star();
	}

	void CreationEnded()
	{
		// The sequencer is disposed and cleared before the load callback runs, and that callback
		// is cleared so it fires only once.
		_sequencer.Dispose();
		_sequencer = null;
		_onInitEnded();
		_onInitEnded = null;
	}

	protected override void Opening()    
	{
		base.Opening();

        loc.tutorialManager.UpdateScreenZ(this);
		//Start the first wave
		loc.tutorialManager.ListenEvent("ingameCreated");
		loc.appBackground.SetActive(false);
		_world.StartGame(_battle, false);
        _world.hud.InitAutoBattle(_battle, this.timersManager);
        // The wave index starts at 0 here, and EndWave advances it.
        _battle.waveIndex = 0;
		_timerBattle = timersManager.CreateTimer();
		// The elapsed time of this timer is what the stage reports send when the stage ends.
		_timerBattle.Start(TimeSpan.FromHours(5));
		_world.hud.locked = true;

        // The first wave screen is shown with doIn false, while GoToNextWave passes true for later
        // waves.
        ShowWaveScreen(StartWave, false);

        _world.InitializeWaveState(_singlePlayerData);
    }

    protected override void GoOffState ()
    {
        loc.appBackground.SetActive(true);
        base.GoOffState();
    }

    void ShowWaveScreen(Action onEnded, bool doIn)
	{
		GoToSection("StartWave", new WaveStartScreen.ScreenData(_battle, _location, timersManager, _world.rightSide, _world, onEnded, doIn));
	}
	
	void WaitNextWave()
	{
		_world.timersManager.Wait(TimeSpan.FromSeconds(timeBetweenWave), GoToNextWave);
	}
	
	void GoToNextWave()
	{
		_blockPopUps = true;
		ShowWaveScreen(StartWave, true);
	}
	/// <summary>
	/// Runs at the start of every wave, including the first.
	/// </summary>
	void StartWave()
	{
		_world.DisposeStatusBarBossCardEvent (_singlePlayerData);
		
		// The wave is the last one when waveIndex reaches Waves.Count - 1; for example, with 3
		// waves that is index 2. Only then can user cards celebrate, and the boss music starts.
		bool isLastWave = (_battle.waveIndex >= _location.Waves.Count - 1);
		_world.userCardCanCelebrate = isLastWave;
        if(isLastWave)
        {
            var bossBattleMusicClip = Resources.Load("Sounds/Littledom_Bosstheme") as AudioClip;
            MusicSetting music = new MusicSetting();
            music.loop = bossBattleMusicClip;
            music.doFadeIn = true;
            music.doFadeOut  = true;
            music.fadeInDurationSec = 1;
            music.fadeOutDurationSec = 1;
            loc.musicPlayer.ChangeMusic(music);
        }
		_world.rightSide.DoIntro();

		// The last wave shows the caution message and the others show the ready message, and both
		// continue with StartGameplay.
		GoToSection(isLastWave ? "MessageCaution" : "MessageReady", new MessageScreen.ScreenStateData(StartGameplay ));
    }

	int GetAmountEnemiesKilledOnBattle()
	{
		int numberOfEnemiesKilled = 0;
		foreach (var characterState in _battle.userCards) {
			numberOfEnemiesKilled += characterState.stats.totalKills;
		}
		return numberOfEnemiesKilled;
	}

	/// <summary>
	/// The user cards' kills and the used potions are counted over the whole battle, so the stage
	/// totals are read from them when it ends.
	/// </summary>
	void UpdateBattleTotals()
	{
		_enemiesKilledOnBattle = GetAmountEnemiesKilledOnBattle();
		_potionsTotalOnBattle = new List<Potion>(_battle.usedPotions);
	}
	
	void StartGameplay()
	{
		_blockPopUps = false;
		// The previous wave's manager is disposed before a new one is created for this wave.
		if (_gameplayManager != null)
		{
			_gameplayManager.Dispose();
		}
		_gameplayManager = new GameplayManager(_battle, _world, _singlePlayerData, timersManager, TryEndBattle, _location);
		_gameplayManager.Start();
		loc.tutorialManager.ListenEvent("startWave");
	}
	
	/// <summary>
	/// Called with gameplay's continuation. If opponents remain, the wave was lost and the
	/// continuation waits on the resurrect popup. Otherwise it is answered false and the wave ends.
	/// </summary>
	void TryEndBattle(Action<bool> onEnded)
	{
		if (_battle.HasOpponentCardsAlive())
		{
            _result = GameResultType.LOSE;
			_resurrectionCallback = onEnded;
			ShowResurrect();
		} else {
			onEnded (false);
			EndWave ();
		}
    }
    LocationWave CurrentLocationWave
	{
		get
		{
			return _location.GetWaveById(GetCurrentWaveId());
		}
	}

	void ShowResurrect()
	{
		ModelLocator.instance.navigationManager.OpenSection<ResurrectPopup>((resurrectPopup) => {
			resurrectPopup.Resurrect = ResurrectionCallback;
			resurrectPopup.NoResurrect = NoResurrectCallback;
			resurrectPopup.SinglePlayerGame = _singlePlayerData;
		}, false);
	}

	void ResurrectionCallback()
	{
		// Counted here so the stage reports can include it.
		_resurrectionAmount++;

		//Report resurrection
		int turn = _battle.waveIndex + 1;
		if (_singlePlayerData.IsGameEvent)
			Reporting.EventResurrectUse(_location, _resurrectionCost, turn);
		else
			Reporting.StageUserResurrect(_location, turn, _resurrectionCost, _battle);
		
		_world.SetInteractivity(false);
		// Passing true tells the waiting gameplay to resurrect, and the callback is then cleared
		// so it fires only once.
		_resurrectionCallback(true);
		_resurrectionCallback = null;
	}
	
	void NoResurrectCallback()
	{
		_resurrectionCallback(false);
		_resurrectionCallback = null;

		// This path reports code 2, while EndWave's win path reports 1 and Quit reports 3.
		UpdateBattleTotals();
		if (_singlePlayerData.IsGameEvent)
			Reporting.EventStageEnded(_singlePlayerData, 2, _enemiesKilledOnBattle, _isFirstTimePlayStage, _potionsTotalOnBattle, GetCoinsAccumulateRewards(), (int)_timerBattle.ElapsedTime().TotalSeconds, _resurrectionAmount);
		else
			Reporting.StageEnded(_singlePlayerData, 2, _enemiesKilledOnBattle, _isFirstTimePlayStage, _potionsTotalOnBattle, GetCoinsAccumulateRewards(), (int)_timerBattle.ElapsedTime().TotalSeconds, _resurrectionAmount);

		SendGameResultData(_result);
	}

	void EndWave()
	{
		//Advance wave, if we go past the final wave we finish the battle(session)
        _battle.waveIndex++;
		// The gameplay manager receives the new index before the check for the end of the stage.
		_gameplayManager.CurrentWaveId = _battle.waveIndex;
        // Going past the final wave wins the stage. For example, with 3 waves the index becomes 3
        // after the third wave is cleared.
        if (_battle.waveIndex >= _location.Waves.Count)
		{
			UpdateBattleTotals();
			if (_singlePlayerData.IsGameEvent)
				Reporting.EventStageEnded(_singlePlayerData, 1, _enemiesKilledOnBattle, _isFirstTimePlayStage, _potionsTotalOnBattle, GetCoinsAccumulateRewards(), (int)_timerBattle.ElapsedTime().TotalSeconds, _resurrectionAmount);
			else
				Reporting.StageEnded(_singlePlayerData, 1, _enemiesKilledOnBattle, _isFirstTimePlayStage, _potionsTotalOnBattle, GetCoinsAccumulateRewards(), (int)_timerBattle.ElapsedTime().TotalSeconds, _resurrectionAmount);

            _result = GameResultType.WIN;
			SendGameResultData(_result);
		} 
		else
		{
			if (_singlePlayerData.IsGameEvent)
				Reporting.EventBattleEnd(_singlePlayerData, _battle.waveIndex, _battle);
			else
				Reporting.BattleEnd(_singlePlayerData, _battle.waveIndex, _battle);
			
			WaitNextWave();
		}
	}

	public override void SetInteractivity(bool enabled)
	{
		base.SetInteractivity(enabled);
		if (_world != null)
			_world.SetInteractivity(enabled);
	}

	int GetCoinsAccumulateRewards()
	{
		return _singlePlayerData.RewardSoft;
	}

    void SendGameResultData(GameResultType result)
	{
		_blockPopUps = true;
		loc.navigationManager.OpenLoader("Loading");

        var data = new GameResultData();

        var validCards = new List<string>();
        // Only non-null card slots are listed as cards used.
        for (var i = 0; i < _singlePlayerData.playerCards.Length; i++)
        {
            if (_singlePlayerData.playerCards[i] != null)
            {
                validCards.Add(_singlePlayerData.playerCards[i].Id);
            }
        }

        data.cardsUsed = validCards.ToArray();
        data.location = _location.Id;
		data.inventoryResultData = new InventoryResultData();
        foreach (var potion in _battle.usedPotions)
		{
			data.inventoryResultData.AddItemUsed(potion.Id, ArticleType.POTION);
		}

        data.result = result;
		data.ResurrectionCost = _resurrectionCost;

		data.TotalDamageDone = _battle.opponentCards.Sum(oppCard => oppCard.HitPointsDamage);

		loc.MetricEvent(METRIC_END_SINGLEPLAYER);
		
		loc.contentTester.UpdateLocations(_location.Id);
		loc.contentTester.lastResult = result;
		
		// The reply arrives in OnOkSinglePlayerEndGame, which closes the loader opened above.
		loc.EndGameService.EndSinglePlayerGame(data, _singlePlayerData, OnOkSinglePlayerEndGame);
    }

    void OnOkSinglePlayerEndGame(EndGameData endGameData)
	{
		loc.navigationManager.CloseCurrentLoader();

		// After a quit no game over screen is shown. Events go to their landing screen, and other
		// stages show an interstitial and then the world map.
		if(_quit)
		{
			if(_singlePlayerData.IsGameEvent)
			{
				_singlePlayerData.GoToEventLandingScreen(_result);
			}
			else
			{
				FyberHelper.ShowInterstitial(() => { GoToSection("WorldMap");});
			}
			return;

		}

		_world.rightTopHudItems.SetActive(false);
		
		GameOverScreen.GameOverData data = new GameOverScreen.GameOverData();
		data.rewards = GetEndGameRewards(endGameData);
		data.won = (_result == GameResultType.WIN);
		data.SinglePlayerGameData = _singlePlayerData;
		_singlePlayerData.EndGameData = endGameData;

		// A win opens the win popup, and a loss opens the failed feedback screen with the same
		// data.
		if (data.won)
		{
			GoToSection("PopupWinLose", data);
            return;
        }

		GoToSection("FeedbackFailed", new MessageScreen.ScreenStateData { Parameters = data });
    }
	
	GameOverRewards GetEndGameRewards(EndGameData data)
	{
		GameOverRewards rewards = new GameOverRewards(data, _singlePlayerData);

       	// The level Id must parse as an integer, or int.Parse throws.
       	rewards.lastLevel = int.Parse(data.LevelBeforeGameEnded.Id);
        rewards.energyBonus = data.LevelBeforeGameEnded.MaxEnergyReward;

        rewards.startXP = data.XPBeforeGameEnded;

		rewards.limitXP = data.LevelBeforeGameEnded.RequiredXP;
		// Example: with limitXP 1000, startXP 900 and location XP 300, xpToNext is -200.
		// receivedXP then becomes 300 - 200 = 100, the part that fits before the limit.
		rewards.xpToNext = rewards.limitXP - (rewards.startXP + _location.XP);
		rewards.receivedXP = _location.XP;

		rewards.receivedXP -= Math.Max(rewards.startXP + _location.XP - rewards.limitXP, 0);
		
		return rewards;
	}
	
	public void ShowCharacterInfoPopUp()
	{
		// Ignored while popups are blocked.
		if (_blockPopUps)
			return;
		
		GoToSection("CharacterInfoPopUp", new CharacterInfoPopUp.ScreenData(_battle.GetAllAliveCharacters(), _world));
	}
	
	public bool ShowPause(Action<bool> endCallback)
	{
		// Returns false and opens nothing while popups are blocked. Otherwise it blocks them until
		// the pause screen answers, then unblocks them before passing on the quit choice.
		if (!_blockPopUps)
		{
			_blockPopUps = true;
			GoToSection("PauseGame", new PauseData(quit =>
			{
				_blockPopUps = false;
				endCallback(quit);
			}));
			return true;
		}
		
		return false;
	}
	
	public void Quit()
	{
		// Quitting always counts as a loss and sets _quit, so the end game reply leaves for the
		// map or the event screen.
		_blockPopUps = true;
        _result = GameResultType.LOSE;
		loc.contentTester.lastResult = _result;
        _quit = true;

		UpdateBattleTotals();
		if (_singlePlayerData.IsGameEvent)
			Reporting.EventStageEnded(_singlePlayerData, 3, _enemiesKilledOnBattle, _isFirstTimePlayStage, _potionsTotalOnBattle, GetCoinsAccumulateRewards(), (int)_timerBattle.ElapsedTime().TotalSeconds, _resurrectionAmount);
		else
			Reporting.StageEnded(_singlePlayerData, 3, _enemiesKilledOnBattle, _isFirstTimePlayStage, _potionsTotalOnBattle, GetCoinsAccumulateRewards(), (int)_timerBattle.ElapsedTime().TotalSeconds, _resurrectionAmount);

		SendGameResultData(_result);
	}

	
	public override void Dispose ()
	{
	    // The gameplay manager and the sequencer may be null here, but _battle, _worldDef and
	    // timersManager are used without checks.
	    if (_gameplayManager != null)
	        _gameplayManager.Dispose();
	    if (_sequencer != null)
	        _sequencer.Dispose();
	    _battle.Dispose();
	    
	    _worldDef.TryDestroyPrefab ();
		if (_timerBattle != null)
		{
			_timerBattle.Stop();
			_timerBattle = null;
		}
		// Clears every timer in the shared timers manager, including those handed to the world and
		// gameplay.
		timersManager.Clear();
	    _world = null;
	    _worldDef = null;
	    _sequencer = null;
		_singlePlayerData = null;
	    _gameplayManager = null;
		_battle = null;
		
		base.Dispose ();
	}
}
