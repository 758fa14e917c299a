/*
 * Pages through the currently active game events, one InGameNoticeTile per event, with a dot
 * indicator kept in step with the page count. Tiles report a chosen event through the callback
 * supplied in InGameNoticeScreenData. Only the tile on the current page keeps its click collider
 * enabled, and scrolling is disabled during a tutorial. While this screen is on, it hides itself
 * whenever popups open and reappears once all of them have closed. The dispatcher subscription is
 * dropped when the parent world map screen closes.
 */
using System;
using IxvoDex.Commons;

public class InGameNoticeScreen : ScreenWithScrollTiles<InGameNoticeScreenState, DorviLor.Section, object>
{
	public const string PREFAB_PATH = "Prefabs/Events/InGameNoticeScreen/InGameNoticeScreen";

	public ScreenScroll scroll;
	public DotPageDisplayer dotDisplayer;
	
    private int _popupOverlayingCounter;
    public GameEvent[] _activeGameEvents;

    protected override bool shouldShowTopHud
    {
        get
        {
            return true;
        }
    }

    protected override bool shouldShowBottomHud
    {
        get
        {
            return true;
        }
    }

    public override void Reset()
	{
	}

    protected override void ScrollStarted()
    {
        base.ScrollStarted();
        dotDisplayer.UpdateTotalPages();
    }

	protected override PageScrollable<DorviLor.Section, object> GetScroll()
	{
		return scroll;
	}
	
	protected override object[] GetFillData()
	{
        // Rebuilt on every fill. Page numbers index into this array here and tiles search it, so
        // its order has to match the tile order.
        _activeGameEvents = ModelLocator.instance.GameEvents.GetAll()
            .Filter(gameEvent => gameEvent.IsActive).ToArray();

        return _activeGameEvents;
    }

    protected override void InitTile(DorviLor.Section tile, int row, int col)
	{
	}

	protected override void FillTile(DorviLor.Section tile, object data)
	{
		InGameNoticeTile inGameNoticeTile = (InGameNoticeTile)tile;
        GameEvent gameEvent = (GameEvent)data;
        inGameNoticeTile.Fill(this, gameEvent, SelectedEvent);
	}

	protected override void ScrollEnded()
    {
        base.ScrollEnded();
		CheckScrollTilesInteractivity();
	}

    private void SelectedEvent(GameEvent gEvent)
    {
        stateData.callback(gEvent);
    }

    protected override void ClearTile(DorviLor.Section tile)
	{
		InGameNoticeTile inGameNoticeTile = (InGameNoticeTile)tile;
		inGameNoticeTile.Clear();
	}

	protected override void BackClicked()
	{
	}

    protected override void ReadingParameters(object parameters)
    {
    	base.ReadingParameters(parameters);

        var data = (InGameNoticeScreenData)parameters;

        if (data != null)
        {
            stateData.callback = data.callback;
            stateData.WorldMapScreen = data.WorldMapScreen;

            // The matching unsubscription happens in ParentClosedHandlerEvent, which also detaches
            // the popup listener added in GoOnState.
            stateData.WorldMapScreen.ClosedHandlerEvent += ParentClosedHandlerEvent;
        }
    }

	
	protected override void Opening()
	{
		base.Opening();
        dotDisplayer.UpdateTotalPages();
		CheckScrollTilesInteractivity();
		
		ModelLocator.instance.topHUD.SetActive(true);
	}

	protected override InGameNoticeScreenState GetNewStateData()
	{
		return new InGameNoticeScreenState();
	}

    protected override void GoOnState()
    {
        base.GoOnState();
        EventDispatcher.Instance.OnEventDispatcher += InstanceOnOnEventDispatcher;
    }

    public void RefreshEventScroll(InGameNoticeTile inGameNoticeTile)
    {
        inGameNoticeTile.SetActive(false);
        RefreshTiles();
        dotDisplayer.UpdateTotalPages();
        
        // Once no event remains active, the whole screen is hidden and disposed.
        if (!GameEvent.HasActiveEvents())
        {
            gameObject.SetActive(false);
            Dispose();
        }
    }

    private void InstanceOnOnEventDispatcher(string s)
	{
        // Unity's overloaded null check is true for a destroyed object, so a destroyed screen
        // ignores dispatches.
        if (this == null)
        {
            return;
        }

        if (s == "open")
		{
			ChangeVisibility(false);
			// Example: two popups open gives a counter of 2. After the first close it is 1 and the
			// screen stays hidden; after the second it is 0 and the screen shows again.
			_popupOverlayingCounter++;
		}
		else if (s == "close")
		{
			_popupOverlayingCounter--;
			if (_popupOverlayingCounter == 0)
				ChangeVisibility(true);
		}
	}

	private void ChangeVisibility(bool value)
	{
		gameObject.SetActive(value);
	}

    private void CheckScrollTilesInteractivity()
    {
		bool isDoingTutorial = ModelLocator.instance.tutorialManager.isDoingTutorial;
		scroll.enableScroll = !isDoingTutorial;

		ForEachTile<InGameNoticeTile>(inGameNoticeTile => 
        {
            // Example: on page 2, only the tile whose event Id equals that of _activeGameEvents[2]
            // gets a working collider.
            bool buttonShouldBeActive = _activeGameEvents[scroll.GetCurrentPage()].Id == inGameNoticeTile.GameEvent.Id;
			inGameNoticeTile.btnEventClick.collider.enabled = buttonShouldBeActive && !isDoingTutorial;
		});
    }

    private void ParentClosedHandlerEvent()
    {
        EventDispatcher.Instance.OnEventDispatcher -= InstanceOnOnEventDispatcher;

        stateData.WorldMapScreen.ClosedHandlerEvent -= ParentClosedHandlerEvent;
    }
}

public class InGameNoticeScreenData
{
    public Action<GameEvent> callback;
    public WorldMapScreen WorldMapScreen;
}

public class InGameNoticeScreenState
{
    public string title;
    public string message;
    public string time;
    public Action<GameEvent> callback;
    public GameEvent gameEvent;
    public WorldMapScreen WorldMapScreen;
}
