/*
 * A single instance, created on the first read of instance, holds the game's managers, services,
 * network APIs, in-memory data containers and HUD references, plus helpers used across screens.
 * Network failures go to GenericNetworkErrorHandlerImpl, which stores the failed request in static
 * state so RetryLastRequest can resend it from a connection popup. The popup state is static:
 * while ShowInitErrorPopUp's popup is open, later calls wait for MarkConexionPopUpWasClosed
 * instead of opening a second one. Other helpers load textures and prefabs from bundlesManager,
 * place sections under parents, and shorten display text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Commons;
using Net;
using DorviLor;
using Native;

public class ModelLocator {
	/// <summary>
	/// Default limit used by the one-argument TryLimitName.
	/// </summary>
	private const int NAME_LIMIT = 15;
	
	public static void ShowInterval(string name) {}
	
	public AudioManager audioManager;
	public MusicPlayer musicPlayer;
	public BundlesManager bundlesManager;
	public ButtonsManager buttonsManager;
	public LocalizationManager localizationManager;
	public NavigationManager navigationManager;
	public readonly TutorialManager tutorialManager = new TutorialManager();
	
	public ButtonBarScreen bottomHUD;
	public TopBarSection topHUD;
	
	/// <summary>
	/// Services and APIs are built together with the locator, so they exist as soon as instance is
	/// first read.
	/// </summary>
	public readonly InitService InitService = new InitService();
	public readonly EndGameService EndGameService = new EndGameService();
	public readonly StartGameService StartGameService = new StartGameService();
	public readonly PurchaseProductService PurchaseProductService = new PurchaseProductService();
	public readonly CardFusionService CardFusionService = new CardFusionService();
	public readonly ModifyDeckTeamService ModifyDeckTeamService = new ModifyDeckTeamService();
	public readonly ModifyItemInventoryForBattleService ModifyItemInventoryForBattleService = new ModifyItemInventoryForBattleService();
	public readonly FirstTimeRegionOpenedService FirstTimeRegionOpenedService = new FirstTimeRegionOpenedService();
	public readonly TutorialResolverService TutorialResolverService = new TutorialResolverService();
	public readonly RetrieveRecommendedOpponentsService RetrieveRecommendedOpponentsService = new RetrieveRecommendedOpponentsService();
	public readonly RetrieveBattleLogService RetrieveAttackDefenseLogService = new RetrieveBattleLogService();
	public readonly RedeemDailyRewardService RedeemDailyRewardService = new RedeemDailyRewardService();
	
	public readonly DojoAPI DojoAPI = new DojoAPI();
	public readonly RecentOpponentsAPI RecentOpponentsAPI = new RecentOpponentsAPI();
	public readonly FriendsAPI FriendsAPI = new FriendsAPI();
	public readonly ChallengeAPI ChallengeAPI = new ChallengeAPI();
	public readonly AccountAPI AccountAPI = new AccountAPI();
	/// <summary>
	/// Shares the InitAPI singleton rather than creating a new one.
	/// </summary>
	public readonly InitAPI InitAPI = InitAPI.Instance;
	public readonly LeaderboardAPI LeaderboardAPI = new LeaderboardAPI();
	
	public Commons.TimersManager timersManager;
	public Commons.TimersManager appTimerManager;
	
	private static ModelLocator _instance = null;
	public readonly NotificationsManager notificationManager = new NotificationsManager();
	public readonly LitLeaderboardService LitLeaderboardService = new LitLeaderboardService();
	/// <summary>
	/// Cards recorded by AddUserCardFromPortal; duplicates are allowed, and lookups match by Id.
	/// </summary>
	private readonly List<UserCard> _userCardsByPortal = new List<UserCard>();
	
	public readonly UserInfo UserInfo = new UserInfo();
	public readonly ContentTester contentTester = new ContentTester();
	public bool isCleanedFBUser = false;
	
	//Definicion de cuenta conexion perdida
	public SectionDefinition connectionErrorDef;
	
	public readonly Memory.DataContainer<CardCollection> CardCollections = new Memory.DataContainer<CardCollection>();
	/// <summary>
	/// ActorResolver reads cards from this container by id.
	/// </summary>
	public readonly Memory.DataContainer<Card> Cards = new Memory.DataContainer<Card>();
	public readonly Memory.DataContainer<Location> Locations = new Memory.DataContainer<Location>();
	public readonly Memory.DataContainer<ElementsRelation> ElementsRelations = new Memory.DataContainer<ElementsRelation>();
	public readonly Memory.DataContainer<LocationWave> LocationWaves = new Memory.DataContainer<LocationWave>();
	public readonly Memory.DataContainer<Potion> Potions = new Memory.DataContainer<Potion>();
	public readonly Memory.DataContainer<News> News = new Memory.DataContainer<News>();
	public readonly Memory.DataContainer<Region> Regions = new Memory.DataContainer<Region>();
	public readonly Memory.DataContainer<SpecialMove> SpecialMoves = new Memory.DataContainer<SpecialMove>();
	public readonly Memory.DataContainer<Cinematic> Cinematics = new Memory.DataContainer<Cinematic>();
	public readonly Memory.DataContainer<Level> Levels = new Memory.DataContainer<Level>();
	public readonly Memory.DataContainer<Tutorial> Tutorials = new Memory.DataContainer<Tutorial>();
	public readonly Memory.DataContainer<AssetPiece> Assets = new Memory.DataContainer<AssetPiece>();
	public readonly Memory.DataContainer<Product> Products = new Memory.DataContainer<Product>();
	public readonly Memory.DataContainer<TickerText> TickerTexts = new Memory.DataContainer<TickerText>();
	public readonly Memory.DataContainer<CardLevelClass> CardLevelClasses = new Memory.DataContainer<CardLevelClass>();
	public readonly Memory.DataContainer<EventCheckpoint> EventCheckpoints = new Memory.DataContainer<EventCheckpoint>();
	public readonly Memory.DataContainer<GameEvent> GameEvents = new Memory.DataContainer<GameEvent>();
	public readonly Memory.DataContainer<FinishedEventRewards> FinishedEventRewards = new Memory.DataContainer<FinishedEventRewards>();
	public readonly TokenController TokenController;
	
	public GameObject appBackground;
	public Vector2 deviceSize;
	
	///////////////////// facebook managed objects //////////////////
	private readonly Net.FacebookPictureService _facebookPictureService;
	public readonly FacebookPicManager facebookPicsSmall;
	public readonly FacebookPicManager facebookPicsLarge;
	//////////////////////////////////////////////////////////////////
	
	
	private ModelLocator() {
		TokenController = TokenController.Instance;
		// Both picture managers below share this single FacebookPictureService.
		_facebookPictureService = new Net.FacebookPictureService();
		facebookPicsSmall = new FacebookPicManager(20, Net.FacebookPictureService.SMALL, _facebookPictureService);
		facebookPicsLarge = new FacebookPicManager(2, Net.FacebookPictureService.LARGE, _facebookPictureService);
		// Builds the map that GetIndexSortElementMap reads, so it has to run during construction.
		CreateElementToSortMap();
	}
	
	public bool isTablet {
		get {
			// deviceSize starts at zero, so this is false until deviceSize is assigned.
			return deviceSize.y > 7f;
		}
	}
	
	public IMetricsPlugin metrics {
		get {
			// Read from NativeFactory on every access rather than cached.
			return NativeFactory.Instance.Metrics;
		}
	} 
	
	public void MetricEvent(string name, params object[] parameters) {
		Dictionary<string, string> dictionary = null;
		// Parameters alternate key and value, so ("level", 3, "won", true) becomes {level: "3",
		// won: "True"}. With no parameters the dictionary stays null. An odd count throws, a
		// repeated key keeps its last value, and a null element throws on ToString.
		if (parameters.Length > 0) {
			if (parameters.Length % 2 != 0) {
				throw new ArgumentException("La lista de parametros tiene que tener una cantidad par de objetos, ya que representan una \"key\" y un \"value\"!");
			}
			
			dictionary = new Dictionary<string, string>();
			for (int i = 0; i < parameters.Length; i += 2) {
				dictionary[parameters[i].ToString()] = parameters[i + 1].ToString();
			}
		}
		
		MetricEvent(name, dictionary);
	}
	
	public void MetricEvent(string name, Dictionary<string, string> parameters) {
		metrics.LogEvent(name, parameters);
	}
	
	public IFacebookPlugin FacebookPlugin {
		get {
			return NativeFactory.Instance.Facebook;
		}
	}
	
	public bool IsFacebookAppInstalled {
		get;
		set;
	}
	
	private int _totalSelectedCards = 0;
	public int TotalSelectedCards {
		get {
			return _totalSelectedCards;
		}
		set {
			_totalSelectedCards = value;
		}
	}
	
	public int ResurrectCost {
		get {
			// Parsed from localized text on every read; non-numeric text makes int.Parse throw
			// FormatException.
			return int.Parse(localizationManager.GetText("Resurrection", "cost"));
		}
	}
	
	public static ModelLocator instance {
		get {
			// Created on the first access and returned unchanged afterwards.
			return _instance ?? (_instance = new ModelLocator());
		}
	}
	
	Dictionary<string, int> _elementToSortMap;
	/// <summary>
	/// Fixed ranks 1 to 6, following the alphabetical order of the element names.
	/// </summary>
	void CreateElementToSortMap() {
		_elementToSortMap = new Dictionary<string, int>();
		_elementToSortMap["ELECTRO"] = 1;
		_elementToSortMap["ETHER"] = 2;
		_elementToSortMap["FIRE"] = 3;
		_elementToSortMap["LIFE"] = 4;
		_elementToSortMap["VOID"] = 5;
		_elementToSortMap["WATER"] = 6;
	}
	
	public int GetIndexSortElementMap(string value) {
		// The lookup is case-sensitive and throws KeyNotFoundException for any name outside the
		// six keys.
		return _elementToSortMap[value];
	}
	
	
	/// <summary>
	/// Delegate form of GenericNetworkErrorHandlerImpl, so it can be passed as an error callback.
	/// </summary>
	public readonly Action<AbstractRequest, Exception, object> GenericNetworkErrorHandler = GenericNetworkErrorHandlerImpl;
	
	
	public static void GenericNetworkErrorHandlerImpl(Net.AbstractRequest originalRequest, Exception exception, object parameters) {
		// The metric is logged for every failure, even when there is no request to retry.
		Commons.Metrics.LogEvent("error.popUpError");
		
		if (originalRequest == null) {
			return;
		}
		
		// Kept in static state so that RetryLastRequest, which the popups are given, can resend
		// it.
		_originalRequest = originalRequest.InternalRequestData;

		// The cast throws InvalidCastException if ModelService returns another implementation.
		LocalModelService modelService = (LocalModelService) ModelService.getInstance();
		Debug.Log("offline mode on [" + ModelService.OfflineModeOn + "]");
		Debug.LogException(exception);
		
		// After the data version has been parsed, the failure is shown as the connectionErrorDef
		// section with the request attached. Before that, the static init popup is used, told
		// whether local user game data exists.
		if (instance.InitService.dataVerWasParsed) {
			
			PopupLockScreen.GenericPopUpData popUpData = new PopupLockScreen.GenericPopUpData("NoConection", PopupLockScreen.PopUpType.NO_CONNECTION);
			popUpData.data = _originalRequest;
			
			instance.navigationManager.CloseCurrentLoader();
			instance.navigationManager.OpenSection(instance.connectionErrorDef, popUpData);
		}else{
			ShowInitErrorPopUp(modelService.ExistsUserGameData());
		}
		
		
		if (exception != null) {
			Debug.Log("exceptionMessage: " + exception.Message);
		}
	}

	public bool IsIphone {
		get {
			// IsIphone reflects only MockPlatformIsIOS; while it is null the answer is false.
			if (MockPlatformIsIOS != null ) {
				return MockPlatformIsIOS.Value;
			}
			return false;
		}
	}
	

	public bool? MockPlatformIsIOS = null;

	/// <summary>
	/// Last failed request; GenericNetworkErrorHandlerImpl sets it and RetryLastRequest clears it.
	/// </summary>
	private static AbstractRequest.RequestData _originalRequest;

	public static void RetryLastRequest() {
		if (_originalRequest == null) {
			throw new Exception("No hay ningun request fallido!");
		}
		
		Debug.Log("Retrying...");
		_originalRequest.Retry();
		// Cleared after retrying, so a second call with no new failure throws.
		_originalRequest = null;
	}
	
	public static void ShowInitErrorPopUp(bool canGoDojo) {
		ShowInitErrorPopUp( RetryLastRequest, canGoDojo);
	}

	/// <summary>
	/// True from OpenConectionPopUp until MarkConexionPopUpWasClosed; being static, it covers every
	/// caller.
	/// </summary>
	private static bool isOtherConexionPopUpIsOpen;
	/// <summary>
	/// Retry action for the next popup. Each ShowInitErrorPopUp call overwrites it, so a popup
	/// opened after a wait uses the latest action.
	/// </summary>
	private static Action waitingRetryingAction;

	public static void MarkConexionPopUpWasClosed() {
		isOtherConexionPopUpIsOpen = false;
	}

	public static void ShowInitErrorPopUp(Action retryAction, bool canGoDojo) {
		waitingRetryingAction = retryAction;
		if (isOtherConexionPopUpIsOpen) {

			// While a popup is open, this waits for the flag to clear instead of stacking a second
			// popup.
			MonoBehaviourUtils.WaitForCondition(() => 	!isOtherConexionPopUpIsOpen, CheckIfOtherConexionPopUpIsStillOpen, 1 / 60f);
			return;
		} else {
			OpenConectionPopUp();
		}
	
	}
	private static void OpenConectionPopUp() {
		// Set before instantiating, so calls made meanwhile wait.
		isOtherConexionPopUpIsOpen = true;
		GameObject popUpPrefab = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GenericPopup/PopupConetionStatic"));
		ConexionPopUp conexionPopUp = popUpPrefab.GetComponent<ConexionPopUp>();
		// The popup's second action quits the application.
		conexionPopUp.SetActions(waitingRetryingAction, Application.Quit);
		conexionPopUp.ForceUpdateTexts();
	}

	private static void CheckIfOtherConexionPopUpIsStillOpen() {
		// Rechecked because another waiting call may already have opened a popup and set the flag
		// again.
		if (!isOtherConexionPopUpIsOpen) {
			OpenConectionPopUp();
		} 
	}
	
	public void AddUserCardFromPortal(UserCard card) {
		_userCardsByPortal.Add(card);
		Debug.Log("AddUserCardFromPortal " + card.Id);
	}
	public bool HasUserCardByPortal(UserCard card) {
		foreach(UserCard c in _userCardsByPortal) {
			// Matches by Id, not by reference.
			if(c.Id == card.Id) {
				return true;
			}
		}
		return false;
	}
	
	public void RefreshUserCardFromPortal(UserCard card) {
		foreach(UserCard c in _userCardsByPortal) {
			if(c.Id == card.Id) {
				_userCardsByPortal.Remove(c);
				Debug.Log("RefreshUserCardFromPortal " + card.Id);
				// Leaving the loop right after Remove avoids the InvalidOperationException the
				// enumerator would throw on its next step. Only the first match is removed.
				break;
			}
		}
	}

	public SectionDefinition CreateSection(GameObject placeHolder, string id, string prefabPath) {
		return CreateSection(placeHolder, id, prefabPath, -1);
	}

	public SectionDefinition CreateSection(GameObject placeHolder, string id, string prefabPath, int layer) {
		return CreateSection(placeHolder, id, prefabPath, null, layer);
	}

	public SectionDefinition CreateSection(GameObject placeHolder, string id, string prefabPath, object parameters) {
		return CreateSection(placeHolder, id, prefabPath, parameters, -1);
	}
	
	public static string TryTrimText(string text, int limit) {
		if(text == null) {
			return "[null]";
		}
		// Example: ("abcdef", 4) gives "abcd...". Text at or under the limit is returned
		// unchanged.
		if(text.Length <= limit) {
			return text;
		}
		return text.Substring(0, limit) + "...";
	}
	
	public bool IsEnergyTokenFull() {
		
		string timeForNextToken = this.TokenController.GetTimeForNextToken();
		
		// Full only when the controller reports exactly "MAX"; any other text, null included,
		// means not full.
		if (timeForNextToken == "MAX") {
			return true;
		}
		
		return false;
	}
	
	public SectionDefinition CreateSection(GameObject placeHolder, string id, string prefabPath, object parameters, int layer) {
		// The navigation manager creates the section, which is then parented under placeHolder
		// with its local position reset to zero and its scale to one.
		SectionDefinition def = navigationManager.CreateSection(id, prefabPath, parameters);
		ISection section = def.Section;
		section.gameObject.transform.parent = placeHolder.transform;
		section.gameObject.transform.localPosition = Vector3.zero;
		section.gameObject.transform.localScale = Vector3.one;
		// Negative layers, such as the -1 the shorter overloads pass, leave the layers as they
		// are.
		if (layer >= 0) {
			ChangeLayer(section.gameObject, layer);
		}
		return def;
	}
	
	private void ChangeLayer(GameObject obj, int layer) {
		obj.layer = layer;
		// Visits children 0 to childCount - 1, and the recursion applies the layer to every
		// descendant.
		for (int i = -1; ++i < obj.transform.childCount;) {
			ChangeLayer(obj.transform.GetChild(i).gameObject, layer);
		}
	}
	
	public void ChangePicture(TextureManager textureManager, GameObject picLayer, string imageId) {
		ChangePicture(textureManager, picLayer, imageId, null);
	}
	
	public void ChangePicture(TextureManager textureManager, GameObject picLayer, string imageId, string path) {
		ChangePicture(textureManager, picLayer, imageId, path, "a");
	}
	
	public void ChangePicture(TextureManager textureManager, GameObject picLayer, string imageId, string path, string alphaSuffix) {
		// The alpha texture id is imageId plus alphaSuffix, "a" by default, so "hero" pairs with
		// "heroa"; both are loaded from the same path.
		ChangePicture(textureManager.GetTexture(imageId, path), textureManager.GetTexture(imageId + alphaSuffix, path), picLayer);
	}
	
	public void ChangePicture(GameObject picLayer, string imageId, string path) {
		ChangePicture(picLayer, imageId, path, "a");
	}
	
	public void ChangePicture(GameObject picLayer, string imageId, string path, string alphaSuffix) {
		// Same pairing as above, but the textures come from the bundle storage.
		ChangePicture(bundlesManager.storage.GetObject<Texture2D>(imageId, path), bundlesManager.storage.GetObject<Texture2D>(imageId + alphaSuffix, path), picLayer);
	}
	
	public void InvalidateCaches() {
		// Drops the friend and challenge caches held by the two APIs.
		this.FriendsAPI.InvalidateCache();
		this.ChallengeAPI.InvalidateChallengesCache();
	}
	
	public void ChangePicture(Texture2D rgb, Texture2D alpha, GameObject picLayer) {
		// rgb goes to the material's _MainTex property and alpha to _Mask.
		picLayer.renderer.material.SetTexture("_MainTex", rgb);
		picLayer.renderer.material.SetTexture("_Mask", alpha);
	}
	
	public GameObject GetLocationBackground(Location location) {
		return GetLocationBackground(location.BackgroundName);
	}
	
	public GameObject GetLocationBackground(string locationName) {
		// Backgrounds are GameObjects stored under the "Regions" path and looked up by name.
		return bundlesManager.storage.GetObject<GameObject>(locationName, "Regions");
	}
	
	private int _page;
	public int CurrentDataIndexScrollShopScreen {
		get {
			return _page;
		}
		set {
			_page = value;
		}
	}
	
	public void FBuserRemove() {
		// Sets the flag, clears and saves the user identity, then requests login data from the
		// server; the callback only logs.
		this.isCleanedFBUser = true;
		this.RemoveUserInfo();
		this.InitAPI.RetrieveLoginDataFromServer(delegate() {
			Debug.Log("Removing old user, creating new one.");
		});
	}
	
	public void RemoveUserInfo() {
		// Token and Id are nulled and saved before the local user data is removed.
		this.UserInfo.Token = null;
		this.UserInfo.Id = null;
		ModelService.getInstance().SavePersistentUserData(this.UserInfo);
		ModelService.getInstance().RemoveLocalUserData(null);
	}
	
	public GameObject InstantiateObj(string name, string path) {
		// Instantiates a copy of the stored prefab; the as cast yields null if the stored object
		// is not a GameObject.
		return UnityEngine.GameObject.Instantiate(bundlesManager.storage.GetObject<GameObject>(name, path)) as GameObject;
	}
	
	public Transform FindInChildren(Transform transform, string id) {
		// Depth-first search: each child's name is checked, then its subtree, before the next
		// sibling, and the starting transform itself is never matched. With children A (which
		// contains X) and X, searching "X" returns A's X.
		foreach (Transform child in transform) {
			if (child.name == id) {
				return child;
			} else {
				Transform childTransformFound = FindInChildren(child, id);
				if (childTransformFound != null) {
					return childTransformFound;
				}
			}
		}
		
		return null;
	}
	
	public void FindParticles(GameObject gameObj, List<ParticleSystem> list, bool recursive) {
		// Appends to the caller's list without clearing it; the object's own system comes before
		// its descendants'.
		if (gameObj.particleSystem != null) {
			list.Add(gameObj.particleSystem);
		}
		
		if(!recursive) return;
		
		foreach (Transform child in gameObj.transform) {
			FindParticles(child.gameObject, list, recursive);
		}
	}
	
	public List<Card> GetInitialTutorialMainCharacterPossibilities(){
		List<Card> mainCharactersCardId = new List<Card>();
		
		// Ids come comma-separated from the localized text and are trimmed, so "7, 9" yields
		// lookups for "7" and "9".
		string[] tutorialMainCharacterIds = localizationManager.GetText("Tutorial","tutorialMainCharacters").Split(',');
		foreach(string cardId in tutorialMainCharacterIds){
			mainCharactersCardId.Add(Cards.Get(cardId.Trim()));
		}
		
		return mainCharactersCardId;
	}
	
	/// <summary>
	/// Null until SelectTutorialMainCharacter runs, and null again after
	/// ResetTutorialMainCharactedSelectedCardId.
	/// </summary>
	private string tutorialMainCharactedSelectedCardId = null;
		public string GetTutorialMainCharactedSelectedCardId(){
		return tutorialMainCharactedSelectedCardId;
	}
	
	public void ResetTutorialMainCharactedSelectedCardId(){
		this.tutorialMainCharactedSelectedCardId = null;
	}
	
	public void SelectTutorialMainCharacter(string cardId){
		this.tutorialMainCharactedSelectedCardId = cardId;
	}
	
	public string TryLimitName(string name){
		return TryLimitName(name, NAME_LIMIT);
	}
	public string TryLimitName(string name, int limit){
		if (name == null) {
			return "null";
		}
		
		// A 20-character name with the default limit of 15 becomes its first 15 characters plus
		// "...". Null gives "null" rather than TryTrimText's "[null]".
		if (name.Length > limit){
			return name.Substring(0, limit) + "...";
		} else {
			return name;
		}
	}
	
	public Rect GetUVRect(tk2dSpriteDefinition sprite, Texture2D texture) {
		Rect biggestMarkedSquare;
		biggestMarkedSquare = new Rect();
		// uv[0] is taken as the minimum corner and uv[3] as the maximum. One texel is added to the
		// maximum, then all four values are scaled to pixels. For a 256-wide texture with uv[0].x
		// = 0.25 and uv[3].x = 0.5, xMin = 64 and xMax = (0.5 + 1/256) * 256 = 129.
		Vector2[] uv = sprite.uvs;
		biggestMarkedSquare.xMin = uv[0].x;
		biggestMarkedSquare.yMin = uv[0].y;
		biggestMarkedSquare.xMax = uv[3].x + 1f / texture.width;
		biggestMarkedSquare.yMax = uv[3].y + 1f / texture.height;
		biggestMarkedSquare.xMin = biggestMarkedSquare.xMin * texture.width;
		biggestMarkedSquare.yMin = biggestMarkedSquare.yMin * texture.height;
		biggestMarkedSquare.xMax = biggestMarkedSquare.xMax * texture.width;
		biggestMarkedSquare.yMax = biggestMarkedSquare.yMax * texture.height;
		return biggestMarkedSquare;
	}

	public string GetRankPosText(long rank) {

		// Positive ranks show as, for example, "#7"; zero or a negative rank shows "-".
		string rankPosText = rank > 0 ? "#" + rank : "-";
		return rankPosText;
	}
	
	
	public string GetAdColony(){
		return AdParams.GetAdUnit("adColony");
	}
	
	
	public void ShowTopAndBottomBar(ISection section) {
		ShowTopAndBottomBar(section, false);
	}
	
	public void ShowTopAndBottomBar(ISection section, bool mustShowAccountUpgrade) {
		// Both bars are shown and made interactive, then placed in Z relative to the section
		// before the account-upgrade element is switched.
		bottomHUD.SetActive(true);
		bottomHUD.SetInteractivity(true);
		topHUD.SetActive(true);
		topHUD.SetInteractivity(true);
		
		navigationManager.LocateInZ(topHUD, section);
		navigationManager.LocateInZ(bottomHUD, section);
		if (!mustShowAccountUpgrade) {
			topHUD.topBarComponent.DeActivateAccountUpgrade();
		} else {
			topHUD.topBarComponent.ReActivateUpgradeIfNeeded();
		}
	}
	
}
