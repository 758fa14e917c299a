/*
 * Mouse-driven slider. A click whose raycast hits slideArea or dot starts a drag and jumps the dot
 * to the hit point. Each Update then moves the dot to the cursor while the button stays down and
 * the cursor stays inside the hit area, clamping it to the move area and reporting ratios through
 * SliderUpdatedHandlerEvent. Start builds three rectangles from the slide collider and places the
 * dot at ratio zero. Positions are compared in the dot's parent's local space.
 */
using UnityEngine;

public class Slider : MonoBehaviour {

    

    public Camera cameraToRaycast;
    public BoxCollider slideArea;
    public BoxCollider dot;
    public Vector2 slideDirection;
    public delegate void SliderUpdatedHandler(Vector2 ratios);
    /// <summary>
    /// Raised from TestMoveDot on every frame of a drag, even when the dot did not move; SetRatios
    /// does not raise it.
    /// </summary>
    public event SliderUpdatedHandler SliderUpdatedHandlerEvent;

    public Vector2 sizeOffset;
    
    public Vector2 hitareaOffset;
    
    private Vector3 _lastMousePos;

    private Rect _area;
    private Rect _moveArea;
    private Rect _hitArea;

    private bool _isMovingDot;
    public bool IsMovingDot
    {
        get { return _isMovingDot; }
    }

    /// <summary>
    /// Last clamped local position of the dot; GetRatios reads it.
    /// </summary>
    private Vector3 _dotPosition;

	void Start () 
    {
        InitAreas();
        SetRatios(Vector2.zero);
	}
    
    private void InitAreas()
    {
        // The areas are in the collider's local space, while mouse input is in screen pixels;
        // input is converted to that local space before IsInArea compares them.
        Vector3 center = slideArea.transform.localPosition + slideArea.center;
        // Hit area is the collider size grown by sizeOffset around its center. Example: center x
        // 0, size x 100 and sizeOffset x 20 give xMin -60 and xMax 60.
        float offset_w = (slideArea.size.x + sizeOffset.x) / 2;
        float offset_h = (slideArea.size.y + sizeOffset.y) / 2;
        this._hitArea = Rect.MinMaxRect(
            Mathf.Floor(center.x - offset_w), 
            Mathf.Floor(center.y - offset_h),
            Mathf.Floor(center.x + offset_w),
            Mathf.Floor(center.y + offset_h));

        Vector2 dir = this.slideDirection;
        // Reduces each axis of the direction to its sign. A zero axis collapses the area to zero
        // size there, so the dot stays on the center line and that ratio is 0.
        dir.x = (dir.x > 0) ? 1 : ((dir.x < 0) ? -1 : 0);
        dir.y = (dir.y > 0) ? 1 : ((dir.y < 0) ? -1 : 0);
        // A negative sign swaps the ends. With center 0, size 100 and dir.x -1, xMin is 50, xMax
        // is -50 and width is -100, so ratio 0 lies at the right edge.
        offset_w = (slideArea.size.x + hitareaOffset.x) / 2 * dir.x;
        offset_h = (slideArea.size.y + hitareaOffset.y) / 2 * dir.y;
        this._area = Rect.MinMaxRect(
            Mathf.Floor(center.x - offset_w),
            Mathf.Floor(center.y - offset_h),
            Mathf.Floor(center.x + offset_w),
            Mathf.Floor(center.y + offset_h));

        // Normalizes _area so that min is at most max, which lets clamping work in either
        // direction.
        this._moveArea = Rect.MinMaxRect(
            Mathf.Min(this._area.xMin, this._area.xMax),
            Mathf.Min(this._area.yMin, this._area.yMax),
            Mathf.Max(this._area.xMin, this._area.xMax),
            Mathf.Max(this._area.yMin, this._area.yMax));
    }

	void Update () 
    {
        Vector3 input = Input.mousePosition;
        
        if (Input.GetMouseButtonDown(0))
            TestClick(input);
        
        // Leaving the hit area ends a drag even while the button is held; coming back does not
        // resume it without a new click.
        if (Input.GetMouseButtonUp(0) || !IsInArea(this.ScreenToLocal(input)))
            EndMoveDot();

        // Runs after any start or end in this frame, so the clicking frame also moves the dot and
        // reports.
        TestMoveDot(input);
        this._lastMousePos = input;
	}
    
