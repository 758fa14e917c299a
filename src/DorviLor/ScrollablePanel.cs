/*
 * Scrolls a layer along one axis with inertia from EasyTouch drags, eases it back inside computed
 * limits, and can render through a separate clipping camera. Start reads the layer's local
 * position, then computes scale, orientation and limits, subscribes to touch events and resets the
 * position; ResetPosition relies on the limits computed just before it. Drag deltas set _movement.
 * Each frame, Updating decays that movement, adds it to _position within speed caps, pulls
 * _position back toward the limits when no drag is active, and writes the result to the layer.
 * onScrollEnd is raised when the position stops changing with no drag active.
 */
using UnityEngine;

namespace DorviLor
{
	public class ScrollablePanel : MonoBehaviour
	{
		public enum ScrollOrientation { Vertical, Horizontal }
		
		public tk2dCamera mainCamera;
		public Collider thisCollider;
		public GameObject layerToScroll;
		public GameObject scrollArea;
		protected ScrollOrientation _lastOrientation;
		public ScrollOrientation scrollOrientation;
		/// <summary>
		/// Fraction of _movement removed every Update; 0.08 keeps 92% of the speed each frame.
		/// </summary>
		public float dragInertia = 0.08f;
		public float relocateInertia = 0.15f;
		/// <summary>
		/// Speeds below this become zero, and a relocation step smaller than this snaps straight to
		/// the limit.
		/// </summary>
		public float minVel = 0.1f;
		/// <summary>
		/// Cap on the step added to _position each frame, in either direction.
		/// </summary>
		public float maxVel = 35;
		public bool ignoreDeactivated;
		public bool isRecursive = true;
		/// <summary>
		/// Added to the starting position and to both limits.
		/// </summary>
		public Vector2 posOffset;
		/// <summary>
		/// Extra travel added to the scroll range, but only when the content is larger than the
		/// collider.
		/// </summary>
		public Vector2 sizeOffset;
		
		/// <summary>
		/// (1,0) for horizontal or (0,1) for vertical. Drag deltas are multiplied by it, so only
		/// the scroll axis moves.
		/// </summary>
		protected Vector2 _orientation;
		protected Vector3 _minPos;
		protected Vector3 _minUpdatingPos;
		protected Vector3 _maxPos;
		protected Vector3 _position;
		/// <summary>
		/// Position at the end of the previous Updating, used to detect that scrolling has stopped.
		/// </summary>
		protected Vector3 _lastPosition;
		protected Vector3 _movement;
		protected bool _isDragging;
		protected bool _isScrolling;
		protected CameraResizer _camResizer;
		
		/// <summary>
		/// Inverse of the camera's first resolution override scale; converts drag deltas into layer
		/// units.
		/// </summary>
		private float _scale;
		private BooleanTester _scrollTester;
		private BoxCollider _boxCollider;
		private System.Action <bool> _onScrollEnabledChanged;
		/// <summary>
		/// Set in Update and cleared in LateUpdate, so Updating runs at most once between two
		/// LateUpdate calls.
		/// </summary>
		private bool _isUpdating;
		/// <summary>
		/// Counts LateUpdate calls while the clipping camera is disabled; the camera is switched on
		/// at the second call.
		/// </summary>
		private int _fixVisualHelper;
		private tk2dCamera _appMainCamera;
		/// <summary>
		/// When it is not zero, replaces the measured content size in CalculateLimits.
		/// </summary>
		private Vector2 _fixedSize = new Vector2();
		private bool _enableScroll = true;
		
		#region Eventos
		
		/// <summary>
		/// É chamado sempre que o componente de scroll iniciar o scroll.
		/// </summary>
		public event System.Action onScrollStart;
		
		/// <summary>
		/// É chamado sempre que o componente de scroll terminar o scroll.
		/// </summary>
		public event System.Action onScrollEnd;
		
		/// <summary>
		/// É chamado sempre que o jogador soltar o scroll após ter arrastado.
		/// </summary>
		public event System.Action onDragEnd;
		
