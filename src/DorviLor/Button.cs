using System;

using UnityEngine;

namespace DorviLor
{
	/// <summary>
	/// UI Button class implementation for tk2d sprites
	/// </summary>
	[RequireComponent(typeof(tk2dBaseSprite))]
	public class Button : ButtonBase
	{
		#region Static Variables
		
		/// <summary>
		/// Tk2d animation clip names
		/// </summary>
		public const string LABEL_NORMAL = "Normal";
		public const string LABEL_PRESSED = "Pressed";
		public const string LABEL_OVER = "Over";
		public const string LABEL_CLICKED = "Clicked";
		public const string LABEL_LOCKED_CLICK = "LockedClick";
		
		#endregion
		
		#region Public Inspector Variables
		
		/// <summary>
		/// Sprite name shown while locked. If it is null or empty, locking only updates the
		/// collider and leaves the sprite and animation alone.
		/// </summary>
		public string lockedState;
		public tk2dBaseSprite sprite;
		
		#endregion
		
		#region Protected and Private Variables
		
		/// <summary>
		/// Internal states
		/// </summary>
		protected int _spriteId;
		
		/// <summary>
		/// Animator component
		/// </summary>
		private Animation _animator;
		
		/// <summary>
		/// Callback to when the clicked animation ends
		/// </summary>
		private Action _clickedAnimEnded;
		
		/// <summary>
		/// If set to true, there's an animation running when switching the button to the locked state,
		/// so, the name said below is never called. We have to set here instead.
		/// </summary>
		private bool _isAnimationRunning;
		
		#endregion
		#region Setup Methods
		
		/// <summary>
		/// Just keeping cached variables
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			
			if (sprite == null)
			{
				sprite = gameObject.GetComponent<tk2dBaseSprite>();
			}
				
			// Captured once as the unlocked sprite. RefreshSprite restores it on unlock, so a
			// sprite set after Awake is replaced on unlock.
			_spriteId = sprite.spriteId;
			
			// May be null. TryPlayLabel then reports no clip and callers act at once.
			_animator = gameObject.GetComponent<Animation>();
		}

		/// <summary>
		/// The collider stays on while a locked-tap handler is set, so a disabled button can still
		/// receive taps for those handlers.
		/// </summary>
		protected void UpdateColliderEnabled()
		{
			GetCollider().enabled = buttonEnabled || onTapLocked != null || onDoubleTapLocked != null || onLongTapLocked != null;
		}
		
		/// <summary>
		/// If there's a collider to set its size, this is useful during changes in the sprite
		/// size.
		/// </summary>
		public void RefreshCollider()
		{
			// Only box colliders are resized; other collider types are left as they are.
			var boxCollider = GetCollider() as BoxCollider;
			
			if (boxCollider != null)
			{
				Bounds bounds = gameObject.renderer.bounds; // get the Renderer bounds
				
				// A 100x40 renderer gives center (50, 20, 0) and size (100, 40, bounds z).
				boxCollider.center = new Vector3(bounds.size.x * 0.5f, bounds.size.y * 0.5f, 0);
				boxCollider.size = bounds.size;
			}
		}
		
		/// <summary>
		/// Do the button have a collider to send callbacks?
		/// </summary>
		/// <returns>
		/// Returns a collider or null if there's none.
		/// </returns>
		protected Collider GetCollider()
		{
			// A separate hit area takes precedence, and no collider is created on this object in
			// that case.
			if (hitArea != null)
			{
				return hitArea.collider;
			}
			
			if (gameObject.collider == null)
			{
				// If there's none, try to automatically create one.
				TryCreateCollider();
			}
			
			return gameObject.collider;
		}
		
		#endregion
		#region Toggle State Overrides
		
		protected override void UpdateLockedState()
		{
			// Runs before the empty-name check, so the collider follows the lock change even
			// without a locked sprite.
			UpdateColliderEnabled();
			
			// If there's no locked state
			if(lockedState == null || lockedState == String.Empty)
			{
				
				return;
			}
			
			// ChangeState returns early while locked, so the normal clip only plays when
			// unlocking.
			ChangeState(ButtonStates.NORMAL);
			RefreshSprite();
			
			TryCreateCollider();
		}
		
		protected override void EnabledChange(bool enabled)
		{
			UpdateColliderEnabled();
		}
		
		/// <summary>
		/// Refreshs the set sprite using the _spriteId, if tehre's one, or the string of lockedState.
		/// </summary>
		protected virtual void RefreshSprite()
		{
			if (locked)
			{
				// The locked sprite is set by name and the normal one by the id captured in Awake.
				sprite.SetSprite(lockedState);
			}
			else
			{
				sprite.SetSprite(_spriteId);
			}
		}
		
		#endregion
		#region Tk2d Animator Methods
		
		public override void ChangeState(ButtonStates state)
		{
			// If the button is locked, it should NOT be sensible to changes.
			if(!absoluteEnabled || locked)
			{
				
				return;
			}
			
			// Only NORMAL and PRESSED play clips; other states are ignored here.
			switch(state)
			{
			case ButtonStates.NORMAL:
				 
				TryPlayLabel(LABEL_NORMAL);
				
				break;
			case ButtonStates.PRESSED:
				 
				TryPlayLabel(LABEL_PRESSED);
				
				break;
			}
		}
		
