/*
 * Turns a tile scroller into a pager: each tile slot holds a Group of tiles filled from a Group of
 * data, and amountPerPage groups make one page. Paging is driven by buttons or by swipes reported
 * from SwipeTester. GoToPage picks the target page, may pre-shift the position by one page and
 * refill the tiles, and AutoLocaleFinal then animates toward the edge that matches the direction.
 * When movement stops, Updating clears the direction and the drag flag. With loopPages set, data
 * indexes wrap, so the last page is followed by the first.
 */
using System;

using UnityEngine;

using DorviLor;

public class PageScrollable<Tile, Data> : ScrollableTiles<Group<Tile>, Group<Data>> where Tile : MonoBehaviour {
    #region Properties

    internal Action<Tile, Data> fill;
    public Vector2 minOffset = Vector2.zero;
    internal int amountPerPage;
    public bool loopPages = true;

    private int _currentPage;
    protected int currentPage { get { return _currentPage; } }
    /// <summary>
    /// fillData counts groups, so 7 groups with amountPerPage 3 give ceil(7/3) = 3 pages.
    /// </summary>
    public int totalPages { get { return Mathf.CeilToInt((float)fillData.Length / amountPerPage); } }
    public bool hasNextPage {
        get {
            if (!this.loopPages)
                return this._currentPage+1 < totalPages;
            // When looping, any second page can be reached in both directions.
            return totalPages > 1;
        }
    }
    public bool hasPrevPage {
        get {
            if (!this.loopPages)
                return this._currentPage > 0;
            return totalPages > 1;
        }
    }

    protected enum MoveDir {None, Next, Prev};
    
    private MoveDir _dir;

    private BooleanTester _goingTester;
    public float minSwipeForce = 200;
    private SwipeTester _swipeTester;
    public override bool enableScroll
    {
        set
        {
            base.enableScroll = value;

            // The tester is only created in Start, so a call to this setter before Start only
            // updates the base.
            if (_swipeTester != null)
                _swipeTester.enabled = value;
        }
    }

    #endregion

    #region Base overrides

    protected override void Start()
    {
        _goingTester = new BooleanTester(false);
        
        _swipeTester = new SwipeTester(
            this,
            ModelLocator.instance.buttonsManager, 
            scrollOrientation == ScrollablePanel.ScrollOrientation.Horizontal, 
            false
        );
        _swipeTester.enabled = enableScroll;

        base.Start();

        _swipeTester.minSwipeForce = minSwipeForce;
        _swipeTester.scale = scale;
        _swipeTester.doSwipe = DoSwipe;
        
        CalculateCurrentPage();
    }

    protected override void CalculateLimits(Bounds layerBounds, Bounds colliderBounds)
    {
        base.CalculateLimits(layerBounds, colliderBounds);
        
        // minOffset only shifts the lower scroll limit; _maxPos stays as the base computed it.
        this._minPos.x += minOffset.x;
        this._minPos.y += minOffset.y;
    }

    public override void RefreshTiles(bool resetToZero)
    {
        base.RefreshTiles(resetToZero);

        // A reset puts the scroller at its resting edge: the right limit when horizontal, the
        // lower y limit when vertical.
        if (resetToZero)
        {
            CalculateCurrentPage();

            if (scrollOrientation == ScrollablePanel.ScrollOrientation.Horizontal)
                this._position.x = this._maxPos.x;
            else
                this._position.y = this._minPos.y;
        }
    }

    #endregion

    #region Scroll position

    private void CalculateCurrentPage()
    {
        // This is the page of the first filled group, plus one when the position has moved off the
        // resting edge. With _currentIndex 6 and amountPerPage 3 it is page 2, or page 3 once
        // shifted.
        _currentPage = _currentIndex / amountPerPage;

        switch (scrollOrientation)
        {
            case ScrollablePanel.ScrollOrientation.Horizontal:
                if (this._position.x < this._maxPos.x)
                    _currentPage++;

                break;

            case ScrollablePanel.ScrollOrientation.Vertical:
                if (this._position.y > this._minPos.y)
                    _currentPage++;
                
                break;
        }
    }
    
