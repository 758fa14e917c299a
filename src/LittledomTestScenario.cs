/*
 * Builds a test environment for opening game sections against a mock user. SetUpScenario first
 * runs PrepareGame, which instantiates the TestElements resource and fills the shared ModelLocator
 * with its audio, music and timer components, new managers, a mock navigation manager and a mock
 * service provider. It then loads localized texts from server parameters stored in the local
 * database, installs the user in ModelLocator and applies the user's language. The later steps
 * read managers that PrepareGame assigns, so the order matters. OpenSection relies on the
 * navigation manager being the mock, so it needs the scenario set up first. The user and the
 * server parameters are created lazily and cached for the scenario's lifetime.
 */
using System.Collections.Generic;
using Commons;
using Facebook;
using DorviLor;
using IxvoDex.Tests;
using GameObject = UnityEngine.GameObject;
using TimersManager = Commons.TimersManager;

public class LittledomTestScenario : TestScenario<UserInfo, LittledomTestScenario>
{
    private UserInfo _user;
    private Net.SharedObject _serverParameters;
	
	public LittledomTestScenario()
	{}

	public LittledomTestScenario(string name) : base(name)
	{}

    /// <summary>
    /// Created on first read and reused afterwards, so every preparation step and inventory update
    /// sees the same UserMock.
    /// </summary>
    protected override UserInfo User
    {
        get
        {
            if (_user == null)
                _user = new UserMock();
            return _user;
        }
    }

    protected override Net.SharedObject ServerParameters
    {
        get
        {
            // Deserialized from the "serverParamsForTest" binary entry on first access only; later
            // reads return the cached object.
            if (_serverParameters == null)
                _serverParameters = Net.SharedObject.deserialize(Memory.Database<Net.SharedObject>.Instance.GetBinaryData("serverParamsForTest", false));
            return _serverParameters;
        }
    }

    /// <summary>
    /// Builds a new SharedObject from the user and stamps "usrct" with the current local time in
    /// server milliseconds, so each call carries a fresh timestamp.
    /// </summary>
    public static Net.SharedObject GetAUserCopyForInventoryUpdate(UserInfo user)
    {
        var objectCopy = new Net.SharedObject(user);
        objectCopy.ObjectVar.set("usrct", Commons.TimeUtils.DateTimeToServerMillisTime(System.DateTime.Now));
        return objectCopy;
    }

	protected override void SetUpScenario()
	{
		// PrepareGame must come first: PrepareModelLocator and PrepareUserInfo use the
		// localizationManager it assigns.
		PrepareGame();
        PrepareModelLocator(User, ServerParameters);
        PrepareUserInfo(User, ServerParameters);
	}

    protected override void OpenSection(string prefabPath, object sectionParameters)
    {
        // Opening is deferred into StartFirstSectionDelegate, which is set before
        // InitializeNavigation receives ModelLocator's navigation manager.
        new Main
            {
                StartFirstSectionDelegate = () => OpenSectionImpl(prefabPath, sectionParameters)
            }.InitializeNavigation(ModelLocator.instance.navigationManager);
    }

    private void OpenSectionImpl(string prefabPath, object sectionParameters)
    {
        // The cast throws InvalidCastException unless PrepareGame has installed
        // NavigationManagerMock.
        var navigationManager = (IxvoDex.Tests.NavigationManagerMock)ModelLocator.instance.navigationManager;
        // Paths under "Prefabs/Sections" are created directly under a new "TestScreen" object; any
        // other path becomes an ON_DEMAND definition that is linked to every possible section and
        // then opened with the given parameters.
        if (prefabPath.StartsWith("Prefabs/Sections"))
        {
            var go = new UnityEngine.GameObject
                {
                    name = "TestScreen"
                };
            RalvoNo.SectionUtilities.CreateSection(go, GetSectionId(prefabPath), prefabPath);
        }
        else
        {
            var sectionDefinition = navigationManager.CreateDefinition(GetSectionId(prefabPath), prefabPath, DorviLor.SectionDefinition.CreationType.ON_DEMAND);
            navigationManager.AddAllLinksPossibleTo(sectionDefinition);
            navigationManager.OpenSection(sectionDefinition, sectionParameters);
        }
    }