		/// <summary>
		/// É chamado sempre que o <b>enableScroll</b> for alterado.
		/// </summary>
		public event System.Action <bool> OnScrollEnabledChanged { add { _onScrollEnabledChanged += value; } remove { _onScrollEnabledChanged -= value; } }
		
		#endregion
		
		#region Propriedades
		/// <summary>
		/// True when the panel draws through the app's main camera instead of a separate clipping
		/// camera.
		/// </summary>
		protected bool isCameraMain { get { return mainCamera == _appMainCamera; } }
		protected bool isMoving { get { return _movement.x != 0 || _movement.y != 0; } }
		public bool isDragging { get { return _isDragging; } }
		public bool isScrolling { get { return _isScrolling; } }
		protected float scale { get { return _scale; } }
		
		/// <summary>
		/// Indica se o scroll pode ser utilizado.
		/// </summary>
		public virtual bool enableScroll
		{
			get { return _enableScroll; }
			// The setter notifies listeners even when the value does not change.
			set 
			{
				_enableScroll = value;
				if (_onScrollEnabledChanged != null)
				{
					_onScrollEnabledChanged(value);
				}
			}
		}
		#endregion
		
		#region Eventos MonoBehavior
		
		protected virtual void Awake ()
		{
			_appMainCamera = GetAppMainCamera();
			
			// A separate panel camera inherits the main camera's config, clips to its viewport
			// region and starts disabled; LateUpdate enables it later.
			if (mainCamera != null)
			{
				mainCamera.InheritConfig = _appMainCamera;
				mainCamera.UnityCamera.enabled = false;
				mainCamera.viewportClippingEnabled = true;
			}
			else mainCamera = _appMainCamera.GetComponent<tk2dCamera>();
			
			// UpdateClipArea reads _camResizer, so a camera other than the main one must carry a
			// CameraResizer.
			_camResizer = mainCamera.GetComponent<CameraResizer>();
		}
		
		protected virtual tk2dCamera GetAppMainCamera ()
		{
			return Camera.main.GetComponent<tk2dCamera>();
		}
		
		protected virtual void Start () 
		{
			UpdateClipArea();
			
			_scrollTester = new BooleanTester(true);
			
			_position = layerToScroll.transform.localPosition;
			AddVectors(ref _position, posOffset);
			
			CalculateScale();
			
			// Must be fetched before CalculateLimits, which skips the enable check while this is
			// null.
			_boxCollider = this.gameObject.GetComponent<BoxCollider>();
			UpdateOrientation();
			
			CalculateLimits();
			AddListeners();
			
			ResetPosition();
		}
		
		/// <summary>
		/// Horizontally the layer starts at _maxPos.x, with its left edge on the collider's left
		/// edge. Vertically it starts at _minPos.y, with its top on the collider's top. Setting
		/// _lastPosition as well keeps the next Updating from treating the jump as scrolling.
		/// </summary>
		public void ResetPosition ()
		{
			switch (scrollOrientation) 
			{
				case ScrollOrientation.Horizontal:
					_position.x = _maxPos.x;
					break;
				case ScrollOrientation.Vertical:
					_position.y = _minPos.y;
					break;
			}
			
			_lastPosition = _position;
		}
		
		protected void CalculateScale()
		{
			// Only the first resolution override is used. Example: a scale of 2 gives _scale 0.5,
			// which halves drag deltas.
			_scale = 1 / mainCamera.resolutionOverride[0].scale;
		}
		
		protected virtual void AddListeners ()
		{
			EasyTouch.On_DragStart += StartDrag;
			EasyTouch.On_Drag += Dragging;
			EasyTouch.On_DragEnd += EndDrag;
			EasyTouch.On_TouchStart += ScreenTouched;
		}
		
		protected virtual void RemoveListeners ()
		{
			EasyTouch.On_DragStart -= StartDrag;
			EasyTouch.On_Drag -= Dragging;
			EasyTouch.On_DragEnd -= EndDrag;
			EasyTouch.On_TouchStart -= ScreenTouched;
		}
		
