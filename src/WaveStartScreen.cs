using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Screen shown at the start of each battle wave. It updates the wave info, draws a progress bar
/// and replaces the previous opponents with the new wave's. ReadingParameters copies the ScreenData
/// into the state data, and GoOnState then starts the change and builds the bar. StartChange queues
/// a destroy step for each old opponent card, resets the battle's opponents, creates the new ones
/// with an AI chosen from the wave's strategy, and queues a create step per enemy. The screen
/// closes only after both the step sequence and the minTime wait have finished, and onEnded runs
/// 0.1 s after going off.
/// </summary>
public class WaveStartScreen : ScreenFadeable<WaveStartScreen.ScreenState>
{
	/// <summary>
	/// Wait before the step sequencer starts, counted from StartChange.
	/// </summary>
	private static readonly System.TimeSpan CREATION_DELAY = System.TimeSpan.FromSeconds(0.4);
	private const string FOCUS_DAMAGE_AI = "FocusDamage";
	private const string SPREAD_DAMAGE_AI = "SpreadDamage";

	public class ScreenState {
		public int waveIndexToDisplay {
			// One-based for display: waveIndex 0 is shown as wave 1.
			get { return battle.waveIndex + 1; }
		}
		public int totalWaves {
			get { return location.Waves.Count; }
		}

		public BattleState battle;
		public World world;
		public Location location;
		public Commons.TimersManager characterTimer;
		public SideData enemiesSide;
		public System.Action onEnded;
	}
	
 	public class ScreenData {
		/// <summary>
		/// Defaults doIn to true.
		/// </summary>
		public ScreenData(BattleState battle, Location location, Commons.TimersManager characterTimer, SideData enemiesSide, World world, System.Action onEnded) : this(battle, location, characterTimer, enemiesSide, world, onEnded, true) {}

		public ScreenData(BattleState battle, Location location, Commons.TimersManager characterTimer, SideData enemiesSide, World world, System.Action onEnded, bool doIn) {
			this.world = world;
			this.battle = battle;
			this.location = location;
			this.characterTimer = characterTimer;
			this.enemiesSide = enemiesSide;
			this.onEnded = onEnded;
			this.doIn = doIn;
		}
		public bool doIn;
		public World world;
		public BattleState battle;
		public Location location;
		public Commons.TimersManager characterTimer;
		public SideData enemiesSide;
		public System.Action onEnded;
	}
	
	private ModelLocator loc { 
		get{ return ModelLocator.instance; }
	}
	
	public AlphaAnim alphaFades;
	public GameObject layerProgressBar;
	public GameObject WaveStateGraphic;
	public GameObject BarStateGraphic;
	private StepSequencer _sequencer;
	private bool _changeEnded;
	private bool _timerEnded;
	public float minTime = 1;

	public override void Reset(){
		
	}
	
	protected override void ReadingParameters(object parameters)
	{
		base.ReadingParameters (parameters);
		ScreenData data = (ScreenData)parameters;
		
		stateData.world = data.world;
		stateData.battle = data.battle;
		stateData.location = data.location;
		stateData.characterTimer = data.characterTimer;
		stateData.enemiesSide = data.enemiesSide;
		stateData.onEnded = data.onEnded;
		// doIn is stored on the base screen before it goes on.
		doIn = data.doIn;
		if(!doIn){
			alphaFades.SetAlpha(1);
		}
	}
	
	protected override void GoOnState ()
	{
		base.GoOnState();
		stateData.world.SetWaveInfo(stateData.waveIndexToDisplay, stateData.totalWaves);
		stateData.world.hud.ShowTilesOn();
		StartChange();
		SetProgressBar();
	}
	
