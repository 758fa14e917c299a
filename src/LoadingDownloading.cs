/*
 * Shows a loading screen while the bundles manager downloads the required assets, cycling through
 * background images with a crossfade and driving a progress bar. A single shared full timer
 * alternates between two jobs: it waits backDuration seconds, then fades the old background over
 * fadeDuration, and then the cycle restarts. GoOnState starts the download and passes
 * GoToNextSection as the completion callback; GoToNextSection invokes the onComplete action read
 * from the ScreenData parameters. Progress is polled on every frame from Update and pushed both to
 * the bar and to the dynamic texts.
 */
using System;
using System.Collections.Generic;
using DorviLor;
using UnityEngine;
using IxvoDex.Commons;

public class LoadingDownloading : ScreenBase<LoadingDownloading.ScreenState>
{
    public string[] backgrounds;
    public GameObject backLayer;
    public float backDuration = 3f;
    public float fadeDuration = 1f;
    public tk2dSlicedSprite progressBar;
    
    private int                 _currentIndex;
    private int                 _completeBundleIds;
    private AlphaAnim           _currentBack;
    private AlphaAnim           _lastBack;
    private ProgressBarManager  _progress;
    /// <summary>
    /// Created in Initialize and disposed in Dispose. Wait reassigns its callbacks on each call, so
    /// only one wait or fade is driven at a time.
    /// </summary>
    private Commons.FullTimer   _timer;

    private ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }

    public override void Reset()
    {
    }

    public override void Initialize()
    {
        _progress = new ProgressBarManager(progressBar);
        _timer    = loc.appTimerManager.CreateFullTimer();

        base.Initialize();
    }

    public override void Dispose()
    {
        _timer.Dispose();
        _timer = null;

        if(_currentBack != null)
        {
            Destroy(_currentBack.gameObject);
            _currentBack = null;
        }

        if(_lastBack != null)
        {
            Destroy(_lastBack.gameObject);
            _lastBack = null;
        }
        
        base.Dispose();
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);

        // The cast throws if parameters is anything other than a ScreenData, and a null parameters
        // fails on the member access that follows.
        ScreenData dataParameters = (ScreenData)parameters;
        stateData.onComplete      = dataParameters.onComplete;
    }

    protected override ScreenState GetNewStateData()
    {
        return new ScreenState();
    }

    protected override void Opening()
    {
        base.Opening();
        
        _currentIndex= 0;
        _currentBack = CreateBack(_currentIndex);
        
        // With only one background there is nothing to alternate, so the timer is never started.
        if(backgrounds.Length > 1)
        {
            WaitToChangeBack();
        }
    }

    private AlphaAnim CreateBack(int index)
    {
        // The instance is parented to backLayer and reset to the local origin at unit scale,
        // whatever the prefab's own transform was.
        var back              = (GameObject)Instantiate(loc.GetLocationBackground(backgrounds[index]));
        back.transform.parent = backLayer.transform;
        back.transform.localPosition = Vector3.zero;
        back.transform.localScale    = Vector3.one;
        back.AddComponent<AlphaAnim>();
        return back.GetComponent<AlphaAnim>();
    }

    private void WaitToChangeBack()
    {
        Wait(backDuration, ChangeBack);
    }

    private void ChangeBack()
    {
        // Wraps around, so with 3 backgrounds the index runs 0, 1, 2, 0 and so on.
        if((++_currentIndex) >= backgrounds.Length)
        {
            _currentIndex = 0;
        }

        _lastBack   = _currentBack;
        _currentBack= CreateBack(_currentIndex);
        // The outgoing background is offset to z -0.1 so the two backgrounds do not share a depth
        // while the outgoing one fades.
        _lastBack.transform.localPosition = new Vector3(0, 0, -0.1f);
        
        Wait(fadeDuration, FadeOutEnded, FadingOut);
    }

    private void FadingOut()
    {
        // Sets the outgoing background's alpha from the timer's timeRatio on every running
        // callback of the fade.
        _lastBack.alpha = _timer.timeRatio;
    }

    private void FadeOutEnded()
    {
        // When the fade finishes, the old background is destroyed and a new backDuration wait
        // begins, which closes the loop.
        Destroy(_lastBack.gameObject);
        _lastBack   = null;

        WaitToChangeBack();
    }

    private void Wait(float seconds, Action onEnded, Action onRunning = null)
    {
        _timer.onEnded   = onEnded;
        _timer.onRunning = onRunning;

        _timer.Start(TimeSpan.FromSeconds(seconds));
    }

    protected override void GoOnState()
    {
        base.GoOnState();
        ModelLocator.instance.bundlesManager.DownloadLoadAllNecessaryAssets(GoToNextSection);
        UpdateProgress();
    }
    
    private void Update()
    {
        UpdateProgress();
    }
    
    private void UpdateProgress()
    {
        // Outside an active download the last stored progress is kept, so the bar and texts stay
        // where they were instead of resetting.
        if(!loc.bundlesManager.isDownloading)
        {
            return;
        }

        stateData.progress = loc.bundlesManager.GetProgress();
        _progress.sizeXRatio = stateData.progress.currentProgress;
        ForceUpdateTexts();
    }
    
    private void GoToNextSection()
    {
        if(stateData.onComplete != null)
        {
            stateData.onComplete();
        }
    }
	
    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        // For example, currentProgress 0.456 gives progress 45 (truncated, not rounded), and
        // downloadingIndex 0 is shown as pack 1 of bundlesAmount.
        target["progress"]     = (int) (stateData.progress.currentProgress * 100);
        target["packIndex"]    = stateData.progress.downloadingIndex + 1;
        target["totalPacks"]   = stateData.progress.bundlesAmount;
    }
    
    public class ScreenState
    {
        public Action       onComplete;
        /// <summary>
        /// Initialized non-null so FillDynamicTextsParameters can read it before the first progress
        /// poll.
        /// </summary>
        public DorviLor.BundlesManager.DownloadProgress  progress = new DorviLor.BundlesManager.DownloadProgress(0,0, 0f, 0f);
    }

    public class ScreenData
    {
        public Action   onComplete;
        public ScreenData(Action onComplete)
        {
            this.onComplete = onComplete;
        }
    }
}
