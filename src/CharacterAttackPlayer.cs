/*
 * Plays a character's attack sequence by steering its bone animation through named trigger frames.
 * The constructor records, for each clip, the frames of its attack tags and, when a "jumping" clip
 * exists, its jump tags; it also creates a translation timer and a hidden shadow. PlayAnimation
 * jumps only when there is a jump clip, a target and a positive duration. In that case the
 * character jumps beside the target, plays each AttackType in turn, jumps back and calls onEnded;
 * otherwise it attacks in place. ReadTriggers advances all of this as tags fire, and DoIntroJump
 * reuses the same jump path.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Commons;
using System.Linq;

public class CharacterAttackPlayer : IDisposable
{
	/// <summary>
	/// Name of the clip that InitJumping looks up and DoJump plays.
	/// </summary>
	private const String LABEL_JUMPING = "jumping";
	
	//labels set on Maya model
	private const String PRE_JUMP_START = "PreJumpStart";
	private const String PRE_JUMP_FINISH = "PreJumpFinish";
	private const String JUMP_LOOP_START = "JumpLoopStart";
	private const String JUMP_LOOP_FINISH = "JumpLoopFinish";
	private const String LAND_START = "LandStart";
	private const String LAND_FINISH = "LandFinish";
	private const String PRE_ATK_START = "PreAtkStart";
	private const String ATK_START = "AtkStart";
	private const String ATK_END = "AtkEnd";
	private const String POST_ATK_END = "PostAtkEnd";

	private GameObject _shadow;
	private CardCharacterController _character;
	private AnimationStateSM _currentAnim;
	private CharacterState _target;
	private Action _onEnded;

	private List<AttackType> _attack;
	/// <summary>
	/// Index of the next attack to play. DoAttack advances it before validating the entry.
	/// </summary>
	private int _attackIndex = 0;
	public int currentAttackIndex
	{
		get {return _attackIndex-1;}
	}
	
	private FullTimer _translationTimer;
	private TimeSpan _jumpDuration;
	private Action _jumpEnded;
	private float _jumpHeight;
	private Transform _startPos;
	private Transform _endPos;
	/// <summary>
	/// Added to the x and z of the start and end points in Translating, never to y.
	/// </summary>
	private Vector3 _startOffset = new Vector3();
	private Vector3 _endOffset = new Vector3();

	private iTween.EasingFunction _linearEasing;

	private bool _canJump = false;
	public bool canJump
	{
		get { return _canJump; }
	}

	private Dictionary<String, AnimInfo> _attacks;
	private AnimInfo _currentAttack, _jumping;


	private bool hasJumpAnim
	{
		get { return _jumping != null; }
	}


	public CharacterAttackPlayer(CardCharacterController character, TimersManager timersManager, GameObject shadowLayer)
	{ 
		_character = character;
		_attacks = new Dictionary<String, AnimInfo>();
		
		// The translation timer moves the model each tick and switches to the landing frames when
		// it ends.
		_translationTimer = timersManager.CreateFullTimer(TranslationEnded);
		_translationTimer.onRunning = Translating;
		
		_linearEasing = iTween.GetEasing(iTween.EaseType.linear);
		
		// Reads boneAnim through the character, so its modelData.boneAnim must already be set.
		InitAnimations();
		CreateShadow(shadowLayer);
	}
	
	void CreateShadow(GameObject shadowLayer)
	{
		_shadow = UnityEngine.Object.Instantiate(Resources.Load(model.shadowPrefabPath)) as GameObject;
		_shadow.transform.parent = shadowLayer.transform;
		_shadow.transform.localPosition = Vector3.zero;
		_shadow.transform.localScale = Vector3.one;
		
		// The shadow stays hidden until a jump starts.
		_shadow.gameObject.SetActive(false);
	}
	
	private BoneAnimation boneAnim
	{
		get {return _character.boneAnim;}
	}
	
	private ModelData model
	{
		get {return _character.modelData;}
	}
	
	private BoxCollider hitarea
	{
		get {return _character.boxCollider;}
	}
	
	public void PlayAnimation(List<AttackType> attack, CharacterState target, TimeSpan jumpDuration, Action onEnded)
	{
		_onEnded = onEnded;
		_target = target;
		_attack = attack;
		
		_jumpHeight = model.jumpHeight;
		_jumpDuration = jumpDuration;
		_attackIndex = 0;

		// For example, a zero duration or a missing target plays the attacks in place without
		// jumping.
		_canJump = hasJumpAnim && _target != null && _jumpDuration.TotalMilliseconds > 0;
		
		// Registered on every play and removed in EndAnimation or Dispose.
		boneAnim.RegisterUserTriggerDelegate (ReadTriggers);
		
		if (_canJump) JumpToTarget();
		else DoAttack();
	}
	 
	private void EndAnimation()
	{
		// Unregisters before the idle action and the callback, so the triggers of the next
		// animation are not read here.
		RemoveListeners();
		_character.DoIdleAction(false); // prevents white panel
		
		if (_onEnded != null) _onEnded();
	}

	private void RemoveListeners()
	{
		boneAnim.UnregisterUserTriggerDelegate (ReadTriggers);
	}
	
	private void DoAttack()
	{
		boneAnim.Stop (); // prevents white panel
		// Consumes the entry even if it turns out invalid. On an unknown label the method logs and
		// returns without starting a clip.
		AttackType att = _attack[_attackIndex++];
		String internalName = model.GetAttackLabel(att);
		
		if (internalName == null)
		{
			Debug.LogError("wrong attack type " + att.Name.ToUpper());
			return;
		}
		
		if (!HasAttack(internalName))
		{
			Debug.LogError("attack config not found: attack=" + att.Id.ToUpper() + " animLabel=" + internalName);
			return;
		}
		
		_currentAttack = GetAttackInfo(internalName);
		
		Play(internalName);
		// Starts the clip at the frame where its PreAtkStart tag sits.
		SetCurrentAnimFrame(_currentAttack.framePreStart);
	}
	
	#region INTRO
	
	public void DoIntroJump(Transform start, Transform end, TimeSpan duration, Action onEnded)
	{
		_jumpDuration = duration;
		_onEnded = onEnded;
		// The intro uses a fixed arc height of 50 and zero offsets. On landing, EndAnimation
		// unregisters the triggers and calls onEnded.
		_jumpHeight = 50;
		
		boneAnim.RegisterUserTriggerDelegate (ReadTriggers);
		DoJump (start, end, Vector3.zero, Vector3.zero, EndAnimation);
	}
	
	#endregion
	
	#region JUMP
	
	/// <summary>
	/// character from intro or jumpback animation
	/// </summary>
	private void DoJump(Transform start, Transform end, Vector3 startOffset, Vector3 endOffset, Action onEnded)
	{
		_startPos = start;
		_endPos = end;
		_jumpEnded = onEnded;
		
		_startOffset = startOffset;
		_endOffset = endOffset;
		
		_shadow.SetActive(true);
		// The shadow starts under the take-off point, offset included.
		SetShadowPos(_startPos.position.x+_startOffset.x, _startPos.position.y+_startOffset.y);
		
		Play(LABEL_JUMPING);
		// Assumes the model has a jumping clip, because _jumping is read here.
		SetCurrentAnimFrame(_jumping.framePreStart);
	}
	
	/// <summary>
	/// character to target
	/// </summary>
	private void JumpToTarget()
	{
		// Lands beside the target's attack slot and starts the first attack on landing.
		DoJump(_character.transform, GetJumpTargetPosition(_target.controller.attackPosContainer), 
			Vector3.zero, new Vector3(GetJumpOffset(), 0, 0), DoAttack);
	}
	private Transform GetJumpTargetPosition(GameObject attackPosContainer)
	{
		if(attackPosContainer != null) {
			// Looks for a child named "pos" plus this character's index, for example "pos2" for
			// index 2, and otherwise falls back to the target's transform.
			Transform t = ModelLocator.instance.FindInChildren(attackPosContainer.transform, "pos"+_character.positionIdx);
			if(t != null) return t;
		}
		
		return _target.controller.transform;
	}
	
	/// <summary>
	/// distance that the attacker gets close to the target
	/// </summary>
	private float GetJumpOffset()
	{
		// Sums the half-widths of both hitboxes and negates the result for the player side. Widths
		// of 40 and 60 give 50, or -50 for the player.
		return (_character.boxCollider.size.x * .5f + _target.controller.boxCollider.size.x * .5f) 
			* (_character.side.side == Side.PLAYER ? -1 : 1);
	}

	private void JumpBack()
	{
		// Takes off from the landed point by reusing the end offset as the start offset, and ends
		// at the character's own transform.
		DoJump(_endPos, _character.transform, _endOffset, Vector3.zero, EndAnimation);
	}

	#endregion
	
	#region TRANSLATION
	
	private void StartTranslation()
	{
		_translationTimer.Start(_jumpDuration);
	}
	
	private void Translating()
	{
		Vector3 start = _startPos.position;
		Vector3 end = _endPos.position;
		
		// iTween's linear easing is a Lerp with the end point passed first, so ratio 0 gives end
		// plus offset and ratio 1 gives start plus offset.
		float x = _linearEasing(end.x + _endOffset.x, start.x + _startOffset.x, _translationTimer.timeRatio);
		float y = _linearEasing(end.y, start.y, _translationTimer.timeRatio);
		// z is interpolated only when the depths differ; otherwise start.z is kept without an
		// offset.
		float z = end.z != start.z ? _linearEasing(end.z + _endOffset.z, start.z + _startOffset.z, _translationTimer.timeRatio) : start.z;
		
		// Parabola gives 4h(r-r²): 0 at r=0 and r=1, and h at r=0.5. With h=50 and r=0.25 it gives
		// 37.5.
		model.gameObject.transform.position = new Vector3(x, y + Parabola(_jumpHeight, _translationTimer.timeRatio), z);
		
		// The shadow follows ground x and y without the arc.
		SetShadowPos(x, y);
	}
	
	private void SetShadowPos(float x, float y) 
	{
		Vector3 pos = _shadow.gameObject.transform.position;
		pos.x = x;
		pos.y = y;
		_shadow.gameObject.transform.position = pos;
	}
	
	private float Parabola(float height, float ratio)
	{
		return height * ((ratio + ratio * ratio * -1) * 4);
	}
	
	
	/// <summary>
	/// stop jumping, and wait for the anim to end
	/// </summary>
	private void TranslationEnded()
	{
		// Re-enables the animation, which JumpLoopFinish may have frozen when looping is off, then
		// jumps to the landing frames.
		_currentAnim.enabled = true;
		SetCurrentAnimFrame(_jumping.framePostStart);
	}
	
	#endregion
	
	private void Play(String label)
	{
		boneAnim.Play (label);
		// Later frame changes apply to the state of this label.
		_currentAnim = boneAnim [label];
	}
	
	private void SetCurrentAnimFrame(int frame)
	{
		_currentAnim.frameInt = frame;
	}
	
	#region EVENTS
	
	private void ReadTriggers(UserTriggerEvent e)
	{
		// PreJumpFinish starts the loop and the movement. JumpLoopFinish either loops or freezes
		// until the translation ends. LandFinish hides the shadow and runs the stored landing
		// action, which is DoAttack or EndAnimation. AtkEnd chains the next attack while entries
		// remain, and PostAtkEnd jumps back or ends.
		switch (e.tag)
		{
			case PRE_JUMP_FINISH:
				SetCurrentAnimFrame(_jumping.frameActionStart);
				StartTranslation();
				break;
				
			case JUMP_LOOP_FINISH:
				if (model.loopJumping) SetCurrentAnimFrame(_jumping.frameActionStart);
				else _currentAnim.enabled = false;
				
				break;
				
			case LAND_FINISH:
				_shadow.SetActive(false);
				_jumpEnded();
				break;
				
			case ATK_END:
				if (_attackIndex < _attack.Count)
					DoAttack();
				break;
				
			case POST_ATK_END:
				if (_canJump)
					JumpBack();
				else
					EndAnimation();
					
				break;
		}
	}
	
	#endregion
	
	#region INITS
	
	private void InitAnimations()
	{
		InitAttacks();
		InitJumping();
	}
	
	
	private void InitAttacks()
	{
		// loop on every frames to read the User Data and set frame indexes
		foreach (TriggerFrame triggerFrame in boneAnim.triggerFrames)
		{			
			foreach (TriggerFrameBone triggerData in triggerFrame.triggerFrameBones)
			{
				switch (triggerData.userTriggerTag)
				{
					case PRE_ATK_START:
						GetAttackInfo(triggerFrame).framePreStart = triggerFrame.frame;
						break;
						
					case ATK_START:
						GetAttackInfo(triggerFrame).framePreEnd = triggerFrame.frame;
						GetAttackInfo(triggerFrame).frameActionStart = triggerFrame.frame;
						break;
					case ATK_END:
						GetAttackInfo(triggerFrame).frameActionEnd = triggerFrame.frame;
						GetAttackInfo(triggerFrame).framePostStart = triggerFrame.frame;
						break;
						
					case POST_ATK_END:
						GetAttackInfo(triggerFrame).framePostEnd = triggerFrame.frame;
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// creates a new key if it doesnt exist
	/// </summary>
	private AnimInfo GetAttackInfo(TriggerFrame trigger)
	{
		// Keys are clip names, matching the labels DoAttack gets from GetAttackLabel.
		String key = boneAnim.GetAnimationClipName(trigger.clipIndex);
		
		if (!HasAttack(key)) _attacks.Add(key, new AnimInfo());
		
		return GetAttackInfo(key);
	}
	
	private AnimInfo GetAttackInfo(String name)
	{
		return _attacks[name];
	}
	
	private bool HasAttack(String name)
	{
		return _attacks.ContainsKey(name);
	}

	private void InitJumping()
	{
		int clipIdx = boneAnim.GetAnimationClipIndex(LABEL_JUMPING);
		
		// A negative index means there is no jump clip, which leaves hasJumpAnim false.
		if (clipIdx >= 0) _jumping = new AnimInfo();
		else return;

		// loop on every frames to read the User Data and set frame indexes
		foreach (TriggerFrame triggerFrame in boneAnim.triggerFrames)
		{
			// Only trigger frames of the jumping clip are read.
			if (triggerFrame.clipIndex != clipIdx) continue;
			
			foreach (TriggerFrameBone triggerData in triggerFrame.triggerFrameBones)
			{
				switch (triggerData.userTriggerTag)
				{
					case PRE_JUMP_START:
						_jumping.framePreStart = triggerFrame.frame;
						break;
					case PRE_JUMP_FINISH:
						_jumping.framePreEnd = triggerFrame.frame;
						break;
					case JUMP_LOOP_START:
						_jumping.frameActionStart = triggerFrame.frame;
						break;
					case JUMP_LOOP_FINISH:
						_jumping.frameActionEnd = triggerFrame.frame;
						break;
					case LAND_START:
						_jumping.framePostStart = triggerFrame.frame;
						break;
					case LAND_FINISH:
						_jumping.framePostEnd = triggerFrame.frame;
						break;
				}
			}
		}
	}
	
	#endregion
	
	#region DISPOSE
	
	public void Dispose()
	{
		// Unregisters the trigger delegate and disposes the translation timer when one exists.
		RemoveListeners();
		
		if (_translationTimer != null)
			_translationTimer.Dispose();
	}
	#endregion
	
	/// the description of each attack
	private class AnimInfo
	{
		/// <summary>
		/// frame to delay the attack variables
		/// </summary>
		public int framePreStart,
		framePreEnd,
		
		/// <summary>
		/// frame to setup the attack
		/// </summary>
		frameActionStart, 
		frameActionEnd,
		
		/// <summary>
		/// aditionals like items
		/// </summary>
		framePostStart, 
		framePostEnd;
		
		public override String ToString()
		{
			return String.Format("[AnimInfo: framePreStart={0} framePreEnd={1} frameActionStart={2} frameActionEnd={3} framePostStart={4} framePostEnd={5}]",  framePreStart, framePreEnd, frameActionStart, frameActionEnd, framePostStart, framePostEnd);
		}
	}
}