    public void ChangePage(int index)
    {
        int dataIndex = this.amountPerPage * index;
            
        // Before initialization only the start and current indexes are stored, for the base to use
        // when it first fills.
        if (this.wasInitilized)
        {
            FillTiles(dataIndex);

            CalculateCurrentPage();
            
            // The tiles are refilled even when the page is unchanged, but the position is only
            // reset when the page differs.
            if (_currentPage == index)
                return;
            
            _currentPage = index;

            switch (scrollOrientation)
            {
                case ScrollablePanel.ScrollOrientation.Horizontal:
                    this._position.x = this._maxPos.x;
                    break;
                    
                case ScrollablePanel.ScrollOrientation.Vertical:
                    this._position.y = this._minPos.y;
                    break;
            }
        }
        else
        {
            // Primeira vez, somente seta as var
            this._startIndex = dataIndex;
            this._currentIndex = dataIndex;
        }
    }

    protected override void FillTiles(int dataIndex)
    {
        base.FillTiles(dataIndex);

        this.CheckIndexLimits(ref _currentIndex); // O primeiro pode ser menor do que o mínimo da grade

    }

    #endregion

    #region Fill handling

    protected override bool ShouldShow(Group<Data>[] fillData, ref int dataIndex)
    {
        // Without looping, or with no data, the base decides whether a slot is shown.
        if (fillData == null || fillData.Length <= 0 || !this.loopPages)
        {
            return base.ShouldShow(fillData, ref dataIndex);
        }
        
        // Incrementa o index, caso seja for o número limite, voltar ao zero
        dataIndex ++;
        // When looping, every slot is shown: the index is advanced and wrapped, so with 7 groups
        // index 6 becomes 7 and then 0.
        this.CheckIndexLimits(ref dataIndex);

        return true;
    }
    
    private void CheckIndexLimits(ref int dataIndex)
    {
        // Se não tiver mais tiles pra ser preenchidas, voltar para o zero.
        if (dataIndex >= fillData.Length)
        {
            dataIndex = 0;
        }
        
        // Voltar ao final, e mostrar a ultima pagina
        if (dataIndex < 0)
        {
            // A negative index jumps to the start of the last full page: with 9 groups and
            // amountPerPage 3, -1 becomes 6.
            dataIndex = fillData.Length - amountPerPage;
        }
    }
    
    #endregion

    #region Handle

    public void GoToNextPage()
    {
        if (hasNextPage)
        {
            GoToPage(_currentPage+1, MoveDir.Next);
        }
    }

    public void GoToPrevPage()
    {
        if (hasPrevPage)
        {
            GoToPage(_currentPage-1, MoveDir.Prev);
        }
    }

    protected virtual void GoToPage(int index, MoveDir dir)
    {
        // Wraps the target page: -1 becomes the last page, and totalPages becomes 0.
        _currentPage = index < 0 ? totalPages - 1 : index >= totalPages ? 0 : index;

        _dir = dir;
        // Updating clears _isDragging again once the movement stops.
        _isDragging = true;
        _isScrolling = true;

        switch (scrollOrientation)
        {
            case ScrollablePanel.ScrollOrientation.Horizontal:
				// If the scroller already rests at the edge that the Next animation ends on, it is
				// moved back by one page width and the tiles are refilled one page ahead, so the
				// animation has room to slide to the new page. Prev does the same from the other
				// edge.
				if (_dir == MoveDir.Next && _position.x == _minPos.x)
				{
					_position.x += _tileDistances.x * amountPerPage;
					FillTiles(_currentIndex + amountPerPage);
				}
				if (_dir == MoveDir.Prev && _position.x == _maxPos.x)
				{
					_position.x -= _tileDistances.x * amountPerPage;
					FillTiles(_currentIndex - amountPerPage);
				}
                break;

            case ScrollablePanel.ScrollOrientation.Vertical:
				if (_dir == MoveDir.Next && _position.y == _maxPos.y)
				{
					_position.y -= _tileDistances.y * amountPerPage;
					FillTiles(_currentIndex + amountPerPage);
				}
				if (_dir == MoveDir.Prev && _position.y == _minPos.y)
				{
					_position.y += _tileDistances.y * amountPerPage;
					FillTiles(_currentIndex - amountPerPage);
				}	
                break;
        }

        DispatchScrollStartEvent();
    }

