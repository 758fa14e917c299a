/*
 * Shows one game event in the notice scroll: its tiny image and a time text that Update recomputes
 * every frame. Fill must run first to bind the parent screen, the event and the click callback.
 * Each refresh picks the coming-soon text, the time left until the end, or a null time for a
 * closed event that is still listed. When none of these applies, it asks the parent to drop the
 * tile. The image is swapped only when the event leaves coming-soon or a different event is bound,
 * which _wasCommingSoon and PreviousEvent track.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InGameNoticeTile : DorviLor.ScreenBase<InGameNoticeTileState>
{
    public const string IN_GAME_NOTICE_TILE = "InGameNoticeTile";

    public GameObject image;
    public DorviLor.Button btnEventClick;

    /// <summary>
    /// Starts true, so the first refresh of an event that is not coming soon still sets its regular
    /// tiny image.
    /// </summary>
    private bool _wasCommingSoon = true;

    public GameEvent GameEvent
    {
        get
        {
            return stateData.GameEvent;
        }
    }

    public override void Reset()
	{
	}

    protected override void Opening()
    {
        base.Opening();
    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnEventClick, OnClickEvent);
    }

    void OnClickEvent()
    {
        if(stateData.callback != null)
        {
            int currentPage = stateData.Parent.scroll.GetCurrentPage();
            string gameId = GameEvent.Id;

            // Finds the event's index among the parent's active events. If the event is absent,
            // the count ends at the array length.
            int count = 0;

            foreach (var activeGameEvent in stateData.Parent._activeGameEvents)
            {
                if(gameId == activeGameEvent.Id)
                {
                    break;
                }

                count++;
            }

            // A click counts only when this tile is on the current page and its local x lies
            // strictly between 140 and 160. For example, a tile mid-scroll at x 200 ignores the
            // click.
            float x = transform.localPosition.x;

            if (currentPage == count && x > 140 && x < 160)
            {
                stateData.callback(stateData.GameEvent);
            }
        }        
    }

    private string GetTime()
    {
        return stateData.Time;
    }

    private void RefreshTimer()
    {
        SetEventStates();

        if (stateData.GameEvent.IsComingSoon)
        {
            stateData.Time = ModelLocator.instance.localizationManager.GetText(IN_GAME_NOTICE_TILE, "commingSoon")+" " + stateData.GameEvent.TimeLeftForStartEventString;
        }
        else if (!stateData.GameEvent.IsFinished)
        {
            stateData.Time = stateData.GameEvent.TimeLeftForEndEventString;
        }
		else if (stateData.GameEvent.VisibleInAnnouncementsButClosed)
		{
			stateData.Time = null;
		}
        else
        {
            // With no status left to show, the parent hides this tile, refreshes the scroll and
            // may close itself.
            stateData.Parent.RefreshEventScroll(this);
        }

        // The texts are rebuilt each frame so the countdown in the time parameter stays current.
        ForceUpdateTexts();
    }

    private void Update()
    {
        if (stateData != null && stateData.GameEvent != null)
        {
            RefreshTimer();
        }
    }

    public void Fill(InGameNoticeScreen parent, GameEvent gameEvent, Action<GameEvent> callback)
    {
        stateData.Parent = parent;
        stateData.GameEvent = gameEvent;
        stateData.callback = callback;
        SetEventStates();
    }

    public void Clear()
    {

    }

    private void SetEventStates()
    {
        // EVENT IS COMMING SOON
        if (stateData.GameEvent.IsComingSoon)
        {
            _wasCommingSoon = true;
            stateData.GameEvent.SetCommingSoonTinyImageTo(image);

            stateData.PreviousEvent = stateData.GameEvent;
        }
        else
        {
            // GAME EVENT IS NOT COMING SOON ANYMORE
            if (_wasCommingSoon)
            {
                _wasCommingSoon = false;
                stateData.GameEvent.SetTinyImageTo(image);

                stateData.PreviousEvent = stateData.GameEvent;
            }
            else if (stateData.PreviousEvent != stateData.GameEvent)
            {
                // GAME EVENT HAS CHANGED
                stateData.GameEvent.SetTinyImageTo(image);

                stateData.PreviousEvent = stateData.GameEvent;
            }
        }
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);

        var timeTexts = GetTime();

        if (timeTexts != null)
        {
            target["time"] = timeTexts;
        }
        else if (stateData.GameEvent != null && stateData.GameEvent.VisibleInAnnouncementsButClosed)
        {
            // A null time for a closed but still listed event is replaced by the localized
            // finished text.
            target["time"] = ModelLocator.instance.localizationManager.GetText("InGameNoticeTile.finished");
        }
    }

    protected override InGameNoticeTileState GetNewStateData()
	{
		return new InGameNoticeTileState();
	}
}

public class InGameNoticeTileState
{
	public InGameNoticeScreen Parent;
    public GameEvent GameEvent;
    public GameEvent PreviousEvent;
	public string Time;
    public Action<GameEvent> callback;
}