		/// <summary>
		/// Returns false with no side effects when the button isn't animated, has no Animation, or
		/// lacks the clip.
		/// </summary>
		protected bool TryPlayLabel(string label)
		{
			// If there's an animator and the selected clip exists
			if(IsAnAnimatedButton && _animator != null && _animator.GetClip(label))
			{
				// The _isAnimationRunning is used because under low framerate, the
				// OnSpriteAnimationComplete means, what sometimes happen by the thread,
				// that this name has been called after set as locked.
				_isAnimationRunning = true;
				// Stopping rewinds the clip, so replaying the same label starts over.
				_animator.Stop();
				_animator.Play(label);
				
				// Every played label, including hover and normal, schedules ClickedEnd after 0.5
				// s. That call re-enables interactivity and runs any pending tap action.
				MonoBehaviourUtils.ExecuteDelayedAction(this.ClickedEnd, 0.5f);
				// The MonoBehaviourUtils if used for using 'this' once its already Destroyed
			
				return true;
			}
			
			return false;
		}
		
		#endregion
		#region Callback Overrides
		
		protected override void RollOver()
		{
			base.RollOver();
			TryPlayLabel(LABEL_OVER);
		}
		
		protected override void RollOut()
		{
			base.RollOut();
			TryPlayLabel(LABEL_NORMAL);
		}
		
		/// <summary>
		/// Sealed so subclasses hook RunTap instead; when a click clip plays, the base tap waits
		/// for ClickedEnd.
		/// </summary>
		protected sealed override void DoTap(Vector2 position, Camera rayCamera)
		{
			TryPlayClickAnim(LABEL_CLICKED, RunTap, position, rayCamera);
		}
		
		protected virtual void RunTap(Vector2 position, Camera rayCamera)
		{
			base.DoTap(position, rayCamera);
		}
		
		protected sealed override void DoTapLocked(Vector2 position, Camera rayCamera)
		{
			TryPlayClickAnim(LABEL_LOCKED_CLICK, RunTapLocked, position, rayCamera);
		}
		
		protected virtual void RunTapLocked(Vector2 position, Camera rayCamera)
		{
			base.DoTapLocked(position, rayCamera);
		}
		
		protected sealed override void DoDoubleTap(Vector2 position, Camera rayCamera)
		{
			TryPlayClickAnim(LABEL_CLICKED, RunDoubleTap, position, rayCamera);
		}
		
		protected virtual void RunDoubleTap(Vector2 position, Camera rayCamera)
		{
			base.DoDoubleTap(position, rayCamera);
		}
		
		protected sealed override void DoDoubleTapLocked(Vector2 position, Camera rayCamera)
		{
			TryPlayClickAnim(LABEL_CLICKED, RunDoubleTapLocked, position, rayCamera);
		}
		
		protected virtual void RunDoubleTapLocked(Vector2 position, Camera rayCamera)
		{
			base.DoDoubleTapLocked(position, rayCamera);
		}
		
		protected sealed override void DoLongTap(Vector2 position, Camera rayCamera)
		{
			TryPlayClickAnim(LABEL_CLICKED, RunLongTap, position, rayCamera);
		}
		
		protected virtual void RunLongTap(Vector2 position, Camera rayCamera)
		{
			base.DoLongTap(position, rayCamera);
		}
		
		protected sealed override void DoLongTapLocked(Vector2 position, Camera rayCamera)
		{
			TryPlayClickAnim(LABEL_CLICKED, RunLongTapLocked, position, rayCamera);
		}
		
		protected virtual void RunLongTapLocked(Vector2 position, Camera rayCamera)
		{
			base.DoLongTapLocked(position, rayCamera);
		}
		
		
		/// <summary>
		/// Util func to fix duplicated code of callbacks
		/// </summary>
		private void TryPlayClickAnim(string label, Action<Vector2, Camera> onEnded, Vector2 position, Camera rayCamera)
		{
			// If the button is NOT available or enabled, so don't do anything.
			if(!absoluteEnabled)
			{
				return;
			}
			
			// If its playing the clip
			if(TryPlayLabel(label))
			{
				// Section input stays off until ClickedEnd, so no other tap lands while the click
				// clip plays.
				SetSectionInteractivity(false);
				// Position and camera are captured now for the deferred call. Only the latest
				// pending action is kept.
				_clickedAnimEnded = delegate {
					onEnded(position, rayCamera);
				};
			}
			// Else, just click and don't play the animation
			else
			{
				// Without a clip, the action runs at once and interactivity is never changed.
				onEnded(position, rayCamera);
			}
		}
		
		/// <summary>
		/// This is the callback to the animation end, which is set using EVENT column on the animation editor.
		/// </summary>		
		public void ClickedEnd()
		{
			// On an animated button, a second ClickedEnd for the same playback does nothing, since
			// the flag is already cleared.
			if(!_isAnimationRunning && IsAnAnimatedButton)
			{
				return; // Because this is the animation end callback, it may not be finished by now. The SpriteAnimationEnded variable is to make sure
			}
			// that the IsAnAnimatedButton is true but the animation have already ended.
			
			_isAnimationRunning = false;
			
			SetSectionInteractivity(true);
			
			// Null when ClickedEnd follows a hover or normal clip, which only restores
			// interactivity.
			if(_clickedAnimEnded != null)
			{
				_clickedAnimEnded();
			}
			
			_clickedAnimEnded = null;
		}
		#endregion
	}
}