    public bool ShouldHideFirstPage()
    {
        // This is the same test CalculateCurrentPage uses to add one page.
        return (
            scrollOrientation == ScrollablePanel.ScrollOrientation.Horizontal && this._position.x < this._maxPos.x ||
            scrollOrientation == ScrollablePanel.ScrollOrientation.Vertical && this._position.y > this._minPos.y
        );
    }

    #endregion

    #region Swipe and Listeners
    
    private void DoSwipe(Gesture gesture, bool goNext)
    {
        // Swipes are ignored during the tutorial and outside the tiles' collider.
        if (!ModelLocator.instance.tutorialManager.isDoingTutorial && IsInsideBounds(gesture))
        {
            if (goNext)
            {
                GoToNextPage();
            }
            else
            {
                GoToPrevPage();
            }
        }
    }
    
    private bool IsInsideBounds(Gesture gesture)
    {
        // Without a collider, every swipe counts.
        if (thisCollider == null) return true;
        
        Vector3 screenPoint = mainCamera.ScreenCamera.ScreenToWorldPoint(gesture.startPosition);
        // Uses the collider's own z, so Contains compares only x and y.
        Vector3 touchPoint = new Vector3(screenPoint.x, screenPoint.y, thisCollider.bounds.center.z);
        
        return thisCollider.bounds.Contains(touchPoint); // verifica se o toque foi dado dentro da area dos tiles
    }

    protected override void AddListeners()
    {
        _swipeTester.AddListeners();
    }

    protected override void RemoveListeners()
    {
        _swipeTester.RemoveListeners();
    }

    #endregion

    #region Override movement

    protected override void Updating()
    {
        // This runs once movement stops, as fed by CheckMinMovement; the page move is then over
        // and unused assets are released.
        if (_goingTester.changeToNegative)
        {
            _isDragging = false;
            _dir = MoveDir.None;
            Resources.UnloadUnusedAssets(); // limpa a ram
        }
        
        base.Updating();
    }

    protected override void UpdateMovement()
    {
        // Tiles are only relocated during a page move; with no direction set, the position is left
        // as it is.
        if (_dir != MoveDir.None)
        {
			LocaleTilesInLimits();
        }
    }

    protected override void CheckMinMovement()
    {
        _goingTester.updateStates(this._lastPosition != this._position);
    }

    protected override void AutoLocaleFinal(ref float position, float min, float max)
    {
        float newPosition;
        
        if (scrollOrientation == ScrollablePanel.ScrollOrientation.Horizontal)
        {
            // Horizontal Next settles on the lower limit and Prev on the upper one; vertical is
            // the opposite, which matches the pre-shifts made in GoToPage.
            if (_dir == MoveDir.Prev)
                newPosition = max;
            else
                newPosition = min;
        }
        else
        {
            if (_dir == MoveDir.Next)
                newPosition = max;
            else
                newPosition = min;
        }
        
        position = this.CalculateFinalPos(position, newPosition);
    }

    protected override Vector2 CalculateTileDistance()
    {
        // Calcula layout basena na distancia entre os objetos de tile
        Vector3 firstPos = tiles[0].objs[0].transform.position;
        Vector3 secondPos = tiles[1].objs[0].transform.position;

        return new Vector2(
            secondPos.x - firstPos.x,
            firstPos.y - secondPos.y
        );
    }

    protected override void TryFillTile(Group<Tile> group, bool shouldShow, Group<Data> datas)
    {
        int i = -1;
        // Every tile in the group is shown or hidden together before it is filled.
        while(++i < group.objs.Length)
        {
            Tile tileObj = group.objs[i];
            tileObj.gameObject.SetActive(shouldShow);
        }

        // Preenche o tile caso tenha os dados
        if (shouldShow)
        {
            FillTile(group, datas);
        }
    }

    protected override void FillTile(Group<Tile> group, Group<Data> datas)
    {
        int i = -1;
        while(++i < group.objs.Length)
        {
            // Tiles and data are paired by position, so each data group needs at least as many
            // entries as the tile group.
            fill(group.objs[i], datas.objs[i]);
        }
    }

    #endregion
}
