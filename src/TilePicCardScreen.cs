/*
 * Card tile that shows a card's picture, its element frame and either one attribute line or a row
 * of rarity icons, and reports clicks through the select and deselect callbacks. Initialize must
 * run before filling, since it creates the attribute dictionaries and grabs the picture mesh. Fill
 * rebuilds the attribute texts and resets visuals only when the card changes. It then picks the
 * info line or the rarity icons by the current sort, applies the selection or defender look, and
 * tints deck cards last. Clear destroys tinted copies and rarity icons and leaves the tile empty
 * and disabled.
 */
using DorviLor;
using UnityEngine;
using System.Collections.Generic;

using System;

public class TilePicCardScreen : TileBase<TilePicCardScreenState>
{
	public const string PIC_PATH = "UI/Pics";
	public const string SCREEN_ID = "TilePicCard";
	public const string PREFAB_PATH = "Prefabs/SinglePlayer/SelectUserCards/TilePicCard";

	public Color tintColor;
	public bool tint;

    private bool _isDeckCard = false;

	public tk2dSprite frame;
	public GameObject frameTemp;
	public tk2dSprite selectedIcon;
	public GameObject defenderIcon;
	public GameObject defenderIconTemp;

	public GameObject picLayerTemp;
    public GameObject normal;
    public GameObject empty;

	public GameObject rarityIcon;
	public GameObject rarityLayer;

	public Vector3 rewardInfoOffset = new Vector3(0, -50, 0);
	public GameObject txtInfo;

	public DorviLor.Button btnSelect;
    public DorviLor.Button btnEmpty;
	public AudioClip selectSound;
	public AudioClip deselectSound;

	public enum SpecialTiles
    {
        MoreCards
    }

	public class SpecialTileInfo
    {
		public readonly SpecialTiles type;

		public SpecialTileInfo(SpecialTiles type){
			this.type = type;
		}
    }

	public AudioClip fullDeckSound;

	/// <summary>
	/// All three overloads end in the string form, which prefixes the card's assets id to build the
	/// picture name looked up under PIC_PATH.
	/// </summary>
	public static string GetPicName(UserCard card)
	{
		return GetPicName(card.Card);
	}

	public static string GetPicName(Card card)
	{
		return GetPicName(card.AssetsId);
	}

	public static string GetPicName(string cardId)
	{
		return "Character_pic_" + cardId;
	}

	public Action <TilePicCardScreen> selectCardClicked;
	public Action <TilePicCardScreen> deselectCardClicked;

	public UserCard cardData { get { return stateData.card; } }
	public bool isSelected { get { return stateData.isSelected; } }

	public GameObject[] objectToHide;

	private Mesh _mesh;

	public override void Reset()
	{
	}

	private bool _isDefender = false;

	public override void Initialize()
	{
		base.Initialize ();
		_attibuteFlagMap = new Dictionary<string, bool> ();
		_attributeTextsByName = new Dictionary<string, string> ();
		// _mesh is the picture layer's own mesh, which ChangePicTint recolours.
		_mesh = picLayer.GetComponent<MeshFilter> ().mesh;
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons ();
		RegisterButton(btnSelect, CardClicked);
        // Both the card button and the empty-slot button lead to the same click handler.
        RegisterButton(btnEmpty, CardClicked);
    }

	private Dictionary<string, bool> _attibuteFlagMap;
	private Dictionary<string, string> _attributeTextsByName;
	private string _currentSort;

	public void ActiveOnlyOneAttributeByType(string type)
	{
        // Leaves exactly one flag set, so GetInfoByType shows that attribute; the value Rarity
        // also makes Fill draw rarity icons instead of text.
        _currentSort = type;
		_attibuteFlagMap.Clear();
		_attibuteFlagMap.Add(type, true);
	}

	protected override TilePicCardScreenState GetNewStateData ()
	{
		return new TilePicCardScreenState (); 
	}

    void Update()
    {
        CheckSelectButtonState();
    }

    void CheckSelectButtonState()
    {
        if(btnSelect != null && stateData != null)
        {
            if (!stateData.isSelected)
            {
                // While unselected in deck or fusion selection, the click sound switches to
                // fullDeckSound once five or more cards are selected in total; for example, 4
                // gives selectSound and 5 gives fullDeckSound.
                if (stateData.isDefensorSelection || stateData.isFusion)
                {
                    bool isFullDeck = ModelLocator.instance.TotalSelectedCards >= 5;
                    btnSelect.soundClick = isFullDeck ? fullDeckSound : selectSound;

                }
            }
        }
    }

