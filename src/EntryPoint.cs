/*
 * Runs app startup from Unity's Awake: it applies screen and frame settings, optionally clears the
 * asset cache, fills the ModelLocator singleton with this scene's audio, timer and manager
 * objects, then starts the server init sequence with device data. A coroutine polls a flag set by
 * the init callback and, once the flag is set, finishes startup with registration reporting,
 * navigation setup, language and mute settings, and removal of the splash screen. Pause and resume
 * events go to native status, metrics, notification scheduling and log flushing.
 */
using System.Collections;
using System;

using Net;
using Native;
using Logic;
using Commons;
using DorviLor;

using UnityEngine;

public class EntryPoint : MonoBehaviour
{
    public AudioManager audioManager = null;
    public MusicPlayer musicPlayer = null;
    
    public GameObject appBackground = null;
	
    public TimersManager timersManager = null;
    public TimersManager navigatorTimer = null;
    
    /// <summary>
    /// When true, Awake empties Unity's asset cache before anything else loads.
    /// </summary>
    public bool clearCache = true;
	
	//Loading vars
	public GameObject loadingLayer = null; //Where to put the prefab, ex: Middle Layer
	public GameObject loadingPrefab = null; //Prefab to clone and put on layer
	/// <summary>
	/// Only CreateLoading assigns this, so DestroyLoading and SetLoadingColliderEnable do nothing
	/// while it is null.
	/// </summary>
	private GameObject _loadingClone = null; //cache variable

    //NewSplashScreen
    public NewSplashScreen NewSplashScreen = null;
	
    /// <summary>
    /// Set only by OnServerInitFinished; if that callback is never invoked, TryContinueWithFlow
    /// keeps polling and startup never gets past the splash screen.
    /// </summary>
    private bool _serverInitFinished;
	
	protected ModelLocator loc { get { return ModelLocator.instance; } } // Shortcut.

	public void Awake()
	{
        NewSplashScreen.AddProgressRate(0.1f);

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;

        if (clearCache)
        {
            Caching.CleanCache();
        }

        LogHook.StartHooking();

		gameObject.AddComponent<DontDestroyMe>();
		// Must run before TryContinueWithFlow continues, because InitNavigationManager builds the
		// NavigationManager from the managers stored in loc here.
		InitModelLocator();

        NewSplashScreen.AddProgressRate(0.1f);

        Debug.Log("[EntryPoint] InitSequence");

		var obj = new SharedObject();
        MobageAPI.AddDeviceTo(obj.ObjectVar);

        // Awake does not wait for this; it starts the polling coroutine, and OnServerInitFinished
        // signals completion through the flag.
        ModelLocator.instance.InitService.InitSequence(obj, OnServerInitFinished, ModelLocator.GenericNetworkErrorHandlerImpl);

        NewSplashScreen.AddProgressRate(0.4f);

        DestroyLoading();

        this.StartCoroutine(TryContinueWithFlow());
    }

    private void OnServerInitFinished()
    {
        Debug.Log("[EntryPoint] OnServerInitFinished");

        NewSplashScreen.AddProgressRate(0.1f);

        _serverInitFinished = true;
    }

	private void OnMobageInitFinished(object mobageUser, Exception exception)
	{
        
	}
    private IEnumerator OnMobageLoginFinished(object mobageUser, Exception exception)
    {
        yield break;
    }
	
