using System;
using UnityEngine;
using DorviLor;

public class MessageScreen : ScreenFadeable<MessageScreen.ScreenStateData>
{
    public AudioClip soundClip;
    public float secondsDuration = 1f;
    
    public const string GO_TO_NEXT = "goToNext";

    public override void Reset()
    {
    }

    protected override ScreenStateData GetNewStateData()
    {
        return new ScreenStateData();
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);

        // Accepts either a ScreenStateData (callback plus parameters) or any object, which is kept
        // as parameters.
        if (parameters is ScreenStateData)
            stateData.Update((ScreenStateData) parameters);
        else
            stateData.Parameters = parameters;
    }

    protected override void Opening()
    {
        base.Opening();

        if(soundClip != null)
        {
            ModelLocator.instance.audioManager.Play(soundClip, false);
        }
    }

    protected override void GoOnState()
    {
        base.GoOnState();
        // Ends on its own after secondsDuration (1 s by default). No input is needed.
        ModelLocator.instance.appTimerManager.Wait(TimeSpan.FromSeconds(secondsDuration), OnEnded);
    }

    private void OnEnded()
    {
        // OnEnd runs before navigation.
        if (stateData.OnEnd != null) stateData.OnEnd();

        var data = stateData.Parameters as GameOverScreen.GameOverData;
        // A lost event game goes to the event landing screen. Anything else goes to the next
        // section with the parameters passed through.
        if (data != null && data.SinglePlayerGameData != null && data.SinglePlayerGameData.gameEvent != null)
        {
            data.SinglePlayerGameData.GoToEventLandingScreen(GameResultType.LOSE);
        }
        else
        {
            GoToSection(GO_TO_NEXT, stateData.Parameters);    
        }
        
        // Closes after the navigation has been requested.
        Close();
    }

    public class ScreenStateData
    {
        /// <summary>
        /// Capturo el evento de que termino esta pantalla, pero NO necesariamente se va a runnear este OnEnd.
        /// Por Ejemplo, la pantalla esta idle y como consecuencia de un pooling se cierra la pantalla y se ejecuta
        /// otra con un GoTo. En ese caso el OnEnd nunca se ejecutaria.
        /// </summary>
        public Action OnEnd;

        public object Parameters;

        public ScreenStateData()
        {
        }

        public ScreenStateData(Action onEnd)
        {
            OnEnd = onEnd;
        }

        public void Update(ScreenStateData screenStateData)
        {
            OnEnd = screenStateData.OnEnd;
            Parameters = screenStateData.Parameters;
        }
    }
}