    public void ShowEmpty()
    {
        normal.SetActive(false);
        empty.SetActive(!normal.activeSelf);
    }

	/// <summary>
	/// Leaderboard entries are display-only: both buttons are hidden and stateData is not touched.
	/// </summary>
	public void FillLeaderboard(Card card)
	{
		btnSelect.gameObject.SetActive (false);
        btnEmpty.gameObject.SetActive(false);
        normal.SetActive(true);
        empty.SetActive(!normal.activeSelf);
		ChangeCardPic (card);

		SetObjectVisibility(picLayer, true);
		SetObjectVisibility(frame, true);
		SetObjectVisibility(defenderIcon, false);
		SetObjectVisibility(txtInfo, false);
		SetObjectVisibility (rarityLayer, false);

		SetObjectVisibility (defenderIcon, false);

		string cardEle = card.Element.ToLower ();
		SetFrame (cardEle);

		ForceUpdateTexts();
	}

    public void FillReward(Card card, int amount)
    {
        normal.SetActive(true);
        empty.SetActive(!normal.activeSelf);

        Debug.Log("Reward text: " + string.Format(loc.localizationManager.GetText(Id, "Reward"), amount));

        stateData.isReward = true;
        // isReward makes later GetInfoByType calls return rewardInfo rather than attribute texts;
        // the formatted reward text itself goes into info for the info label.
        stateData.info = string.Format(loc.localizationManager.GetText(Id, "Reward"), amount);

        ChangeCardPic(card);


        SetObjectVisibility(picLayer, true);
        SetObjectVisibility(frame, true);
        SetObjectVisibility(defenderIcon, false);

        string cardEle = card.Element.ToLower();
        SetFrame(cardEle);

        SetRaretyIcons(card.Rarity);

        SetObjectVisibility(txtInfo, true);

        // The offset is added to the label's current local position.
        txtInfo.transform.localPosition += rewardInfoOffset;

        ForceUpdateTexts();
       
    }

	public void Fill(UserCard data, bool isSelected, bool isDefender, bool isDeckSelection, bool isFusion)
	{
		Fill (data, isSelected, isDefender, isDeckSelection, isFusion, false);
	}

	public void Fill(UserCard data, bool isSelected, bool isDefender, bool isDeckSelection, bool isFusion, bool showMax)
	{
        normal.SetActive(true);
        empty.SetActive(!normal.activeSelf);

        stateData.isFusion = isFusion;

		string aUpLevel = data.Level.ToString();
		// With showMax, level 3 of a card whose MaxLevel is 10 gives 3/10.
		if (showMax)
			aUpLevel = aUpLevel + "/" + data.Card.MaxLevel;

		// The Acquired, Class and Level texts all receive the level string. Every text is rebuilt
		// on each call, so a card that is already stored still gets its current stats.
		_attributeTextsByName["Acquired"] = string.Format(loc.localizationManager.GetText(Id, "Acquired"), aUpLevel);
		_attributeTextsByName["Class"] = string.Format(loc.localizationManager.GetText(Id, "Class"), aUpLevel);
		_attributeTextsByName["Level"] = string.Format(loc.localizationManager.GetText(Id, "Level"), aUpLevel);
		_attributeTextsByName["Attack"] = string.Format(loc.localizationManager.GetText(Id, "Attack"), data.Attack);
		_attributeTextsByName["Damage"] = string.Format(loc.localizationManager.GetText(Id, "Damage"), data.Damage);
		_attributeTextsByName["Defense"] = string.Format(loc.localizationManager.GetText(Id, "Defense"), data.Defense);
		_attributeTextsByName["Power"] = string.Format(loc.localizationManager.GetText(Id, "Power"), data.Power);
		_attributeTextsByName["Quality"] = string.Format(loc.localizationManager.GetText(Id, "Quality"), data.Quality);
		_attributeTextsByName["HitPoints"] = string.Format(loc.localizationManager.GetText(Id, "HitPoints"), data.HitPoints);

		// Picture, frame, defender flag and deck membership are reset only when a different card
		// is passed; refills of the same card keep them.
		if (stateData.card != data)
		{
            Clear();

            // Deck membership is what lets SetDeckCardStates tint this card.
            _isDeckCard = loc.UserInfo.DeckCardTeam.ContainsValue(data);

            _isDefender = isDefender;

			stateData.card = data;
			stateData.isDefensorSelection = isDeckSelection;

			ChangeCardPic (data);


			SetObjectVisibility (txtInfo, true);
            SetObjectVisibility(rarityLayer, false);
            SetObjectVisibility(picLayer, true);
			SetObjectVisibility(frame, true);
			SetObjectVisibility(defenderIcon, isDefender);


			string cardEle = stateData.card.Card.Element.ToLower ();
			SetFrame (cardEle);


		}
		// The Rarity sort swaps the text line for rarity icons; any other sort shows the attribute
		// chosen by GetInfoByType.
		if (_currentSort == "Rarity") {

            SetRaretyIcons (data.Card.Rarity);

		} else {
			stateData.info = GetInfoByType ();
			SetObjectVisibility (txtInfo, true);
			SetObjectVisibility (rarityLayer, false);
		}         


		// Reapplied after the sort branch so that a refill of the same card still shows the stored
		// defender flag.
		SetObjectVisibility(defenderIcon, _isDefender);

		stateData.isSelected = isSelected;
		if (stateData.isSelected)
			ShowSelected ();
		else if (_isDefender) 
		{
			// An unselected defender keeps its defender icon and gets an enabled button with the
			// select sound, without going through ShowNormal.
			btnSelect.soundClick = selectSound;
            btnSelect.buttonEnabled = true;
        }
		else
			ShowNormal ();

        // Runs after the selection looks so that a tinted deck card ends with its button disabled
        // and its defender icon active.
        SetDeckCardStates();

        ForceUpdateTexts ();

	}

