/*
 * Loading screen that hides its assets on open and shows them after a one-second timer. At that
 * point it enables either the online or the offline variant according to the model service's
 * offline flag and hides the plain background. The timer is disposed when the screen goes off, so
 * EnableRender cannot fire after the screen has been left.
 */
using System;
using UnityEngine;
using DorviLor;

public class LoadingScreen : ScreenBase<LoadingScreenState>
{
    public Animation sword;
    public string[] groupsToLoad;
    public bool autoClose = false;
    public tk2dSlicedSprite background;
    public GameObject online, offline, assetsContainer;
    
    private Commons.SimpleTimer _timer;
    
    private BundlesManager bundles
    {
        get { return ModelLocator.instance.bundlesManager; }
    }

    public override void Reset()
    {
    }

    private void EnableRender()
    {
        assetsContainer.SetActive(true);
        
        online.SetActive(! Net.ModelService.OfflineModeOn);
        offline.SetActive( Net.ModelService.OfflineModeOn);
        background.gameObject.SetActive(false);
    }

    protected override void Opening()
    {
        base.Opening();
        
        assetsContainer.SetActive(false);
        // A new timer is created on every Opening, and GoOffState releases it.
        _timer = ModelLocator.instance.timersManager.CreateTimer(EnableRender);
        _timer.Start(new TimeSpan(0,0,1));
    }

    private void GoToNext()
    {
        GoToSection("next");
    }

    protected override void GoOffState()
    {
        if(_timer != null)
        {
            _timer.Dispose();
            _timer = null;
        }
        
        base.GoOffState();
    }
}

public class LoadingScreenState
{
    
}
