/*
 * Shows the pre-battle popup for a location, with its wave sequence as a row of icons, the
 * player's current team as tiles and info panels, and header pieces that differ for event battles.
 * Initialize creates one team tile and one info displayer per placeholder. ReadingParameters turns
 * the incoming data into state (location, per-wave icon tables, boss flag, previous section), and
 * Opening uses that state to set headers, background colour, wave icons and cards. Continue stores
 * the team in the game data and moves to the cinematic or the in-game section, while Back returns
 * to the previous section with the same game data.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Commons;
using DorviLor;
using P31.ResponseCodes;
using UnityEngine;


public class PopupLocationWave : ScreenWithBack<PopUpLocationWaveScreenState>
{
	/// <summary>
	/// Wave icon sprite IDs paired with the wave types they map to in ReadingParameters; a wave's
	/// Type string must equal one of the TYPE values to get an icon table.
	/// </summary>
	public const string BATTLE_BOSS = "Battle_Boss";
    public const string BATTLE_LAST_WAVE = "Battle_Last_Wave";
    public const string BATTLE_NORMAL = "Battle_Normal";
    public const string TYPE_BOSS = "Boss";
    public const string TYPE_LAST_WAVE = "MiniBoss";
    public const string TYPE_NORMAL = "Normal";
    public const string BACKGROUND_IN_ID_WITH_BOSS = "Popup_Interior";
    public const string BACKGROUND_IN_ID_WITHOUT_BOSS = "Popup_Interior";
	public const string EVENT_PATH = "AssetsBundleEvents/PreBattleEvent";
    /// <summary>
    /// Background tints chosen by SetBG, the first when any wave is a boss and the second
    /// otherwise.
    /// </summary>
    UnityEngine.Color BACKGROUND_ID_WITH_BOSS = new Color32(64, 0, 0, 255);
    UnityEngine.Color BACKGROUND_ID_WITHOUT_BOSS = new Color32(48, 36, 28, 255);
	public GameObject normalHeader;
	public GameObject eventHeader;
	public GameObject imageHeader;
	public GameObject eventFooterPieces;
    public Button btnLeaderboard;
    public Button btnContinue;
    public GameObject layer;
    public GameObject iconWaveContainer;
    public tk2dSlicedSprite bg;
    /// <summary>
    /// Parallel arrays filled in Initialize with one entry per placeholder, where index i matches
    /// deck slot key i in FillCards.
    /// </summary>
    private SectionDefinition[] _infoDisplayersDefs;
    private UnitInfoDisplayer[] _infoDisplayers;
    public GameObject[] infoDisplayersPH;
    public GameObject[] charactersPH;
    private SectionDefinition[] _characterDisplayersDefs;
    private TeamTile[] _characterDisplayers;
    public GameObject wavesAnchor;
    /// <summary>
    /// Copied into each team tile's characterScale when the tiles are created, so later changes do
    /// not reach existing tiles.
    /// </summary>
    public float charactersScale = 1f;

    private UserInfo user
    {
        get { return ModelLocator.instance.UserInfo; }
    }

	public override void Reset()
	{
	}

	/// <summary>
	/// Goes back to the section stored by ReadingParameters, RegionMap by default, handing over the
	/// same game data.
	/// </summary>
	protected override void BackClicked()
	{
		GoToSection(stateData.prevSection, stateData.wavesData);
	}

    private void RefreshTexts()
    {
        ForceUpdateTexts();
    }

    private ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }

    /// <summary>
    /// The displayers must exist before SetInteractivity or Opening run, since both loop over the
    /// arrays built here.
    /// </summary>
    public override void Initialize()
	{
		base.Initialize ();
		CreateCharactersDisplayers();
		CreateInfoDisplayers();
	}


    private void CreateCharactersDisplayers()
    {
        _characterDisplayersDefs = new SectionDefinition[charactersPH.Length];
        _characterDisplayers = new TeamTile[_characterDisplayersDefs.Length];

        for (var i = 0; i < _characterDisplayersDefs.Length; i++)
        {
            // Each tile is created inside its placeholder on that placeholder's layer; selecting a
            // tile opens UnitsScreen to change the deck, and its clear-card action opens the card
            // detail popup.
            var section = loc.CreateSection(charactersPH[i], "TeamCharacter", "Prefabs/SinglePlayer/SelectUserCards/TeamTile", charactersPH[i].layer);
            TeamTile element = (TeamTile)section.Section;
            _characterDisplayersDefs[i] = section;
            _characterDisplayers[i] = element;
			element.characterScale = charactersScale;
            element.IsUseLongTap = true;
            element.onSelectClicked = ChangeDeck;
	        element.clearCardClicked = GoToCardDetail;
        }
    }

    private void CreateInfoDisplayers()
    {
        _infoDisplayersDefs = new SectionDefinition[infoDisplayersPH.Length];
        _infoDisplayers = new UnitInfoDisplayer[_infoDisplayersDefs.Length];

        for (var i = 0; i < _infoDisplayersDefs.Length; i++)
        {
            var section = loc.CreateSection(infoDisplayersPH[i], "UnitInfo", "Prefabs/SinglePlayer/Collection/UnitInfo", infoDisplayersPH[i].layer);
            UnitInfoDisplayer element = (UnitInfoDisplayer)section.Section;
            _infoDisplayersDefs[i] = section;
            _infoDisplayers[i] = element;
        }
    }

    /// <summary>
    /// Forwards the flag to every tile and info displayer so they take input only together with the
    /// screen.
    /// </summary>
    public override void SetInteractivity(bool enabled)
    {
        base.SetInteractivity(enabled);

        for (var i = 0; i < _characterDisplayers.Length; i++)
        {
            _characterDisplayers[i].SetInteractivity(enabled);
        }

        for (var i = 0; i < _infoDisplayers.Length; i++)
        {
            _infoDisplayers[i].SetInteractivity(enabled);
        }
    }

    private void ChangeDeck()
    {
        UnityEngine.Debug.Log("Change Card");
        ModelLocator.instance.navigationManager.OpenSection<UnitsScreen>(true);
    }
   
    private void GoToCardDetail(UserCard userCard)
    {
        UnityEngine.Debug.Log("Go To Card Detail");
        // Card details open with no callback and with the card marked as being in the team.
        ModelLocator.instance.navigationManager.OpenSection<CardDetailsPopUp>(delegate(CardDetailsPopUp cardDetailsPopUp)
        {
            cardDetailsPopUp.UserCard = userCard;
            cardDetailsPopUp.OnCallBack = null;
            cardDetailsPopUp.UserCardIsInTeam = true;
        });
    }

	
	/// <summary>
	/// Builds the three type-to-image tables, then for each location wave picks the table whose
	/// type equals the wave's Type string, leaving a null entry when none matches. For waves
	/// Normal, Normal, Boss this gives the Battle_Normal table twice, then Battle_Boss, and sets
	/// hasBoss to true.
	/// </summary>
	protected override void ReadingParameters(object parameters)
	{
		base.ReadingParameters(parameters);
		PopUpLocationWaveScreenData data = (PopUpLocationWaveScreenData)parameters;
		List<Hashtable> waveTypeList = new List<Hashtable>();
		waveTypeList.Add(GetHastable(BATTLE_NORMAL, TYPE_NORMAL));
		waveTypeList.Add(GetHastable(BATTLE_LAST_WAVE, TYPE_LAST_WAVE));
		waveTypeList.Add(GetHastable(BATTLE_BOSS, TYPE_BOSS));
		
		Location location = loc.Locations.Get(data.wavesData.locationId);
		
		bool hasBoss = false;
		List<Hashtable> wavesT = new List<Hashtable>();
		
		foreach (LocationWave wave in location.Waves)
		{
			wavesT.Add(GetHashtableByType(wave.Type.ToString(), waveTypeList));
			if(wave.Type.ToString() == TYPE_BOSS)
				hasBoss = true;
		}

		stateData.wavesData = data.wavesData;
		stateData.location = location;
		stateData.waves = wavesT;
		stateData.callback = data.callback;
		stateData.hasBoss = hasBoss;
		
		// Lookups keyed by the boss flag, where true maps to the boss values and false to the
		// others.
		Hashtable bgColor = new Hashtable();
		bgColor.Add(true, BACKGROUND_ID_WITH_BOSS);
		bgColor.Add(false, BACKGROUND_ID_WITHOUT_BOSS);
		
		Hashtable bgInColor = new Hashtable();
		bgInColor.Add(true, BACKGROUND_IN_ID_WITH_BOSS);
		bgInColor.Add(false, BACKGROUND_IN_ID_WITHOUT_BOSS);
		
		// An empty or null previous section falls back to RegionMap.
		stateData.prevSection = !string.IsNullOrEmpty(data.prevSection) ? data.prevSection : "RegionMap";
		stateData.BackGroundIdByBoss = bgColor;
		stateData.BackGroundInIdByBoss = bgInColor;
		stateData.isEventBattle = data.isEventBattle;
		stateData.gameEvent = data.gameEvent;
	}

	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);


        // Location is null until ReadingParameters has run, so the texts stay unset until then.
        if (stateData.location == null)
        {
            return;
        }
		
		target["energyToConsume"] = stateData.location.EnergyToConsume;
		target["locationName"] = stateData.location.Name;
		target["locationDescription"] = stateData.location.Description;

		// Event battles also get the event's name for the event header.
		if(stateData.isEventBattle)
		{
			target["userPosition"] = "45";
			target["eventTitle"] = stateData.gameEvent.Name;
		}
	}
	
	/// <summary>
	/// Linear search on the type key that returns the first match or null.
	/// </summary>
	private Hashtable GetHashtableByType(string type, List<Hashtable> list)
	{
		foreach(Hashtable item in list)
		{
			if(item["type"].ToString() == type)
			{
				return item;
			}
		}
		return null;
	}
	
	private Hashtable GetHastable(string image, string type)
	{
		Hashtable result = new Hashtable();
		result.Add("type", type);
		result.Add("imageId", image);
		return result;
	}
	
	protected override PopUpLocationWaveScreenState GetNewStateData()
	{
		return new PopUpLocationWaveScreenState();
	}
	
	protected override void RegisterButtons()
	{
		base.RegisterButtons();

        RegisterButton(btnContinue, Continue);
	}

    /// <summary>
    /// Deck slot keys are used as array indexes, so they must cover 0 to Count-1. Keys 0, 1, 2 fill
    /// a three-element array in slot order, while a key of 3 in a three-card team would throw.
    /// </summary>
    private UserCard[] GetPlayerCards()
    {
        var toReturn = new UserCard[loc.UserInfo.DeckCardTeam.Count];

        foreach (KeyValuePair<int, UserCard> userCard in loc.UserInfo.DeckCardTeam)
        {
            toReturn[userCard.Key] = userCard.Value;
        }

        return toReturn;
    }

	private void Continue()
	{
        // Informs the tutorial, stores the current team in the game data and reports the stage
        // start before navigating.
        loc.tutorialManager.ListenEvent("confirm");  
      
		stateData.wavesData.playerCards = GetPlayerCards();
        UnityEngine.Debug.Log("GO TO GAME");

        Reporting.StageStart(stateData.location);

	    if (!stateData.wavesData.IsGameEvent)
	    {
			// For non-event battles the pre-battle cinematic plays only on a location not yet won
			// and only when the location defines pre cinematics; otherwise the game starts
			// directly.
			stateData.wavesData.shouldPlayCinematic = !loc.UserInfo.WonLocations.Contains(stateData.location);
			stateData.wavesData.cinematicData = stateData.location.GetCinematicsForTime(CinematicTime.PRE);
			stateData.wavesData.cinematicTime = CinematicTime.PRE;
            
			if(stateData.wavesData.shouldPlayCinematic && stateData.wavesData.cinematicData != null)
				GoToSection("Cinematic", stateData.wavesData);
			else
				GoToSection("ingame", stateData.wavesData);
	    }
	    else
	    {
			GoToSection("ingame", stateData.wavesData);
	    }
    }

	/// <summary>
	/// Wraps a callback and its data into a parameterless action that invokes the callback with
	/// that data.
	/// </summary>
	private Action GetCallback(Action<SinglePlayerGameData> callback, SinglePlayerGameData sData)
	{
        return () =>
        {
            callback.Invoke(sData);
        };
	}
    /// <summary>
    /// Each step reads state set by ReadingParameters, so parameters must be read before opening,
    /// and the top HUD is hidden while the popup is open.
    /// </summary>
    protected override void Opening()
    {
        base.Opening();
       
        SetPreBattleState();
        SetBG();
        DrawWavesIcons();
        FillCards();

		ModelLocator.instance.topHUD.SetActive(false);	
    }

	void SetPreBattleState()
	{
		normalHeader.SetActive(!stateData.isEventBattle);
		eventHeader.SetActive(stateData.isEventBattle);

		eventFooterPieces.SetActive(stateData.isEventBattle);
	}

    /// <summary>
    /// Clears every displayer first so slots from an earlier team do not remain, then fills by deck
    /// slot key; a key beyond the number of placeholders is logged as an error and skipped for that
    /// displayer type.
    /// </summary>
    void FillCards()
    {
        int i = -1;

        while (++i < _infoDisplayers.Length)
        {
            _infoDisplayers[i].Clear();
        }

        i = -1;

        while (++i < _characterDisplayers.Length)
        {
            _characterDisplayers[i].Clear(false);
        }

        foreach (KeyValuePair<int, UserCard> keyValuePair in loc.UserInfo.DeckCardTeam)
        {
            if (keyValuePair.Key < _characterDisplayers.Length)
            {
                _characterDisplayers[keyValuePair.Key].Fill(keyValuePair.Value, false);
            }
            else
            {
                UnityEngine.Debug.LogError("No existe la posicion " + keyValuePair.Key + " para mostra la carta!");
            }

            if (keyValuePair.Key < _infoDisplayers.Length)
            {
                _infoDisplayers[keyValuePair.Key].Fill(keyValuePair.Value);
            }
            else
            {
                UnityEngine.Debug.LogError("No existe la posicion " + keyValuePair.Key + " para mostra la informacion de un carta!");
            }

        }
    }

    void SetBG()
    {
        bg.color = stateData.hasBoss ? BACKGROUND_ID_WITH_BOSS : BACKGROUND_ID_WITHOUT_BOSS;
    }

    /// <summary>
    /// Uses the hidden iconWaveContainer as a template. Its line is narrowed to 70% width for more
    /// than five waves and 90% for exactly five, then one clone per wave is placed one line width
    /// apart and centred on layer. Each clone is parented to layer, keeps a connector line unless
    /// it is the last, and shows the wave's imageId as its sprite.
    /// </summary>
    void DrawWavesIcons()
    {
        iconWaveContainer.SetActive(true);

        Transform referenceLine = iconWaveContainer.transform.FindChild("line");

        if(stateData.waves.Count > 5)
        {
            referenceLine.localScale = new UnityEngine.Vector3(referenceLine.localScale.x*0.7f, referenceLine.localScale.y, referenceLine.localScale.z);
        }
        else if (stateData.waves.Count > 4)
        {
            referenceLine.localScale = new UnityEngine.Vector3(referenceLine.localScale.x * 0.9f, referenceLine.localScale.y, referenceLine.localScale.z);
        }
        
        // halfWaves is (count - 1) / 2 line widths, so 5 waves give 2, and with line width w the
        // first icon sits at layer.x - 2w and the fifth at layer.x + 2w.
        float halfWaves = stateData.waves.Count > 0 ? (((float)stateData.waves.Count - 1f) / 2) : 0f;

        float halfSizeOfReferenceLine = referenceLine.renderer.bounds.size.x*halfWaves;
        UnityEngine.Vector3 origin = new UnityEngine.Vector3(layer.transform.position.x - halfSizeOfReferenceLine, layer.transform.position.y, layer.transform.position.z);
        // A single wave gives a zero offset, so the template line is hidden.
        if(halfSizeOfReferenceLine <= 0)
        {
            referenceLine.gameObject.SetActive(false);
        }
        List<GameObject> container = new List<GameObject>();
        for (int i = 0; i < stateData.waves.Count; i++)
        {
            Hashtable wave = stateData.waves[i];
            GameObject wavesContainer = (GameObject)UnityEngine.Object.Instantiate(iconWaveContainer);
            wavesContainer.gameObject.SetActive(true);

            float x = origin.x + (referenceLine.renderer.bounds.size.x * i);
            float y = origin.y;
            float z = origin.z;

            wavesContainer.transform.position = new UnityEngine.Vector3(x, y, z);
            wavesContainer.transform.parent = layer.transform;

            Transform line = wavesContainer.transform.FindChild("line");
            if (i < stateData.waves.Count - 1)
            {
                line.gameObject.SetActive(true);
            }
            else
            {
                line.gameObject.SetActive(false);
            }

            Transform icon = wavesContainer.transform.FindChild("iconWave");
            tk2dSprite iconWave = icon.gameObject.GetComponent<tk2dSprite>();
            iconWave.SetSprite(wave["imageId"].ToString());
            container.Add(wavesContainer.transform.gameObject);
        }
        iconWaveContainer.SetActive(false);

        // After layout the whole row is shifted so the last icon lands on wavesAnchor with spacing
        // kept. With icons at x = -1, 0, 1 and the anchor at 4, the offset is 3 and they end at 2,
        // 3 and 4.
        Vector3 lastWavePositionTemp = wavesAnchor.transform.position;
        Vector3 wavePositionDif = lastWavePositionTemp - container[container.Count-1].transform.position;
        for (int i = container.Count - 1; i > -1;i-- )
        {
            if (i == container.Count - 1)
            {
                container[i].transform.position = lastWavePositionTemp;
            }
            else
            {
                container[i].transform.position = container[i].transform.position + wavePositionDif;
            }
        }
    }
}

/// <summary>
/// Input passed when opening the popup, which ReadingParameters copies into
/// PopUpLocationWaveScreenState.
/// </summary>
public class PopUpLocationWaveScreenData
{
	public SinglePlayerGameData wavesData;
	public Action<SinglePlayerGameData> callback;
	public bool isEventBattle;
	public GameEvent gameEvent;
	public string prevSection;
}

/// <summary>
/// Per-opening state, where waves holds one type and imageId table per location wave in wave order.
/// </summary>
public class PopUpLocationWaveScreenState
{
	public SinglePlayerGameData wavesData;
	public Location location;
	public string prevSection;
	public List<Hashtable> waves;
	public bool hasBoss;
	public bool isEventBattle;
	public GameEvent gameEvent;
	public Hashtable BackGroundIdByBoss;
	public Hashtable BackGroundInIdByBoss;
	public Action<SinglePlayerGameData> callback;
}