	private void SetProgressBar()
	{
		List<LocationWave> waveList = stateData.location.Waves;
		int actualWave = stateData.battle.waveIndex;
		Vector3 localPosB = layerProgressBar.transform.localPosition;
		List<GameObject> stateWaves = new List<GameObject>();
		// Each wave gets a wave graphic with a bar graphic as its child, and the first wave also
		// gets an extra bar set to COMPLETE_INIT.
		for(int i = 0; i < waveList.Count; i++)
		{
			LocationWave wave = waveList[i];
			GameObject waveStateGO = (GameObject)GameObject.Instantiate(WaveStateGraphic);
			if(i==0)
			{
				GameObject FirstState = (GameObject)GameObject.Instantiate(BarStateGraphic);
				FirstState.gameObject.SetActive(true);
				FirstState.gameObject.transform.parent = waveStateGO.gameObject.transform;
				BarProgressStateGraphic FirstStateSkin = FirstState.GetComponent<BarProgressStateGraphic>();
				FirstStateSkin.state = BarProgressState.COMPLETE_INIT;
			}
			GameObject barStateGO = (GameObject)GameObject.Instantiate(BarStateGraphic);
			barStateGO.gameObject.SetActive(true);
			barStateGO.gameObject.transform.parent = waveStateGO.transform;
			BarProgressStateGraphic barStateSkin = barStateGO.GetComponent<BarProgressStateGraphic>();
			waveStateGO.gameObject.SetActive(true);
			waveStateGO.gameObject.transform.parent = layerProgressBar.gameObject.transform;
			WaveProgressStateGraphics waveStateSkin = waveStateGO.GetComponent<WaveProgressStateGraphics>();
			stateWaves.Add(waveStateGO);
			
			// With 4 waves and waveIndex 1: wave 0 is WON with COMPLETE_BAR, wave 1 is CURRENT
			// with INCOMPLETE_BAR, wave 2 is NOTSET with INCOMPLETE_BAR, and wave 3 gets
			// INCOMPLETE_FINAL with BOSS1 if its type is BOSS, otherwise BOSS2.
			if(i < actualWave)
			{
				waveStateSkin.state = WaveProgressState.WON;
				barStateSkin.state = BarProgressState.COMPLETE_BAR;
			}
			else if(actualWave == i)
			{
				waveStateSkin.state = WaveProgressState.CURRENT;
				
				// When the current wave is the last one, it keeps the CURRENT state and gets the
				// final bar, so no boss state is set.
				if(i == waveList.Count - 1)
				{
					barStateSkin.state = BarProgressState.INCOMPLETE_FINAL;
				}
				else
				{
					barStateSkin.state = BarProgressState.INCOMPLETE_BAR;
				}
			}
			else if(i < waveList.Count - 1)
			{
				waveStateSkin.state = WaveProgressState.NOTSET;
				barStateSkin.state = BarProgressState.INCOMPLETE_BAR;
			}
			else
			{
				barStateSkin.state = BarProgressState.INCOMPLETE_FINAL;
				// The enum values are compared through their names.
				if(wave.Type.ToString() == LocationWave.WaveType.BOSS.ToString())
				{
					waveStateSkin.state = WaveProgressState.BOSS1;
				}
				else
				{
					waveStateSkin.state = WaveProgressState.BOSS2;
				}
			}
			
			float distBetweenWaves = barStateSkin.GetBounds().size.x;
			// The step per wave is the wave width plus the bar width: with widths 40 and 60, waves
			// sit at x 0, 100, 200, 300.
			waveStateGO.gameObject.transform.localPosition = new Vector3((waveStateSkin.GetBounds().size.x + distBetweenWaves) * i, 0f, 0f);
			float totalDistance = stateWaves[stateWaves.Count-1].transform.localPosition.x - stateWaves[0].transform.localPosition.x;
			// Worked out from localPosB, captured before the loop, so the shifts do not add up.
			// After the last wave, a 300-unit span moves the layer 150 left of its start, which
			// centres it.
			layerProgressBar.transform.localPosition = new Vector3(localPosB.x - (totalDistance * 0.5f), localPosB.y, localPosB.z);
		}
	}

