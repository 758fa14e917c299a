/*
 * Plays a list of tutorial steps, showing each through a named view of the group's TutorialConfig
 * or through the default view. A step advances either on a continue button or when the event it
 * waits for arrives. Moving between steps may fade out the current pop-up and then fade in the
 * next one when it differs. Input is disabled during these transitions, and events received
 * meanwhile are queued and replayed once the transition ends. Going past the last step calls
 * onEnded, and each shown step that waits for an event announces it through onWaitingEventStart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class TutorialScreen : ScreenBase<TutorialScreen.ScreenState>
{
    private const string TYPE_TEXT    = "text";
    private const string TYPE_WAITING = "waiting";

    public Button[]     continueButtons;
    public GameObject[] popUps;
    
    public TutorialViewConfig defaultView;
    public TutorialConfig[]   tutorials;
    
    public Action       onEnded;
    public event Action<string> onWaitingEventStart;
    
    private string _info = string.Empty;
    
    public override void Reset()
    {
        stateData.config.HideAll();
        defaultView.SetVisibility(false);
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);

        var data          = (TutorialScreen.ScreenData)parameters;
        stateData.steps   = data.steps;
        // The config is chosen from the first step's Group, so an empty step list throws here. The
        // steps built by TutorialManager all come from one group.
        stateData.config  = GetConfig(data.steps[0].Group);
    }

    private TutorialConfig GetConfig(string name)
    {
        foreach(var c in tutorials)
        {
            if(c.groupName == name)
            {
                return c;
            }
        }

        throw new ArgumentException("No hay configuracion para el tutorial: " + name);
    }

    protected override ScreenState GetNewStateData()
    {
        return new ScreenState();
    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();

        foreach(var b in continueButtons)
        {
            // Every continue button advances by exactly one step.
            RegisterButton(b, DoNextStep);
        }
    }

    /// <summary>
    /// CONTINUAR!!
    /// </summary>
    private void DoNextStep()
    {
        Debug.Log("[TUT] DoNextStep");
        DoStep(stateData.stepIndex + 1);
    }

    public void DoPrevStep()
    {
        // At step 0 there is no previous step, so the call is ignored.
        if(stateData.stepIndex <= 0)
        {
            return;
        }
        DoStep(stateData.stepIndex - 1);
    }
    
    public void ListenEvent(string name)
    {
        Debug.Log("[TUT] ListenEvent [" + name + "], interactivity [" + interactivityEnabled + "], currentStep [" + stateData.currentStep + "]");
        // While a transition runs, events are queued in arrival order instead of being dropped.
        if(!interactivityEnabled)
        {
            stateData.eventsQueue.Add(name);
            return;
        }

        // A step that waits for no event discards the queued events, since nothing could consume
        // them.
        if(stateData.currentStep == null || string.IsNullOrEmpty(stateData.currentStep.Event))
        {
            stateData.eventsQueue.Clear();
            return;
        }
        
        // A match advances the tutorial. A non-match is dropped, and the next queued event, if
        // any, is tried.
        if(stateData.currentStep.Event == name)
        {
            DoNextStep();
            return;
        }

        TryListenQueueEvent();
    }
    
    protected override void GoOnState()
    {
        base.GoOnState();
        DoStep(0);
    }

    private void DoStep(int index)
    {
        Debug.Log("[TUT] DoStep [" + index + "]");
        Reporting.StepTutorial(index.ToString());
        SetInteractivity(false);
        // Fade-out applies only once a view is showing and ShowDoOutAnimation reports either a
        // pop-up change or the end of the steps.
        var  cond  = stateData.currentView != null && ShowDoOutAnimation(index);
        Debug.Log("[TUT] DoStep cond [" + cond + "]");

        if(cond)
        {
            // With fadeIn false, the current pop-up's fade-out plays before the new step runs.
            TryShowTransition(stateData.currentView, delegate
            {
                DoRealStep(index);
            
            }, false);
        }
        else
        {
            DoRealStep(index);
        }
    }

    private bool ShowDoOutAnimation(int stepIndex)
    {
        var cond = stepIndex < stateData.steps.Count;
        Debug.Log("[TUT] ShowDoOutAnimation stepIndex [" + stepIndex + "], cond [" + cond + "]");

        if(cond)
        {
            var id   = stateData.steps[stepIndex].ViewId;
            var view = id != null ? stateData.config.GetView(id) : defaultView;
            // The same pop-up for both steps means no fade-out. For example, two consecutive steps
            // with a null ViewId both use defaultView and skip it.
            return view.popUp != stateData.currentView.popUp;
        }

        // Past the last step, the fade-out always plays before End.
        return true;
    }

    private void DoRealStep(int index)
    {
        // An index equal to steps.Count is the step after the last, so the tutorial ends here
        // without changing stepIndex.
        var cond = index >= stateData.steps.Count;
        Debug.Log("[TUT] DoRealStep index [" + index + "], cond [" + cond + "]");
        if(cond)
        {
            End();
            return;
        }

        stateData.stepIndex = index;
        var step            = stateData.steps[index];

        // KeyMetrics is read from the step being left, because currentStep is only replaced later
        // in Show. This also fires when going back a step.
        if(stateData.currentStep != null && stateData.currentStep.KeyMetrics != null && stateData.currentStep.KeyMetrics != string.Empty)
        {
            ModelLocator.instance.MetricEvent(stateData.currentStep.KeyMetrics);
        }

        Show(step);
        
        // A step with null Text keeps the previous info text.
        if(step.Text != null)
        {
            _info            = step.Text;
        }
        
        ForceUpdateTexts();

        // Announced after the step is shown, so listeners hear about the event the new current
        // step is waiting for.
        if(!string.IsNullOrEmpty(step.Event) && onWaitingEventStart != null)
        {
            onWaitingEventStart(step.Event);
        }
    }
    
    private void End()
    {
        if(onEnded != null)
        {
            onEnded();
        }
    }

    protected virtual void Show(Tutorial step)
    {
        // Steps without a ViewId use defaultView; an unknown ViewId makes GetView throw.
        var view = step.ViewId != null ? stateData.config.GetView(step.ViewId) : defaultView;
        foreach (var b in continueButtons)
        {
            if (view.hideContinueButton)
            {
                b.Hide();
            }
            else
            {
                b.Show();
            }
        }

        // Every view is hidden first so only the chosen one stays visible, including its back
        // layer.
        stateData.config.HideAll();
        defaultView.SetVisibility(false);

        view.SetVisibility(true);
        var lastView                   = stateData.currentView;
        stateData.currentView          = view;
        stateData.currentStep          = step;

        // The fade-in plays only when the pop-up changes; otherwise interactivity is restored at
        // once.
        if(lastView == null || view.popUp != lastView.popUp)
        {
            Debug.Log("[TUT] Show TryShowTransition");
            TryShowTransition(view, TransitionEnded);
        }
        else
        {
            Debug.Log("[TUT] Show TransitionEnded");
            TransitionEnded();
        }




    }

    private void TransitionEnded()
    {
        SetInteractivity(true);
        // Replays one queued event. A non-matching replay calls back into this method, so the
        // queue drains until an event matches or the queue is empty.
        TryListenQueueEvent();
    }

    private void TryListenQueueEvent()
    {
        var cond = stateData.eventsQueue.Count > 0;
        Debug.Log("[TUT] TryListenQueueEvent cond [" + cond + "]");
        if(cond)
        {
            // Removed before replaying so the nested ListenEvent sees only the rest of the queue.
            // For example, with queue [a, b] and current event b, a is dropped, then b matches and
            // the tutorial advances.
            var name = stateData.eventsQueue[0];
            stateData.eventsQueue.RemoveAt(0);
            ListenEvent(name);
        }
    }

    private void TryShowTransition(TutorialViewConfig config, Action onEnded, bool fadeIn = true)
    {
        // Without a pop-up, or without a ScreenTransitionManager on it, the callback runs
        // immediately.
        var t = config.popUp != null ? config.popUp.GetComponent<ScreenTransitionManager>() : null;
        if (t != null)
        {
            Debug.Log("[TUT] TryShowTransition anim");
            if(fadeIn)
            {
                t.PlayFadeIn(onEnded);
            }
            else
            {
                t.PlayFadeOut(onEnded);
            }
        }
        else
        {
            Debug.Log("[TUT] TryShowTransition onEnded");
            onEnded();
        }
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        target["info"]           = _info;
    }

    /// <summary>
    /// stepIndex is the index of the shown step, currentView and currentStep are the last ones
    /// shown, and eventsQueue holds events received during transitions.
    /// </summary>
    public class ScreenState
    {
        public TutorialConfig config;
        public List<Tutorial> steps;
        public int            stepIndex;
        public Tutorial       currentStep;
        public TutorialViewConfig currentView;
        public List<string>   eventsQueue = new List<string>();
    }
    
    public class ScreenData
    {
        public List<Tutorial> steps;
        public ScreenData(List<Tutorial> steps)
        {
            this.steps = steps;
        }
    }
}