    void SetDeckCardStates()
    {
        if (CheckTintAndDeck())
        {
                   

            // Copies from an earlier call are destroyed first, so at most one tinted frame copy
            // and one tinted picture copy exist.
            Destroy (frameTemp);
            Destroy (picLayerTemp);
            Color color = tintColor; 

            frame.gameObject.SetActive(false);
            // The originals stay hidden while tinted clones take their place under the same parent
            // and position, so the source frame and mesh keep their own colours.
            frameTemp = (GameObject)Instantiate(frame.gameObject);
            frameTemp.transform.parent = frame.gameObject.transform.parent;
            frameTemp.transform.position = frame.gameObject.transform.position;
            frameTemp.SetActive(true);
            frameTemp.GetComponent<tk2dSprite>().color = color;



            picLayer.SetActive(false);
            picLayerTemp = (GameObject)Instantiate(picLayer);
            picLayerTemp.transform.parent = picLayer.transform.parent;
            picLayerTemp.transform.position = picLayer.transform.position;
            picLayerTemp.SetActive(true);
			Mesh mesh = picLayerTemp.GetComponent<MeshFilter>().mesh;

            Color32[] colors = new Color32[mesh.vertexCount];
			for (int i = 0; i < colors.Length; i++)
			{
					colors[i] = color;
			}
			mesh.colors32 = colors;

			defenderIcon.SetActive(true);

			btnSelect.buttonEnabled = false;


        }
    }

    bool CheckTintAndDeck()
    {
        return tint && _isDeckCard;
    }

	bool HasToSetRarity()
	{
		// Returns false as soon as a deck team card has this card's Id, and true otherwise,
		// including for an empty team.
		foreach (var pair in loc.UserInfo.DeckCardTeam)
		{
			if(stateData.card.Id == pair.Value.Id)
			{
				return false;
			}
		}

		return true;
	}
	                   

    void SetRaretyIcons(Rarity rarity)
	{
        ClearRarityLayer();

		SetObjectVisibility (txtInfo, false);
		SetObjectVisibility (rarityLayer, true);

		float distRatio = 0f;

		// Worked example: a weight of 2 gives 3 icons and halfTotal 1. With icon width w, the
		// first icon starts at the layer's x minus w, so the icons sit at -w, 0 and +w, centred on
		// the layer.
		var total = rarity.GetWeight() + 1;

		// If weight plus one is not positive, halfTotal is 0 and the loop adds no icons.
		var halfTotal = total > 0 ? (total-1) / 2f : 0f;

		// The template is shown only while its width is read, then hidden so that only the clones
		// appear.
		SetObjectVisibility (rarityIcon, true);

		var totalDist = rarityIcon.renderer.bounds.size.x * halfTotal;

		var dist = 0f;
		var rarityLayerInitialPosition = new Vector3(rarityLayer.transform.position.x - totalDist, rarityLayer.transform.position.y, rarityLayer.transform.position.z);

		SetObjectVisibility (rarityIcon, false);

		for (var i = 0; i < total; i ++) {
			var newIcon = (GameObject)Instantiate (rarityIcon);
			SetObjectVisibility (newIcon, true);

            dist = newIcon.transform.renderer.bounds.size.x + distRatio;
			dist *= i;
	       	var rarityIconPositionX = rarityLayerInitialPosition.x + dist;
				var rarityIconPositionY = rarityLayerInitialPosition.y;
				var rarityIconPositionZ = rarityLayerInitialPosition.z;
		
			newIcon.transform.position = new Vector3(rarityIconPositionX, rarityIconPositionY, rarityIconPositionZ);
			// Setting the parent after positioning keeps the world position just set;
			// ClearRarityLayer later removes these clones.
			newIcon.transform.parent = rarityLayer.transform;
		}
	}