    private static void PrepareGame()
    {
        var modelLocator = ModelLocator.instance;

        // TestElements must hold at least two TimersManager components: the first becomes
        // timersManager and the second appTimerManager, and fewer makes the indexing throw.
        var testElements = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("TestElements"));
        var components = testElements.GetComponentsInChildren(typeof(TimersManager));
        var camera2d = testElements.GetComponentInChildren<tk2dCamera>();


        // Looked up by scene object name; the field is null when no object called "background"
        // exists.
        modelLocator.appBackground = GameObject.Find("background");
        modelLocator.audioManager = testElements.GetComponentInChildren<AudioManager>();
        modelLocator.musicPlayer = testElements.GetComponentInChildren<MusicPlayer>();
        modelLocator.timersManager = (TimersManager)components[0];
        modelLocator.appTimerManager = (TimersManager)components[1];
        modelLocator.buttonsManager = new ButtonsManager(new UIInput());
        modelLocator.localizationManager = new LocalizationManager();
        modelLocator.bundlesManager = new BundlesManager(AssetsStorage.Priority.ResourcesBundles);
        // Receives the managers assigned just above, so those assignments must stay before it.
        modelLocator.navigationManager = new IxvoDex.Tests.NavigationManagerMock(modelLocator.localizationManager, modelLocator.buttonsManager, modelLocator.bundlesManager, modelLocator.audioManager,
                                                                                   modelLocator.appTimerManager);
        modelLocator.musicPlayer.Initialize();
        modelLocator.audioManager.Initialize();
        modelLocator.notificationManager.InitializedHastables();
        // Replaces Net.ServiceProvider's private static "_instance" by reflection, so service
        // calls in tests go to ServiceProviderMock.
        ReflectionUtils.ModifyStaticField(typeof (Net.ServiceProvider), "_instance", new IxvoDex.Tests.ServiceProviderMock());
    }

    private static UnityEngine.Vector2 CalculateDeviceSize()
    {
        var deviceSize = UnityEngine.Screen.dpi != 0 ? new UnityEngine.Vector2(UnityEngine.Screen.width / UnityEngine.Screen.dpi, UnityEngine.Screen.height / UnityEngine.Screen.dpi) : UnityEngine.Vector2.one;
        deviceSize *= 2.54f; // inches to cm
        return deviceSize;
    }

    /// <summary>
    /// Every server parameter item is passed to GameDataFactory.Build together with one shared
    /// nested string dictionary, and the filled dictionary becomes the localization manager's
    /// texts.
    /// </summary>
    private static void PrepareModelLocator(UserInfo user, Net.SharedObject serverParameters)
    {
        var textField = new Dictionary<string, Dictionary<string, string>>();
        foreach (Net.ObjectVar option in serverParameters.Items)
        {
            GameDataFactory.Build(option, textField);
        }
        var modelLocator = ModelLocator.instance;
        modelLocator.localizationManager.ChangeTexts(textField);
    }

    private static void PrepareUserInfo(UserInfo user, Net.SharedObject serverParameters)
    {
        // UserInfo is set by reflection; it then receives a timestamped inventory update built
        // from the same user, and its Language selects the localization language.
        ReflectionUtils.ModifyField(ModelLocator.instance, "UserInfo", user, false);
        ModelLocator.instance.UserInfo.UpdateInventory(GetAUserCopyForInventoryUpdate(user));
        ModelLocator.instance.localizationManager.ChangeLanguage(ModelLocator.instance.UserInfo.Language);
    }

    /// <summary>
    /// Returns the text after the last slash, e.g. "Prefabs/Sections/Shop" gives "Shop"; with no
    /// slash LastIndexOf returns -1, index becomes 0, and the whole path is returned.
    /// </summary>
    private static string GetSectionId(string prefabPath)
    {
        int index = prefabPath.LastIndexOf("/") + 1;
        return prefabPath.Substring(index, prefabPath.Length - index);
    }
}