	void StartChange()
	{
		_sequencer = new StepSequencer(ChangeEnded, true, loc.appTimerManager, System.TimeSpan.FromSeconds(0.3));
		
		// The null check is part of the loop condition, so null opponentCards simply adds no
		// destroy steps.
		for(int i=0; stateData.battle.opponentCards != null && i < stateData.battle.opponentCards.Count; i++)
			_sequencer.AddStep(new DestroyCharacterStep(stateData.battle.opponentCards[i], stateData.world.statesFXManager));

		// The destroy steps already hold the old cards, so the battle's opponent data can be reset
		// before the sequencer runs them.
		stateData.battle.roundIndex = -1;
		stateData.battle.ClearOpponents();
		stateData.battle.ClearSurges();
		stateData.enemiesSide.characters.Clear();

		// waveIndex must be a valid index into Waves, or the list indexer throws
		// ArgumentOutOfRangeException.
		LocationWave actualWave = stateData.location.Waves[stateData.battle.waveIndex];
		List<LocationEnemy> enemies = actualWave.Enemies;
		// Must run before the create steps are built, because each step takes the character that
		// CreateOpponents made for its card.
		stateData.battle.CreateOpponents(enemies, GetAI(actualWave));
		
		for(int i=0; i < enemies.Count; i++)
		{
			UserCard card = enemies[i].EnemyCard;
			_sequencer.AddStep( new CreateCharacterStep(stateData.enemiesSide, card, enemies[i].Position, stateData.battle.GetOpponentCharacter(card), stateData.characterTimer, stateData.location, stateData.world.shadowsContainer));
		}
		
		// Both flags are reset before either wait is started, so only this run's callbacks can
		// close the screen.
		_changeEnded = false;
		_timerEnded = false;
		// Keeps the screen up for at least minTime seconds, even when character creation finishes
		// sooner.
		loc.appTimerManager.Wait(System.TimeSpan.FromSeconds(minTime), TimerEnded);
		loc.appTimerManager.Wait(CREATION_DELAY, _sequencer.Star);
	}
	
	ICharacterInput GetAI(LocationWave wave){
		// Any strategy other than the two known names falls back to OpponentAI.
		switch(wave.AIStrategy ()){
		case SPREAD_DAMAGE_AI: return new SpreadDamageAI();
		case FOCUS_DAMAGE_AI: return new FocusDamageAI();
		default: return new OpponentAI();
		}
	}
	
	/// <summary>
	/// Returns the enemies' cards in list order.
	/// </summary>
	UserCard[] GetEnemyCards(List<LocationEnemy> enemies){
		List<UserCard> enemyCards = new List<UserCard>();
		foreach( LocationEnemy enemy in enemies)
			enemyCards.Add(enemy.EnemyCard);
		return enemyCards.ToArray();
	}

	void ChangeEnded()
	{
		_changeEnded = true;
		TestClose();
	}
	
	private void TimerEnded()
	{
		_timerEnded = true;
		TestClose();
	}
	
	private void TestClose()
	{
		// Whichever of the two callbacks arrives second closes the screen.
		if(_changeEnded && _timerEnded)
		{
			layerProgressBar.SetActive(false);
			Close();
		}
	}
	
	protected override void GoOffState ()
	{
		if(stateData.onEnded != null)
			loc.appTimerManager.Wait(System.TimeSpan.FromSeconds(0.1), stateData.onEnded);
		base.GoOffState();
	}
	
	
	protected override void FillDynamicTextsParameters (Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
		// Values for the placeholders in the screen's dynamic texts, keyed by name.
		target["wave"] = stateData.waveIndexToDisplay;
		target["totalWaves"] = stateData.totalWaves;
		target["location"] = stateData.location.Name;
	}

	protected override ScreenState GetNewStateData(){
		// Factory for the state object that the base screen keeps as stateData.
		return new ScreenState();
	}
}