	string GetInfoByType()
    {
        // Order: the reward text first, then the first flagged attribute that has a text, else
        // Level. A flag such as Rarity has no text entry, so it falls back to Level.
        if (stateData.isReward)
        {
            return stateData.rewardInfo;
        }

		foreach (KeyValuePair<string, bool> attribute in _attibuteFlagMap) 
		{
			if(attribute.Value && _attributeTextsByName.ContainsKey(attribute.Key))
				return _attributeTextsByName[attribute.Key];
		}
		return _attributeTextsByName ["Level"];
	}

    public void ShowNormal()
    {
		// The defender icon shows only outside deck selection.
		SetObjectVisibility (defenderIcon, !stateData.isDefensorSelection && _isDefender);
		SetObjectVisibility (selectedIcon, false);
		btnSelect.soundClick = selectSound;
		stateData.isSelected = false;
		btnSelect.buttonEnabled = true;
		stateData.updateTimer = false;
    }

	private void ChangePicTint(Color color)
	{
		// Writes one colour to every vertex of the picture mesh taken in Initialize.
		Color32[] colors = new Color32[_mesh.vertexCount];
		for (int i = 0; i < colors.Length; i++){
			colors[i] = color;
		}
		_mesh.colors32 = colors;
	}

    public void ShowSelected()
    {
        stateData.isSelected = true;
        btnSelect.soundClick = deselectSound;
        SetObjectVisibility(selectedIcon, true);
        SetObjectVisibility(defenderIcon, false);
        btnSelect.buttonEnabled = true;
    }

    public override void Clear()
    {
        // Destroys the tinted copies from SetDeckCardStates and forgets the card, so the next Fill
        // treats any card as new.
        Destroy(frameTemp);
        Destroy(defenderIconTemp);
        Destroy(picLayerTemp);
        
        stateData.isSelected = false;
        stateData.info = string.Empty;
        stateData.card = null;
        stateData.updateTimer = false;

        btnSelect.buttonEnabled = false;

		

		SetObjectVisibility(picLayer, false);
		SetObjectVisibility(frame, false);
		SetObjectVisibility(selectedIcon, false);

		SetObjectVisibility(rarityLayer, true);
		SetObjectVisibility(txtInfo, false);

		ClearRarityLayer();
    }

	void ClearRarityLayer()
	{
		if(rarityLayer != null)
		{
			SetObjectVisibility(rarityLayer, false);
			// Destroy takes effect at the end of the frame, so childCount stays fixed during the
			// loop and each icon is visited.
			for(var i = 0; i < rarityLayer.transform.childCount; i++)
			{
				var icon = rarityLayer.transform.GetChild(i);
				if(icon != null && icon.gameObject != null)
				{
					Destroy(icon.gameObject); 
				} 
			}
		}
	}


	void SetFrame(string elementName)
	{
		// Frame sprites are named Character_ plus the lowercased element.
		frame.SetSprite ("Character_" + elementName);
	}

    void ChangeCardPic(UserCard card)
    {
        ChangeCardPic(card.Card);
    }
    
    void ChangeCardPic(Card card)
    {
        ChangePic(GetPicName(card), PIC_PATH);
    }

    void CardClicked()
    {

		
        // Selecting only raises selectCardClicked and leaves the selected look to the listener.
        // Deselecting first resets the look with ShowNormal and then raises deselectCardClicked.
        if (!stateData.isSelected)
        {

			if(selectCardClicked != null)
            	selectCardClicked(this);

        }
        else
        {

            ShowNormal();
            if (deselectCardClicked != null)
                deselectCardClicked(this);
        }
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        target["info"] = stateData.info;
    }

    /// <summary>
    /// Lets other objects show a card picture using the same name and path rules as this tile.
    /// </summary>
    public static void ChangePicture(GameObject imgCard, Card card)
    {
        ModelLocator.instance.ChangePicture(imgCard, GetPicName(card), PIC_PATH);
    }
}

public class TilePicCardScreenState
{
    public bool isReward;
    public UserCard card;
    public bool updateTimer;
    public bool isDefensorSelection;
    public bool isSelected;
    public bool isFusion;
    public PopupPicCardScreenState popupState;
    public string info = string.Empty;
    public string rewardInfo = string.Empty;
}