		protected virtual void OnDestroy ()
		{
			RemoveListeners();
		}
		#endregion
		
		#region Calculos de posicoes e limites
		protected void UpdateOrientation ()
		{
			_lastOrientation = scrollOrientation;
			_orientation = new Vector2(scrollOrientation == ScrollOrientation.Horizontal ? 1 : 0, scrollOrientation == ScrollOrientation.Horizontal ? 0 : 1);
		}
		
		public virtual void CalculateLimits ()
		{
			CalculateLimits(scrollArea.CalculateBounds(isRecursive, ignoreDeactivated), collider.bounds);
		}

		/// <summary>
		/// The stored size stays in effect for later CalculateLimits calls until another size is
		/// set.
		/// </summary>
		public void CalculateLimits(Vector2 fixedSize)
		{
			_fixedSize = fixedSize;
			CalculateLimits(scrollArea.CalculateBounds(isRecursive, ignoreDeactivated), collider.bounds);
		}
		
		/// <summary>
		/// Limits are local positions for layerToScroll. Horizontally, the layer's left edge meets
		/// the collider's left edge at _maxPos.x and its right edge at _minPos.x. Vertically, its
		/// top meets the collider's top at _minPos.y, and _maxPos.y is higher by the overflow.
		/// Example: collider width 10, content width 30, and the layer at 0 with its bounds' left
		/// edge on the collider's: max.x is 0 and min.x is -20 minus sizeOffset.x. Content no
		/// larger than the collider gives equal limits.
		/// </summary>
		protected virtual void CalculateLimits (Bounds layerBounds, Bounds colliderBounds)
		{
			if (_fixedSize != new Vector2())
			{
				// Setting the size keeps the bounds' centre, so both edges move by the same
				// amount.
				layerBounds.size = _fixedSize;
			}

			Vector3 position = layerToScroll.transform.localPosition;
			float min = position.x + colliderBounds.min.x - layerBounds.min.x;
			
			_minPos = new Vector3 (min - (layerBounds.size.x > colliderBounds.size.x ? layerBounds.size.x - colliderBounds.size.x + sizeOffset.x : 0),
									position.y + colliderBounds.max.y - layerBounds.max.y,
									0);
			
			_maxPos = new Vector3 (min,
									_minPos.y + (layerBounds.size.y > colliderBounds.size.y ? layerBounds.size.y - colliderBounds.size.y + sizeOffset.y : 0),
									0);
			
			AddVectors(ref _minPos, posOffset);
			AddVectors(ref _maxPos, posOffset);
			
			DeactivateScrollIfNotNeeded(layerBounds);
		}
		
		private void DeactivateScrollIfNotNeeded (Bounds layerBounds)
		{
			if (_boxCollider == null) return;
			
			bool canEnableScroll;
			if (scrollOrientation == ScrollablePanel.ScrollOrientation.Vertical)
			{
				canEnableScroll = layerBounds.size.y > _boxCollider.size.y;
			}
			else
			{
				canEnableScroll = layerBounds.size.x > _boxCollider.size.x;
			}
			
			// Once enableScroll is false, this line keeps it false even if the content grows; only
			// an outside set turns it back on. The check compares against the BoxCollider's local
			// size.
			enableScroll = enableScroll && canEnableScroll;
		}
		
		protected void AddVectors (ref Vector3 v1, Vector2 v2)
		{
			v1.x += v2.x;
			v1.y += v2.y;
		}

		protected void ScreenTouched (Gesture source)
		{
			if (!enableScroll) return;
			// A touch on this panel's own collider stops any inertia at once.
			if (source.pickObject != null && source.pickObject.gameObject.collider == gameObject.collider)
				SetMovement(Vector2.zero);
		}
		
