/*
 * Runs at most one tutorial at a time by creating a TutorialScreen section filled with every step
 * whose Group matches the tutorial id. While a tutorial is active, outside code can forward event
 * names through ListenEvent, request the previous step, or re-stack the screen in depth through
 * UpdateScreenZ. Step waiting events are relayed outward through onWaitingEventStart. When the
 * screen reports its end, the tutorial is saved as done and the section is destroyed, which clears
 * isDoingTutorial so another Start can follow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class TutorialManager
{
    public event Action<string> onWaitingEventStart;
    
    private string           _tutorialId;
    private SectionDefinition    _tutorialDef;
    private TutorialScreen       _tutorialDisplayer;

    public TutorialManager()
    {
    }

    private ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }

    public string currentTutorial
    {
        get { return _tutorialId; }
    }

    public bool isDoingTutorial
    {
        // A tutorial is active exactly while a displayer exists. DestroyScreen nulls the
        // displayer, so this property is also the guard used by the public calls.
        get { return _tutorialDisplayer != null; }
    }
    
    public void Start(string tutorialId)
    {
        Debug.Log("[TUT] Start [" + tutorialId + "]");

        // A second Start before End throws instead of replacing the running tutorial.
        if(isDoingTutorial)
        {
            throw new Exception("Ya hay un tutotial en curso! current=" + _tutorialId + " new=" + tutorialId);
        }

        _tutorialId = tutorialId;
        CreateScreen(tutorialId);
    }

    private List<Tutorial> GetTutorialSteps(string groupName)
    {
        var     all   = loc.Tutorials.GetAll();
        var     punch = new List<Tutorial>();
        
        foreach(var t in all)
        {
            if(t.Group == groupName)
            {
                punch.Add(t);
            }
        }

        // An id with no matching steps throws, so CreateScreen never builds an empty tutorial.
        if(punch.Count <= 0)
        {
            throw new ArgumentException("No hay ningun grupo \"" + groupName + "\" configurado!");
        }

        return punch;
    }

    private void CreateScreen(string tutorialGroup)
    {
        _tutorialDef    = loc.navigationManager.CreateSection("Tutorial", "Prefabs/Tutorial/TutorialScreen", new TutorialScreen.ScreenData(GetTutorialSteps(tutorialGroup)));
        _tutorialDisplayer = (TutorialScreen) _tutorialDef.Section;
        // End is wired here and unwired in DestroyScreen, together with the waiting-event relay.
        _tutorialDisplayer.onEnded   = End;
        _tutorialDisplayer.onWaitingEventStart += DispatchStartWaitingEvent;
    }

    public void UpdateScreenZ(ISection section)
    {
        if(!isDoingTutorial)
        {
            return;
        }

        // The screen is placed relative to the given section first. If its z is then greater than
        // a HUD's z, it is re-located relative to that HUD, checking the bottom HUD before the top
        // one.
        loc.navigationManager.LocateInZ(_tutorialDisplayer, section);
        
        if(_tutorialDisplayer.transform.position.z > ModelLocator.instance.bottomHUD.transform.position.z)
        {
            loc.navigationManager.LocateInZ(_tutorialDisplayer, ModelLocator.instance.bottomHUD);
        }
        
        if(_tutorialDisplayer.transform.position.z > ModelLocator.instance.topHUD.transform.position.z)
        {
            loc.navigationManager.LocateInZ(_tutorialDisplayer, ModelLocator.instance.topHUD);
        }
    }

    public void ListenEvent(string name)
    {
        Debug.Log("[TUT] ListenEvent name [" + name + "], isDoingTutorial [" + isDoingTutorial + "]");
        if(!isDoingTutorial)
        {
            return;
        }
        _tutorialDisplayer.ListenEvent(name);
    }

    private void End()
    {
        Debug.Log("[TUT] End");
        // The tutorial is saved as done before the screen is torn down.
        loc.TutorialResolverService.SaveTutorialDone(_tutorialId, null);
        DestroyScreen();
    }

    public void BackToPrevStep()
    {
        Debug.Log("[TUT] BackToPrevStep");
        if(!isDoingTutorial)
        {
            return;
        }
        _tutorialDisplayer.DoPrevStep();
    }
    
    private void DestroyScreen()
    {
        Debug.Log("[TUT] DestroyScreen");
        // Repeated calls return early once the definition has been cleared.
        if(_tutorialDef == null)
        {
            return;
        }

        _tutorialDisplayer.onWaitingEventStart -= DispatchStartWaitingEvent;
        _tutorialDisplayer.onEnded = null;
        _tutorialDisplayer         = null;
        
        _tutorialDef.TryDestroyPrefab();
        _tutorialDef = null;
    }
    
    private void DispatchStartWaitingEvent(string eventName)
    {
        if(onWaitingEventStart != null)
        {
            onWaitingEventStart(eventName);
        }
    }
}