	private IEnumerator TryContinueWithFlow()
	{
        // Checks the flag every 0.1 seconds instead of every frame.
        while (_serverInitFinished == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Progress so far is 0.1 + 0.1 + 0.4 from Awake plus 0.1 from the server callback; this
        // sets it to 0.95.
        NewSplashScreen.SetProgressRate(0.95f);

        Debug.Log("[EntryPoint] ContinueWithFlow");
        SetLoadingColliderEnable(true); // return render to use ui controls again

        // A counter of 0 or 1 is treated as a first login and reported as a registration.
        if (ModelLocator.instance.UserInfo.LoginCounter <= 1)
        {
            Reporting.GameRegister();
        }

		Debug.Log("---UserID="+ModelLocator.instance.UserInfo.Id);
        
            ModelLocator.instance.notificationManager.InitializedHastables();
     

        // Must come before Main().InitializeNavigation, which receives loc.navigationManager.
        InitNavigationManager();

        ModelLocator.ShowInterval("initNavigationManager");

		loc.localizationManager.ChangeLanguage(loc.UserInfo.Language);

		ModelLocator.ShowInterval("antes de inicializar Main");

        musicPlayer.SetMute(!loc.UserInfo.MusicOn);
        audioManager.SetMute(!loc.UserInfo.FxOn);

		new Main().InitializeNavigation(ModelLocator.instance.navigationManager);

		ModelLocator.ShowInterval("despues de inicializar Main");

        if (ModelLocator.instance.UserInfo.isSuperUser && ModelLocator.instance.UserInfo.HasCompletedMainTutorial())
        {
            Debug.Log("[AUTOMATIZATION LOG :: INIT GUEST USER START POST TUTORIAL TEST]");
        }

        // Clearing the field as well stops later code from using the destroyed splash object.
        GameObject.Destroy(NewSplashScreen.gameObject);
        NewSplashScreen = null;
    }

    void InitModelLocator()
    {
		// Uses Screen.dpi, so the result is in centimetres, not pixels.
		loc.deviceSize = CalculateDeviceSize();

        musicPlayer.Initialize();
        audioManager.Initialize();
        loc.appBackground = appBackground;
        loc.audioManager = audioManager;
        loc.musicPlayer = musicPlayer;
        loc.timersManager = timersManager;
        loc.appTimerManager = navigatorTimer;
        loc.buttonsManager = new ButtonsManager(new UIInput());
        loc.localizationManager = new LocalizationManager();
        loc.bundlesManager = new BundlesManager(AssetsStorage.Priority.ResourcesBundles);
    }

	private void OnApplicationPause(bool paused)
	{
		NativeFactory.Instance.Commons.AppStatusChanged(!paused);
		Debug.Log("OnApplicationPause(["+paused+"]) "+ConfigFactory.Instance.GetGameConfig.GetGameName()+" v. "+ConfigFactory.Instance.GetGameConfig.GetGameVersion() + string.Empty);
		
		// On resume a metrics session is started; on pause the energy refill notification is
		// scheduled and buffered logs are flushed.
		if (paused == false)
		{
			NativeFactory.Instance.Metrics.StartSession();	
		}
		else
		{
			TokenController.Instance.ScheduleNotificationForEnergyRefill();
			LogHook.Flush();
		}
	}

	Vector2 CalculateDeviceSize()
	{
		// Calculate size in cm
		Vector2 size = Screen.dpi != 0 ? new Vector2(Screen.width / Screen.dpi, Screen.height / Screen.dpi) : Vector2.one;
		size *= 2.54f;
		
		return size;
	}
	
	private void InitNavigationManager()
	{
        loc.navigationManager = new NavigationManager(loc.localizationManager, loc.buttonsManager, loc.bundlesManager, loc.audioManager, navigatorTimer, musicPlayer);
        loc.navigationManager.OnOpenSectionHandlerEvent += OnOpenSection;
	}
	
	void OnOpenSection(NavigationEventArgs arg)
	{
		// Reports a navigation only when the event args exist and a user with a non-empty id is
		// loaded.
		if ((arg != null) && (loc.UserInfo != null) && (loc.UserInfo.Id.Length > 0))
		{
			Reporting.SceneNavigation(arg.prevSectionId, arg.newSectionId);
		}
	}
	
	//Loading functions
	void DestroyLoading()
	{
		if (_loadingClone != null)
		{
			GameObject.Destroy(_loadingClone);
			_loadingClone = null;
		}
	}
	
	/// <summary>
	/// Replaces any existing clone, puts the new one under loadingLayer at its position and
	/// disables its collider until TryContinueWithFlow re-enables it.
	/// </summary>
	void CreateLoading()
	{
		DestroyLoading();
		_loadingClone = (GameObject)Instantiate(loadingPrefab);
		_loadingClone.transform.parent = loadingLayer.transform; //Put object into scene
		_loadingClone.transform.position = loadingLayer.transform.position; //Adjustable
		
		SetLoadingColliderEnable(false);
	}
	
	void SetLoadingColliderEnable(bool value)
	{
		if (_loadingClone != null)
			_loadingClone.GetComponent<BoxCollider>().collider.enabled = value;
	}
}