    private void TestClick(Vector3 input)
    {
        RaycastHit hit;
        if (Physics.Raycast(this.cameraToRaycast.ScreenPointToRay(input), out hit))
        {
            if (hit.collider == this.slideArea || hit.collider == this.dot)
            {
                this.StartMoveDot();
                // A click jumps the dot to the world hit point, converted to a local position.
                this.SetDotPosition(this.WorldToLocal(hit.point));
            }
        }
    }

    private void StartMoveDot()
    {
        this._isMovingDot = true;
    }

    private void EndMoveDot()
    {
        this._isMovingDot = false;
    }

    private void AddDotPosition(Vector3 movement)
    {
        this.SetDotPosition(this.dot.gameObject.transform.position + movement);
    }

    private void SetDotPosition(Vector3 newPos)
    {
        this._dotPosition = this.dot.gameObject.transform.localPosition;
        // Out-of-range values snap to an edge, while in-range values are floored. Example with
        // move area x 0..100: 120 becomes 100, 37.8 becomes 37, and -5 becomes 0. The z value is
        // kept from the current local position.
        this._dotPosition.x = newPos.x < this._moveArea.xMin? this._moveArea.xMin : (newPos.x > this._moveArea.xMax? this._moveArea.xMax : Mathf.Floor(newPos.x));
        this._dotPosition.y = newPos.y < this._moveArea.yMin? this._moveArea.yMin : (newPos.y > this._moveArea.yMax? this._moveArea.yMax : Mathf.Floor(newPos.y)); ;
        this.dot.gameObject.transform.localPosition = this._dotPosition;
    }

    private void TestMoveDot(Vector3 input)
    {
        if (!this._isMovingDot)
            return;

        this.SetDotPosition(this.ScreenToLocal(input));
        this.UpdateRatios();
    }

    private void UpdateRatios()
    {
        if(this.SliderUpdatedHandlerEvent!=null) this.SliderUpdatedHandlerEvent(this.GetRatios());
    }
    
    public Vector2 GetRatios()
    {
        // Example: xMin 0, width 200 and dot x 50 give 0.25; a zero width gives 0.
        float r1 = this._area.width != 0? (this._dotPosition.x - this._area.xMin) / this._area.width: 0;
        float r2 = this._area.height != 0? (this._dotPosition.y - this._area.yMin) / this._area.height: 0;
        return new Vector2(r1, r2);
    }

    public void SetRatios(Vector2 ratios)
    {
        // Inverse of GetRatios up to clamping and flooring: ratio 0.25 on that area gives x 50.
        float dx = this._area.width * ratios.x + this._area.xMin;
        float dy = this._area.height * ratios.y + this._area.yMin;
        this.SetDotPosition(new Vector3(dx, dy, 0));
    }

    private Vector3 ScreenToLocal(Vector3 screenPoint)
    {
        // Uses the dot's depth from the camera, so the screen point unprojects onto the dot's
        // plane.
        screenPoint.z = this.cameraToRaycast.WorldToScreenPoint(this.dot.transform.position).z;
        return this.WorldToLocal(this.cameraToRaycast.ScreenToWorldPoint(screenPoint));
    }

    private Vector3 WorldToLocal(Vector3 worldPoint)
    {
        Transform parent = this.dot.transform.parent;
        // Without a parent, world coordinates are used as local ones.
        return parent != null ? parent.InverseTransformPoint(worldPoint) : worldPoint;
    }

    private bool IsInArea(Vector3 point)
    {
        return IsInArea(point.x, point.y);
    }
    private bool IsInArea(Vector2 point)
    {
        return IsInArea(point.x, point.y);
    }
    /// <summary>
    /// Bounds are inclusive on all four sides.
    /// </summary>
    private bool IsInArea(float x, float y)
    {
        return x >= this._hitArea.xMin && x <= this._hitArea.xMax && y >= this._hitArea.yMin && y <= this._hitArea.yMax;
    }
    
}