		protected void StartDrag (Gesture source)
		{
			// thisCollider is only compared when assigned, and in that case a drag with no picked
			// object is ignored.
			if (!enableScroll || (thisCollider != null && (source.pickObject == null || source.pickObject.gameObject.collider != thisCollider))) return;
			
			// The drag counts only if its first delta is larger on the scroll axis. Example: a
			// horizontal panel with a first delta of (3,5) rejects the drag, and nothing moves
			// until the next drag start.
			Vector2 delta = new Vector2(Mathf.Abs(source.deltaPosition.x), Mathf.Abs(source.deltaPosition.y));
			_isDragging = (scrollOrientation == ScrollOrientation.Horizontal && delta.x > delta.y) || (scrollOrientation == ScrollOrientation.Vertical && delta.y > delta.x);
			_isScrolling = _isDragging;
			
			if (_isDragging)
				DispatchScrollStartEvent();
		}

		protected void DispatchScrollStartEvent()
		{
			if (onScrollStart != null)
			{
				onScrollStart();
			}
		}
		
		protected void Dragging (Gesture source)
		{
			if (!_isDragging) return;
			// A zero delta is skipped so that a finger held still does not cancel the movement.
			if (source.deltaPosition.sqrMagnitude == 0) return;
			
			SetMovement(source.deltaPosition);
		}
		
		private void SetMovement (Vector2 deltaPosition)
		{
			// _movement is replaced, not accumulated: each drag delta, scaled and masked by
			// orientation, becomes the step for that frame.
			_movement.x = deltaPosition.x * _orientation.x * _scale;
			_movement.y = deltaPosition.y * _orientation.y * _scale;
		}
		
		protected void EndDrag (Gesture source)
		{
			EndDrag();
		}
		
		/// <summary>
		/// Releasing does not zero _movement, so the last delta keeps the layer gliding while it
		/// decays.
		/// </summary>
		protected virtual void EndDrag ()
		{
			if (_isDragging && onDragEnd != null)
			{
				onDragEnd();
			}
			
			_isDragging = false;
		}

		private void OnApplicationPause (bool pauseStatus)
		{
			// Leaves drag mode when the app pauses, so limits and inertia apply again afterwards.
			if (pauseStatus)
				EndDrag();
		}
		
		protected void Update ()
		{
			if (!_isUpdating)
			{
				_isUpdating = true;
				Updating();
			}
		}
		
		protected void LateUpdate ()
		{
			_isUpdating = false;
			
			if (!mainCamera.UnityCamera.enabled)
			{
				// The counter is never reset, so a later disable is undone at the next LateUpdate.
				if (++_fixVisualHelper > 1)
				{
					mainCamera.UnityCamera.enabled = true;
				}
			}
		}
		
		protected virtual void Updating ()
		{
			UpdateMovement();
			
			if (layerToScroll.transform.localPosition != _position)
				layerToScroll.transform.localPosition = _position;
			
			// Zeroing tiny speeds after the move lets isMoving become false.
			CheckMinMovement();
			
			// EndScroll runs when the tester reports changeToPositive for the stopped condition:
			// no drag active and no change in position since the last frame.
			_scrollTester.updateStates(!_isDragging && _position == _lastPosition);
			if (_scrollTester.changeToPositive)
				EndScroll();
			
			_lastPosition = _position;
		}
		
		protected virtual void UpdateMovement ()
		{
			// Example: a step of 10 with dragInertia 0.08 becomes 9.2, then about 8.46, and so on
			// until CheckMinMovement zeroes it below minVel.
			_movement *= 1 - dragInertia;

			_position.x += GetClampAxis(_movement.x);
			_position.y += GetClampAxis(_movement.y);
			
			TestLimits();
		}

		protected virtual void CheckMinMovement ()
		{
			if (Mathf.Abs(_movement.x) < minVel) _movement.x = 0;
			if (Mathf.Abs(_movement.y) < minVel) _movement.y = 0;
		}

		protected virtual void EndScroll()
		{
			_isScrolling = false;
			if (onScrollEnd != null)
				onScrollEnd();
		}

