/*
 * Drives one battle character on the field. Create builds its skinned model, bone animation,
 * hitbox, rare-info spot, optional status bar and selection marker, and gives the animation queue
 * and a CharacterAttackPlayer the same TimersManager. Hit, taunt, celebrate and idle requests
 * queue ModelData actions on the animator. Attacks go to CharacterAttackPlayer, which calls back
 * here when the sequence ends. Death, resurrection and intro jumps toggle the model, status bar
 * and HUD tile, while RefreshVisualStates keeps an ordered list of status names whose first entry
 * owns the visible effect. Dispose assumes Create has run, since it dereferences modelData without
 * a check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Commons;
using System.Linq;

public class CardCharacterController : MonoBehaviour, IDisposable
{
	private const string STATUS_BAR_NAME = "StatusBars";
	private const string SELECTION_NAME = "Selection";
	private const string RARE_SPOT_NAME = "SpotUserRare";
	
	public BoxCollider boxCollider;
	
	/// <summary>
	/// Resolves to the assigned side's transform, so side must be set before this is read.
	/// </summary>
	public Transform detachedParent
	{
		get
		{
			return side.transform;
		}
	}
	public Transform position;//root of Model, anchor to compute bone's position
	public Transform fxPosition;
	public int positionIdx;
	public ModelData modelData { get; set; }
	public BoneAnimation boneAnim
	{
		get {return modelData.boneAnim;}
	}
	public SideData side;
	public BattleHUDCharacterTile hudItem;
	public AnimationQueueManager animator;
	private Material _skinMaterial;
	public Material defaultMaterial;
	
	#region ATTACK
	private CharacterAttackPlayer _attackPlayer;
	/// <summary>
	/// Set in Create from the card's AnimationSpeed, read as milliseconds.
	/// </summary>
	public TimeSpan jumpDuration
	{
		get {return _jumpDuration;}
	}
	/// <summary>
	/// The attack player reports its next index minus one, so this is -1 before the first attack
	/// starts and 0 while the first one plays.
	/// </summary>
	public int currentAttackIndex
	{
		get {return _attackPlayer.currentAttackIndex;}
	}
	public bool canJump
	{
		get {return _attackPlayer.canJump;}
	}
	private String _modelId;
	private GameObject _attackPosContainer;
	public GameObject attackPosContainer {
		get {return _attackPosContainer;}
	}
	#endregion
		
	#region HIT POINTS
	
	public float blinkMax = 0.8f;
	public float blinkTime = 1.5f;
	private FullTimer _blinkTimer;
	#endregion
	
	#region DEATH
	private TimeSpan _jumpDuration;
	private GameObject _modelGameObject;
	private TimersManager _timersManager;
	private DeathScript _deathPrefab;
	private GameObject _deathGameObject;
	protected SimpleTimer _dieTimer;
	protected SimpleTimer _celebrateTimer;
	/// <summary>
	/// Set by CreateDeath, DieStunned and DieEscaping, and cleared only by Resurrection.
	/// </summary>
	private bool _showingDeath = false;
	public bool showingDeath
	{
		get{return _showingDeath;}
	}
	#endregion
	
	#region STATUS
	/// <summary>
	/// True when the bar came through SetStatusBar. Such a bar is never destroyed by Dispose, and
	/// Hide and the intro methods leave its visibility alone.
	/// </summary>
	private bool _isExternalStatusBar = false;
	private StatusBar _statusBar;
	private System.Action _callback;
	private GameObject _rareSpot;
	public bool infoSpotVisible
	{
		get{return _rareSpot.activeSelf;}
		set{_rareSpot.SetActive(value);}
	}
	#endregion
	
	#region SELECTION
	private TargetSelection _selectionDisplayer;
	public SelectionDisplayer targetSpot { get; set; }
	public TargetSelection selectionDisplayer
	{
		get{return _selectionDisplayer;}
	}
	#endregion
	
	#region VISUAL EFFECTS OF STATUSES
	/// <summary>
	/// Active status names, ordered so that index 0 is the one whose effect is shown. Newly added
	/// states are inserted at the front.
	/// </summary>
	private readonly List<String> _states = new List<String>();
	
	public String currentState
	{
		get
		{
			// Null when no status is active.
			return _states.Count > 0 ? _states[0] : null;
			
		}
	}
	#endregion
	
	/// <summary>
	/// creates the character 
	/// called only by Pool
	/// </summary>
	public void Create(
		String modelId, 
		int level, 
		TimersManager timersManager, 
		Rarity rarity, 
		bool createStatusBar, 
		Card card,
		GameObject shadowLayer,
		GameObject attackPosContainer
		)
	{
		// The model id must be stored before CreateModel, because the model, its bone animation
		// and later the death prefab are all looked up by it.
		_modelId = modelId;
		_attackPosContainer = attackPosContainer;
		_timersManager = timersManager;
		// CreateModel fills modelData, which the next line writes to and CreateRareSpot parents
		// under, so it must run first.
		CreateModel(_timersManager, shadowLayer, card.MaterialId);
		
		modelData.jumpHeight = card.JumpParabola;
		// For example, an AnimationSpeed of 600 gives a jump lasting 0.6 s.
		_jumpDuration = TimeSpan.FromMilliseconds(card.AnimationSpeed);
		
		// The blink timer must exist before EnableWarningHPFX below, which reads its isPlaying.
		_blinkTimer = _timersManager.CreateFullTimer();
		_blinkTimer.onRunning = Blinking;
		
		CreateRareSpot();
		
		// Without a bar, _statusBar stays null. UpdateHitpoints and UpdateSpecial then return
		// early.
		if (createStatusBar)
		{
			CreateStatusBar(card.IsBoss);
			_statusBar.SetLevel(level);
			_statusBar.SetClass(card);
		}
		
		EnableWarningHPFX(false);
		
		CreateSelectionDisplayer(card.IsBoss);
	}

	void Blinking ()
	{
		// The value runs as -18*(1-r)^2+1 for timer ratio r. At r=0 it is -17, at r=0.5 it is
		// -3.5, and at r=1 it is 1.
		float invRatio = 1 - _blinkTimer.timeRatio;
		SetBlink(invRatio*invRatio * -18 + 1);
	}
	
	private void SetBlink(float ratio)
	{
	}
	
	public void EnableWarningHPFX(bool enable)
	{
		// Starting happens only when the timer is idle and stopping only when it runs, so
		// repeating the same flag does nothing. Stopping also resets the blink to 0.
		if (!_blinkTimer.isPlaying && enable)
		{
			_blinkTimer.Start(TimeSpan.FromSeconds(blinkTime), true);   
		}
		else if (_blinkTimer.isPlaying && !enable)
		{
			_blinkTimer.Stop();
			SetBlink(0);
		}
	}
	
	private void CreateRareSpot()
	{
		_rareSpot = loc.InstantiateObj(RARE_SPOT_NAME, "Prefabs/Ingame");
		_rareSpot.transform.parent = modelData.StatesCenteredPositon;
		_rareSpot.transform.localPosition = Vector3.zero;
		infoSpotVisible = false;
	}
	
	private void CreateModel(TimersManager timersManager, GameObject shadowLayer, String skinId)
	{
		// The pooled material is cloned, so per-character changes to _skinMaterial do not touch
		// the shared original.
		_skinMaterial = GameObject.Instantiate(CharacterModelsPool.GetMaterial(skinId)) as Material;
		_modelGameObject = CharacterModelsPool.CreateModel(_modelId, transform);
		CreateBoneAnim(timersManager, shadowLayer);
		// Runs after CreateBoneAnim because it searches the bone animation's hierarchy.
		InitHitbox();
	}
	
	private void CreateBoneAnim(TimersManager timersManager, GameObject shadowLayer)
	{
		modelData = _modelGameObject.GetComponent<ModelData>();
		modelData.boneAnim = CharacterModelsPool.GetBoneAnimation(_modelId, _modelGameObject.transform, _skinMaterial);
		modelData.FillPositionData();
		
		// The animator is initialised with the timers before its anims are assigned and the first
		// idle is queued.
		animator.Init(timersManager);
		animator.anims = boneAnim;
		ForceIdleAction(false);
		
		// Created last because its constructor reads boneAnim trigger frames and
		// modelData.shadowPrefabPath through this controller.
		_attackPlayer = new CharacterAttackPlayer(this, timersManager, shadowLayer);
	}
	
	/// <summary>
	/// DO NOT CALL ON INGAME
	/// </summary>
	public void Dispose()
	{
		if (_attackPlayer != null)
		{
			_attackPlayer.Dispose ();
		}
		
		if (animator != null)
		{
			animator.ClearQueue();
		}

		if (_rareSpot != null) {
			GameObject.Destroy(_rareSpot);
			_rareSpot = null;
		}
		
		if (_deathGameObject != null)
		{
			// The death prefab gives back its bone before its instance is destroyed.
			_deathPrefab.ReleaseBone();
			GameObject.Destroy(_deathGameObject); //release the prefab instance
		}
		
		// Returns the bone animation to the pool before the reference is cleared.
		if (modelData.boneAnim != null)
		{
			CharacterModelsPool.ReleaseBoneAnimation(modelData.boneAnim);
		}
		
		modelData.boneAnim = null;            //release the bone
		
		GameObject.Destroy(_modelGameObject); //release the prefab instance
		
		if (_selectionDisplayer != null)
		{
			GameObject.Destroy(_selectionDisplayer.gameObject);
		}
		// A bar supplied through SetStatusBar was not created here, so only internally created
		// bars are destroyed.
		if (!_isExternalStatusBar && _statusBar != null)
		{
			GameObject.Destroy(_statusBar.gameObject); 
		}
		
		_modelGameObject = null;
		_statusBar = null;
		_selectionDisplayer = null;
		modelData = null;
		animator.anims = null;
	}
	
	private void InitHitbox()
	{
		// If the model carries its own BoxCollider, it replaces the serialized one, and the old
		// one is destroyed. Otherwise the existing boxCollider stays.
		BoxCollider box = GetHitbox(boneAnim.gameObject);
		
		if(box != null)
		{
			GameObject.Destroy(boxCollider);
			boxCollider = box;
		}
	}
	
	private BoxCollider GetHitbox(GameObject obj)
	{
		// Depth-first search in child order. For children A(B with box) and C(box), B's collider
		// is found before C's. A non-box collider yields null for that branch, and the search
		// moves on to the siblings.
		for(int i = 0; i < obj.transform.childCount; i++)
		{
			// HIT BOXES ARE THE FIRST CHILD
			Transform child = obj.transform.GetChild(i);
			
			if(child.gameObject.collider != null) return child.gameObject.collider as BoxCollider;
			
			BoxCollider box = GetHitbox(child.gameObject);
			if(box != null) return box;
		}
		
		return null;
	}
	
	private void CreateStatusBar(bool isBoss)
	{
		_isExternalStatusBar = false;
		_statusBar = loc.InstantiateObj(STATUS_BAR_NAME, "Prefabs/Ingame").GetComponent<StatusBar>();
		_statusBar.transform.parent = position;
		// Boss bars sit 20 units further left.
		_statusBar.transform.localPosition = new Vector3(isBoss ? -20 : 0, 0, 0);
		_statusBar.InitTimer(_timersManager);
	}
	
	public void SetStatusBar(StatusBar status)
	{
		_isExternalStatusBar = true;
		_statusBar = status;
		_statusBar.InitTimer(_timersManager);
	}
	
	private void CreateSelectionDisplayer(bool isBoss)
	{
		_selectionDisplayer = (loc.InstantiateObj(SELECTION_NAME, "Prefabs/Ingame")).GetComponent<TargetSelection>();
		_selectionDisplayer.transform.parent = position;
		// Boss selection markers are raised 80 units.
		_selectionDisplayer.transform.localPosition = new Vector3(0, isBoss ? 80 : 0, 0);
		_selectionDisplayer.Hide();
	}
	
	public void DoAttackAction(List<AttackType> attack, Action callback, CharacterState target, TimeSpan jumpDuration)
	{
		UnityEngine.Debug.Log("CardCharacterController.DoAttackAction()");
		_callback = callback;
		// Pending queued actions are cleared before the attack player takes over the bone
		// animation.
		animator.ClearQueue();
		
		
		_attackPlayer.PlayAnimation(attack, target, jumpDuration, OnAttackAnimEnded);
		// canJump is computed inside PlayAnimation, so it is valid only after that call. The bar
		// fades and the target spot hides only when the character jumps away.
		if (_attackPlayer.canJump) 
		{
			_statusBar.TryPlayFadeOut();
			TryHideTargetSpot();
		}
	}
	
	
	private void OnAttackAnimEnded()
	{
		// Mirrors DoAttackAction, restoring the bar and spot only for jumping attacks, then runs
		// the stored callback.
		if (_attackPlayer.canJump) 
		{
			_statusBar.TryPlayFadeIn();
			TryShowTargetSpot();
		}
		if (_callback != null) _callback();
	}
	
	public void TryHideTargetSpot()
	{
		if (targetSpot != null) targetSpot.HideCurrent();
	}
	
	public void TryShowTargetSpot()
	{
		if (targetSpot != null) targetSpot.ShowCurrent(this);
	}
	
	public void DoAttackedAction()
	{
		animator.ClearQueue();
		animator.Create(modelData.ACTION_GETTINGHIT);
	}
	
	public void DoTauntAction()
	{
		animator.ClearQueue();
		animator.Create(modelData.ACTION_TAUNT);
	}
	
	public void DoCelebrateAction()
	{
		// Each character waits a random 0 to 0.75 s before celebrating.
		float delay = UnityEngine.Random.Range(0f,0.75f);
		
		_celebrateTimer = _timersManager.CreateTimer(DoCelebrateAnim);
		_celebrateTimer.Start(TimeSpan.FromSeconds(delay));
	}

	void DoCelebrateAnim()
	{
		animator.ClearQueue();
		animator.Create(modelData.ACTION_CELEBRATING);
	}
	
	public void DoIdleAction(bool isStunned)
	{
		if(!isStunned) animator.Create(modelData.ACTION_IDLE);
		else animator.Create(modelData.ACTION_WEAKENED);
	}
	
	public void ForceIdleAction(bool isStunned)
	{
		if(!isStunned) animator.Create(modelData.ACTION_IDLE);
		else animator.Create(modelData.ACTION_WEAKENED);
	}
	
	public Transform GetAttackPositionByAttackType(AttackType att)
	{
		return modelData.GetAttackPositionByAttackType(att);
	}
	
	public Transform GetDefendPositionByAttackType(AttackType att)
	{
		// Attacks targeting "Special" use the side's shared FX position instead of a bone on this
		// model.
		if (att.Target == "Special")
			return side.specialFXsPosition;
		else
			return modelData.GetDefendPositionByAttackType(att);
	}
	
	#region DIE / RESURRECT / SPAWN DEAD
	public void Die()
	{
		// CreateDeath returns false once a death object exists, so repeated Die calls do nothing.
		// The model is hidden 0.5 s later through Hide.
		if (!CreateDeath()) return;
		_deathPrefab.StartTimer(_timersManager);
		
		_dieTimer = _timersManager.CreateTimer();
		_dieTimer.onEnded = this.Hide;
		_dieTimer.Start(TimeSpan.FromSeconds(0.5));
	}
	
	private bool CreateDeath()
	{
		if (_deathGameObject != null) return false;
		// Loads the prefab at "AnimationModels/" plus the model id plus "Death". For id X this is
		// "AnimationModels/XDeath".
		_deathGameObject = UnityEngine.Object.Instantiate(Resources.Load("AnimationModels/"+_modelId+"Death")) as GameObject;
		_deathGameObject.transform.parent = transform;
		_deathGameObject.transform.localPosition = Vector3.zero;
		_deathGameObject.transform.localScale = Vector3.one;
		_deathPrefab = _deathGameObject.GetComponent<DeathScript>();
		_showingDeath = true;
		return true;
	}
	
	public void SpawnDead()
	{
		if (!CreateDeath()) return;
		// Hides the model at once and stops the death animation, giving an already-dead pose.
		Hide();
		_deathPrefab.StartTimer(_timersManager);
		_deathPrefab.boneAnim.Stop();
	}
	
	#endregion
	
	#region DIE BY MEANS
	
	/// <summary>
	/// for a character which dies inside their special move
	/// </summary>
	public void DieStunned()
	{
		// Marks death without a death prefab. Unlike DieEscaping, this does not clear the queue
		// before queuing the weakened action.
		_showingDeath = true;
		_statusBar.visible = false;
		_selectionDisplayer.Hide();
		
		animator.Create(modelData.ACTION_WEAKENED);
	}
	
	public void DieEscaping()
	{
		_showingDeath = true;
		_statusBar.visible = false;
		_selectionDisplayer.Hide();
		
		animator.ClearQueue();
		animator.Create(modelData.ACTION_JUMPBACK, EndDieEscaping);
	}
	
	private void EndDieEscaping()
	{
	}
	
	#endregion
	
	#region HIDE / SHOW
	
	public void DisposeStatusBar()
	{
		// Only drops the reference and destroys nothing. Afterwards the null-guarded updates skip
		// the bar.
		_statusBar = null;
	}
	
	public void Hide()
	{
		// External bars keep their visibility.
		if (_statusBar != null && !_isExternalStatusBar) _statusBar.visible = false;
		if (hudItem != null) hudItem.StateDead();
		_selectionDisplayer.Hide();
		modelData.gameObject.SetActive(false);
	}
	
	public void Show()
	{
		// Expects a non-null _statusBar unless the bar is external.
		if (!_isExternalStatusBar) _statusBar.visible = true;
		if (hudItem != null) hudItem.StateAlive();
		modelData.gameObject.SetActive(true);
		ForceIdleAction(false);
	}
	
	public void Resurrection()
	{
		// In Unity a destroyed object compares equal to null, so after this CreateDeath can build
		// a new death object on the next Die.
		GameObject.Destroy(_deathGameObject);
		_showingDeath = false;
		Show();
	}
	#endregion
	
	#region INTRO
	
	public void PrepareToIntroJump(Vector3 position)
	{
		if (_statusBar != null && !_isExternalStatusBar) _statusBar.visible = false;
		// Places the model at its intro start before DoIntroJump runs.
		modelData.transform.position = position;
	}
	
	public void DoIntroJump(Transform startPos, TimeSpan duration)
	{
		animator.ClearQueue();
		_attackPlayer.DoIntroJump(startPos, transform, duration, IntroEnded);
		modelData.transform.position = startPos.position; //we need a proper height to jump from
	}
	
	void IntroEnded()
	{
		if (_statusBar != null && !_isExternalStatusBar) 
		{
			_statusBar.visible = true;
			_statusBar.TryPlayFadeIn();
		}
	}
	
	#endregion
	
	#region STATES
	
	public int lastHP { get; set; }
	public void UpdateHitpoints(CharacterState state)
	{
		// The maximum comes from the card's HitPoints and the current value from the battle state.
		// lastHP changes only when a bar exists.
		UpdateHitpoints(state.userCard.HitPoints, state.hitPoints);
	}
	
	private void UpdateHitpoints(int max ,int current)
	{
		if (_statusBar == null) return;
		_statusBar.maxHP = max;
		_statusBar.setHitPoints(current);
		lastHP = current;
	}
	
	public int lastEnergy { get; set; }
	public void UpdateSpecial(CharacterState state)
	{
		UpdateSpecial (state.maxEnergy,state.energyBar);
		if (hudItem != null)
		{
			// A dead character shows dead. A living one shows the special-move tile when its
			// energy bar is full, and the normal tile otherwise.
			if (state.isAlive)
				if (state.energyBarFilled)
					hudItem.ShowSpecialMove();
				else
					hudItem.ShowNormal();
			else
				hudItem.StateDead();
		}
	}
	
	private void UpdateSpecial(int max, int current)
	{
		if (_statusBar == null) return;
		_statusBar.maxSpecialMove = max;
		_statusBar.setSpecialMove(current);
		lastEnergy = current;
	}
	
	/// <summary>
	/// Worked example: with _states [A,B] and active [B,C], A is removed and stopped, and prevState
	/// becomes null. Then C is inserted, giving [C,B], and C is created. With _states [A,B] and
	/// active [A,B,C], nothing is removed, C goes to the front, and A is stopped while C is
	/// created. From empty with active [D,E], the result is [E,D].
	/// </summary>
	public void RefreshVisualStates(StatesVisualEffectsManager stateFXs,
		List<String> activeStates, bool specialEnabled)
	{
		String prevState = currentState;
		
		//remove missing
		for (int i = _states.Count - 1; i >= 0; --i)
		{
			String state = _states[i];
			
			if (!activeStates.Contains(state))
			{
				_states.RemoveAt(i);
				
				//the current state is deleted
				if (state == prevState) 
				{
					stateFXs.StopState(this, prevState);
					prevState = null;
				}
			}
		}
		
		if (prevState != null) prevState = currentState; //stays null when _states[0] was removed so the next first state is created
		
		//add new and in order
		foreach (String state in activeStates)
		{
			if (!_states.Contains(state)) 
				_states.Insert(0, state);
		}
		
		if (currentState != prevState) //if there is a new first state
		{
			// prevState may be null here when the old first state was already stopped above.
			stateFXs.StopState(this, prevState);
			stateFXs.CreateState(this, currentState);
		}
		
		if (specialEnabled)
			stateFXs.CreateState(this, "special");
		else
			stateFXs.StopState(this, "special");
		
		// Expects a status bar to exist.
		_statusBar.ShowActiveStates(_states);
	}
	
	#endregion
	
	/// <summary>
	/// Shorthand for the ModelLocator singleton used to instantiate prefabs and find children.
	/// </summary>
	private ModelLocator loc
	{
		get{return ModelLocator.instance;}
	}
}
