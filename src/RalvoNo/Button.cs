/*
 * Button with tk2d sprite visuals and optional animation clips for its states. Input callbacks
 * from ButtonBase are routed through a clicked animation. When a matching clip plays, section
 * interactivity is turned off and the action waits until ClickedEnd runs; without a clip the
 * action runs at once. Subclasses change behaviour by overriding the Run methods, since the Do
 * methods are sealed. Locking swaps the sprite to a named locked frame, and the original sprite id
 * is restored on unlock.
 */
using UnityEngine;
using DorviLor;

namespace RalvoNo {
    /**
    * ZGUI Button State
    */
    [RequireComponent(typeof(tk2dBaseSprite))] 
    public class Button : ButtonBase {
    	
    	public const string LABEL_NORMAL      = "Normal";
    	public const string LABEL_PRESSED     = "Pressed";
    	public const string LABEL_OVER        = "Over";
    	public const string LABEL_CLICKED     = "Clicked";
    	public const string LABEL_LOCKED_CLICK= "LockedClick";
    	
    	public string lockedState;
    	public tk2dBaseSprite sprite;
    	
    	private Animation _animator;
    	private System.Action _clickedAnimEnded;
    	protected int _spriteId;
    	
    	protected override void Awake() {
    		base.Awake();
    		if (sprite == null)
    			sprite = gameObject.GetComponent<tk2dBaseSprite>();
    		// The starting sprite id is kept so RefreshSprite can restore it after a lock is
    		// lifted.
    		_spriteId = sprite.spriteId;
    		_animator = gameObject.GetComponent<Animation>();
    	}
    	
    	protected void UpdateColliderEnabled () {
			// A disabled button keeps its collider enabled while any locked handler is set, so
			// locked taps still reach it.
			GetCollider ().enabled = buttonEnabled || onTapLocked != null || onDoubleTapLocked != null || onLongTapLocked != null;
    	}
    	public void RefreshCollider() {
    		BoxCollider c = GetCollider() as BoxCollider;
    		if(c != null) {
    			Bounds b = gameObject.renderer.bounds;
    			// The center is half the renderer bounds size, so the box spans from the local
    			// origin to the full bounds size.
    			c.center = new Vector3(b.size.x * 0.5f, b.size.y * 0.5f, 0);
				c.size = b.size;
    		}
    	}
    	
		protected Collider GetCollider() {
			// When a separate hit area is assigned, its collider is used instead of one on this
			// object.
			if (hitArea != null)
				return hitArea.collider;
			if (gameObject.collider == null)
				this.TryCreateCollider ();
			return gameObject.collider;
		}
    	
    	protected override void UpdateLockedState() {
			UpdateColliderEnabled ();
    		// Without a locked frame name, only the collider state changes.
    		if(string.IsNullOrEmpty(lockedState))
    			return;
    		// ChangeState returns early while locked, so this resets the animation only when
    		// unlocking.
    		ChangeState(ButtonStates.NORMAL);
    		RefreshSprite();
			TryCreateCollider ();
    	}
    	protected override void EnabledChange(bool _enabled) {
			UpdateColliderEnabled ();
    	}
    	
    	protected virtual void RefreshSprite() {
    		if(locked)
    			sprite.SetSprite(lockedState);
    		else
    			sprite.SetSprite(_spriteId);
    	}
    	
    	public override void ChangeState(ButtonStates state) {
    		if(!absoluteEnabled || locked)
    			return;
    		
    		// Only NORMAL and PRESSED have clips here; any other state plays nothing.
    		switch(state) {
    		case ButtonStates.NORMAL :
    			TryPlayLabel(LABEL_NORMAL);
    		break;
    		
    		case ButtonStates.PRESSED :
    			TryPlayLabel(LABEL_PRESSED);
    		break;
    		}
    	}
    	
    	protected bool TryPlayLabel(string label) {
    		// Returns false when there is no Animation or no clip of that name, which lets callers
    		// fall back to acting at once.
    		if(_animator != null && _animator.GetClip(label)) {
    			_animator.Stop();
    			_animator.Play(label);
    			return true;
    		}
    		return false;
    	}

    	protected override void RollOver() {
    		base.RollOver();
    		TryPlayLabel(LABEL_OVER);
    	}
    	protected override void RollOut() {
    		base.RollOut();
    		TryPlayLabel(LABEL_NORMAL);
    	}
    	
    	private void TryPlayClickAnim(string label, System.Action<Vector2, Camera> onEnded, Vector2 position, Camera rayCamera) {
    		// When the button is not absoluteEnabled, the action is dropped rather than deferred.
    		if(!absoluteEnabled)
    			return;

    		if(TryPlayLabel(label)) {
    			SetSectionInteractivity(false);
    			// Only one pending action is kept, so a second click before ClickedEnd replaces
    			// the first.
    			_clickedAnimEnded = () => onEnded(position, rayCamera);
    		} else {
    			onEnded (position, rayCamera);
    		}
    	}
    	
    	public void ClickedEnd() {
    		// Interactivity is restored first, even when no action is pending.
    		SetSectionInteractivity(true);
    		if(_clickedAnimEnded != null)
    			_clickedAnimEnded ();
    		_clickedAnimEnded = null;
    	}
    	
    	protected sealed override void DoTap(Vector2 position, Camera rayCamera) 					{ TryPlayClickAnim(LABEL_CLICKED, RunTap, position, rayCamera); }
		protected virtual void RunTap(Vector2 position, Camera rayCamera) 								{ base.DoTap(position, rayCamera); }
		
		/// <summary>
		/// Locked taps use their own clip label, while every other gesture uses LABEL_CLICKED.
		/// </summary>
		protected sealed override void DoTapLocked(Vector2 position, Camera rayCamera) 				{ TryPlayClickAnim(LABEL_LOCKED_CLICK, RunTapLocked, position, rayCamera); }
		protected virtual void RunTapLocked(Vector2 position, Camera rayCamera) 						{ base.DoTapLocked(position, rayCamera); }
		
		protected sealed override void DoDoubleTap(Vector2 position, Camera rayCamera) 				{ TryPlayClickAnim(LABEL_CLICKED, RunDoubleTap, position, rayCamera); }
		protected virtual void RunDoubleTap(Vector2 position, Camera rayCamera) 						{ base.DoDoubleTap(position, rayCamera); }
		
		protected sealed override void DoDoubleTapLocked(Vector2 position, Camera rayCamera) 			{ TryPlayClickAnim(LABEL_CLICKED, RunDoubleTapLocked, position, rayCamera); }
		protected virtual void RunDoubleTapLocked(Vector2 position, Camera rayCamera) 					{ base.DoDoubleTapLocked(position, rayCamera); }
		
		protected sealed override void DoLongTap(Vector2 position, Camera rayCamera) 					{ TryPlayClickAnim(LABEL_CLICKED, RunLongTap, position, rayCamera); }
		protected virtual void RunLongTap(Vector2 position, Camera rayCamera) 							{ base.DoLongTap(position, rayCamera); }
		
		protected sealed override void DoLongTapLocked(Vector2 position, Camera rayCamera) 			{ TryPlayClickAnim(LABEL_CLICKED, RunLongTapLocked, position, rayCamera); }
		protected virtual void RunLongTapLocked(Vector2 position, Camera rayCamera) 					{ base.DoLongTapLocked(position, rayCamera); }
    }
}