		protected virtual void TestLimits ()
		{
			// During a drag the layer may pass the limits; correction starts on release.
			if (_isDragging) return;
			
			// Picks up an orientation changed at runtime.
			if (scrollOrientation != _lastOrientation)
				UpdateOrientation();
			
			if (scrollOrientation == ScrollOrientation.Vertical)
			{			
				if (_position.y < _minPos.y)
				{
					_position.y = CalculateFinalPos(_position.y, _minPos.y);
					// Reaching a limit cancels all inertia, and the position then eases back over
					// the following frames.
					_movement *= 0;
				}
				else if (_position.y > _maxPos.y)
				{
					_position.y = CalculateFinalPos(_position.y, _maxPos.y);
					_movement *= 0;
				}
			}
			
			if (scrollOrientation == ScrollOrientation.Horizontal)
			{			
				if (_position.x < _minPos.x)
				{
					_position.x = CalculateFinalPos(_position.x, _minPos.x);
					_movement *= 0;
				}
				else if (_position.x > _maxPos.x)
				{
					_position.x = CalculateFinalPos(_position.x, _maxPos.x);
					_movement *= 0;
				}
			}
		}
		
		/// <summary>
		/// Each call moves relocateInertia of the remaining distance, and snaps to the limit once
		/// that step is under minVel. Example: current 10, limit 0 and 0.15 give 8.5, then 7.225,
		/// and so on.
		/// </summary>
		protected virtual float CalculateFinalPos (float current, float limit)
		{
			float delta = (limit - current) * relocateInertia;
			return Mathf.Abs(delta) < minVel ? limit : current + delta;
		}
		
		private float GetClampAxis (float value)
		{
			// Values under minVel become 0, and the rest are clamped to plus or minus maxVel.
			// Example: 50 becomes 35 and 0.05 becomes 0.
			return Mathf.Abs(value) < minVel ? 0 : value > maxVel ? maxVel : value < -maxVel ? -maxVel : value;
		}
		
		protected void UpdateClipArea ()
		{
			// A panel drawn by the main camera has no clip region to widen.
			if (isCameraMain)  return;
			Vector4 clipArea = mainCamera.viewportRegion;
			Vector2 extraResolution = _camResizer.extraResolution;
			
			// Widens the viewport across the axis that does not scroll by the resizer's extra
			// resolution, half on each side. Example: an extra y of 0.2 lowers the region's y by
			// 0.1 and grows its w by 0.2.
			switch (scrollOrientation)
			{
				case ScrollOrientation.Horizontal:
					clipArea.y -= extraResolution.y / 2;
					clipArea.w += extraResolution.y;
					break;
				case ScrollOrientation.Vertical:
					clipArea.x -= extraResolution.x / 2;
					clipArea.z += extraResolution.x;
					break;
			}
			
			mainCamera.viewportRegion = clipArea;
		}
		
		// retorna a posicao atual numa razao de zero a um, exemplo: 0.5 esta no meio da lista
		public virtual Vector2 GetPositionRatio ()
		{
			bool isHorizontal = scrollOrientation == ScrollOrientation.Horizontal;
			// Horizontally, the ratio is 0 at _maxPos.x (the start) and 1 at _minPos.x.
			// Vertically, it is 0 at _minPos.y and 1 at _maxPos.y. The other component is 0.
			// Values are not clamped, so overscroll gives results outside 0..1.
			return new Vector2(isHorizontal ? GetRatio(_position.x, _minPos.x, _maxPos.x) : 0, isHorizontal ? 0 : GetRatio(_position.y, _maxPos.y, _minPos.y));
		}
		
		private float GetRatio (float pos, float max, float min)
		{
			float delta = max - min;
			if (delta == 0) return 0;
			return (pos - min) / delta;
		}
		
		/// <summary>
		/// The inverse of GetPositionRatio. Example: horizontal limits 0 and -20 with ratio 0.5
		/// give -10. The ratio is not clamped, and limits and inertia still act on the next Update.
		/// </summary>
		public virtual void SetPosition (float posRatio)
		{
			if (scrollOrientation == ScrollOrientation.Horizontal)
			{
				_position.x = posRatio * (_minPos.x - _maxPos.x) + _maxPos.x;
			}
			else  
			{
				_position.y = posRatio * (_maxPos.y - _minPos.y) + _minPos.y;
			}
		}
		#endregion
	}
}
