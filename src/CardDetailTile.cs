/*
 * Shows one card in detail and hosts that view in popups. CardDetailTile takes a Card or UserCard
 * and loads its pictures through its own TextureManager. It also sets the rarity frame, the rarity
 * icons, the element sprite and the special-move text, then hands named values to the dynamic
 * texts in FillDynamicTextsParameters. PopUpCardDetailScreen reads its parameters into
 * PopUpCardDetailScreenState, creates a CardDetailTile section in Initialize, fills it in Opening
 * and starts the evolution animation in GoOnState when evolution data was passed. Its select and
 * deselect buttons add the card to or remove it from the battle data lists. PopUpCurrency copies a
 * quantity and a currency string into its texts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class CardDetailTile : ScreenBase<CardDetailTile.ScreenState>
{
	/// <summary>
	/// Data read by the text filling. Fill(UserCard, bool) sets userCard, and Fill(Card, bool) sets
	/// card, className and elementName.
	/// </summary>
	public class ScreenState
	{
		public UserCard userCard;
		public Card card;
		public string className = string.Empty;
		public string elementName = string.Empty;
	}

	/// <summary>
	/// Passed as the first argument of the TextureManager constructor in Initialize.
	/// </summary>
	private const int PREVIEW_BUFFER = 8;

	/// <summary>
	/// Each key has two roles: it names a value in the dynamic text dictionary, and GetAttribute
	/// matches it against AttributeLevelUpDisplayer names. Every key must therefore match one
	/// displayer in attributes, or the evolution code throws.
	/// </summary>
	private const string ATTRIBUTE_LEVEL = "level";
	private const string ATTRIBUTE_ATT   = "attack";
	private const string ATTRIBUTE_DEF   = "defence";
	private const string ATTRIBUTE_POW   = "power";
	private const string ATTRIBUTE_DMG   = "damage";
	private const string ATTRIBUTE_SPD   = "speed";
	private const string ATTRIBUTE_HP    = "hp";
	
	/// <summary>
	/// DETAIL_PATH is the folder for character pictures. PopUpCardDetailScreen uses PREFAB_PATH to
	/// create the tile section.
	/// </summary>
	public const string DETAIL_PATH = "UI/Details";
	public const string PREFAB_PATH = "Prefabs/SinglePlayer/CarDetail/CardDetailTile";

	private const string REGION_PATH = "CardsRegionBacks";

	/// <summary>
	/// Joined with a card's AssetsId, so AssetsId "42" gives "CharDetail_42".
	/// </summary>
	private const string CHARACTER_IMG_PREFIX = "CharDetail_";

	/// <summary>
	/// The element sprite is this prefix plus the lower-cased element, so "Fire" gives
	/// "Element_fire". The rarity sprite is RARITY_SPRITE_ID plus the enum name, for example
	/// "Rarity_RARE".
	/// </summary>
	public const string ELEMENT_SPRITE_ID = "Element_";
	public const string RARITY_SPRITE_ID  = "Rarity_";

	private CardDetailComponent _cardDetailComponent;
	/// <summary>
	/// When true, the texts use the user card's stats and Fill(Card, bool) formats the move text
	/// from stateData.userCard. FillDynamicTextsParameters clears it after each use.
	/// </summary>
	private bool                _enterFromUserCard;
	private bool                _enterFromCard;

	public GameObject Content;
	public GameObject Frames;
	public RalvoNo.ComponentHolder CardDetailComponentHolder;

	/// <summary>
	/// Matched by index with _coolDownTextsColor. SetCoolDownFilter reads both lists with the same
	/// index, so the color list needs at least as many entries as this list.
	/// </summary>
	public List<tk2dTextMesh> coolDownTexts;
	private List<TextColor> _coolDownTextsColor;

	public List<Material> coolDownMaterials;

	public List<GameObject> dynamicCoolDownMaterials;
	public HSVColor normalState;
	public HSVColor coolDownState;
	public GameObject selectedImage;
	public GameObject characterDisplayer;
	public GameObject regionDisplayer;
	public GameObject shieldDisplayer;
	public GameObject bannerDisplayer;

	public tk2dSprite RarityImageTitle;
	public tk2dSprite elementIcon;
	public GameObject frameCommon;
	public GameObject frameUncommon;
	public GameObject frameRare;
	public GameObject frameUltraRare;
	public GameObject frameSuperRare;

	public MeshRenderer frameCommonRenderer;
	public MeshRenderer frameUncommonRenderer;
	public MeshRenderer frameRareRenderer;
	public MeshRenderer frameUltraRareRenderer;
	public MeshRenderer frameSuperRareRenderer;

	public HSVColor frameCommonState;
	public HSVColor frameUncommonState;
	public HSVColor frameRareState;
	public HSVColor frameUltraRareState;
	public HSVColor frameSuperRareState;

	public GameObject rarityIcon;

	public GameObject rarityLayer;
	
	public GameObject iconDefender;

	public Color colorCommon;
	public Color colorUncommon;
	public Color colorRare;
	public Color colorEvolve;

	/// <summary>
	/// DoAttributeAnim animates these in array order, and GetAttribute finds them by name.
	/// </summary>
	public AttributeLevelUpDisplayer[] attributes;

	public bool hasToShowParticleAnimation
	{
		get { return _hasToShowParticleAnimation; }
		set { _hasToShowParticleAnimation = value; }
	}

	public GameObject txtNormalInfo;
	public GameObject txtEvolutionInfo;

	public GameObject ContainerParticlesAnimation;
	public GameObject ParentContainerParticlesAnimation;
	public Button btnClickParticlesAnimation;

	public Button btnTabsToggler;

	public GameObject[] statsTabs;

	private GameObject _ContainerParticlesAnimationClone;

	/// <summary>
	/// Gives the same name as the Card overload: the prefix plus the card's AssetsId.
	/// </summary>
	public static string GetCharacterImageName(UserCard card)
	{
		return GetCharacterImageName(card.Card);
	}

	public static string GetCharacterImageName(Card card)
	{
		return CHARACTER_IMG_PREFIX + card.AssetsId;
	}

	public static string GetCharacterImageName(string cardAssetsId)
	{
		return CHARACTER_IMG_PREFIX + cardAssetsId;
	}
	/// <summary>
	/// Holds the pictures that Fill loads. It is created in Initialize and released in Dispose, so
	/// Fill must run between those two calls.
	/// </summary>
	private TextureManager _textureManager;
	protected ModelLocator loc { get { return ModelLocator.instance; } }

	private Dictionary<Rarity, Action<Rarity>> _RarityMapViewAction; 

	private Dictionary<Rarity, GameObject> _RarityMapView; 

	private bool _hasToShowParticleAnimation;

	public bool hasToShowRarityTitle
	{
		get { return _hasToShowRarityTitle; }
		set { _hasToShowRarityTitle = value; }
	}

	private bool _hasToShowRarityTitle;

	private bool _doingEvolutionAnim;

	public bool isSelected
	{
		get
		{
			return selectedImage.activeSelf;
		}
		set
		{
			selectedImage.SetActive(value);
		}
	}

	public override void Initialize()
	{
		// Created before base.Initialize so that it already exists for anything the base setup
		// triggers.
		_textureManager = new TextureManager(PREVIEW_BUFFER, loc.bundlesManager.storage, false);
		
		base.Initialize();
	}

	/// <summary>
	/// Walks the tabs from last to first and activates tab i (i &gt; 0) only when tab i-1 is
	/// active. It activates tab 0 only when no later tab ended up active. With three tabs and tab 0
	/// active, the result is tab 1 active. With tab 2 active, every check fails and tab 0 turns on,
	/// so the active tab moves forward by one and wraps around.
	/// </summary>
	private void ToggleStatsTabs()
	{
		bool hasActive = false;
		
		int i = statsTabs.Length;
		
		while(--i >= 0)
		{
			statsTabs[i].SetActive(
			    i > 0 && statsTabs[i-1].activeSelf || i == 0 && !hasActive);

			if(!hasActive)
			{
				hasActive = statsTabs[i].activeSelf;
			}
		}
	}

	/// <summary>
	/// Maps each rarity to its view method and its frame object. ActiveOnlyTheType reads
	/// _RarityMapView, so this must run before any rarity view method.
	/// </summary>
	private void InitializedRarityMapView()
	{
		_RarityMapViewAction = new Dictionary<Rarity, Action<Rarity>>();
		_RarityMapViewAction[Rarity.COMMON]     = RarityCommonView;
		_RarityMapViewAction[Rarity.RARE]       = RarityRareView;
		_RarityMapViewAction[Rarity.SUPER_RARE] = RaritySuperRareView;
		_RarityMapViewAction[Rarity.ULTRA_RARE] = RarityUltraRareView;
		_RarityMapViewAction[Rarity.UNCOMMON]   = RarityUncommonView;

		_RarityMapView = new Dictionary<Rarity, GameObject>();
		_RarityMapView[Rarity.COMMON]     = frameCommon;
		_RarityMapView[Rarity.RARE]       = frameRare;
		_RarityMapView[Rarity.SUPER_RARE] = frameSuperRare;
		_RarityMapView[Rarity.ULTRA_RARE] = frameUltraRare;
		_RarityMapView[Rarity.UNCOMMON]   = frameUncommon;
	}
	
	/// <summary>
	/// Common, rare and uncommon views show the region background, while the ultra-rare and
	/// super-rare views hide it. Each view tints its own frame material.
	/// </summary>
	private void RarityCommonView(Rarity type)
	{
		ActiveOnlyTheType(type);
		HSVColor.SetColor(frameCommonRenderer.material, frameCommonState);
		regionDisplayer.SetActive(true);
	}
	
	private void RarityRareView(Rarity type)
	{
		ActiveOnlyTheType(type);
		HSVColor.SetColor(frameRareRenderer.material, frameRareState);
		regionDisplayer.SetActive(true);
	}
	
	private void RarityUltraRareView(Rarity type)
	{
		ActiveOnlyTheType(type);
		HSVColor.SetColor(frameUltraRareRenderer.material, frameUltraRareState);
		regionDisplayer.SetActive(false);
	}
	
	private void RaritySuperRareView(Rarity type)
	{
		ActiveOnlyTheType(type);
		HSVColor.SetColor(frameSuperRareRenderer.material, frameSuperRareState);
		regionDisplayer.SetActive(false);
	}

	private void RarityUncommonView(Rarity type)
	{
		ActiveOnlyTheType(type);
		HSVColor.SetColor(frameUncommonRenderer.material, frameUncommonState);
		regionDisplayer.SetActive(true);
	}

	/// <summary>
	/// Turns on the frame for the type and turns off every other frame. The comparison is by
	/// reference, so rarities that share one frame object stay on together. A type with no entry
	/// throws KeyNotFoundException.
	/// </summary>
	private void ActiveOnlyTheType(Rarity type)
	{
		_RarityMapView[type].SetActive(true);
		foreach(GameObject frame in _RarityMapView.Values)
		{
			if(_RarityMapView[type] != frame)
			{
				frame.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Removes the icons from the previous fill, then places weight + 1 copies of rarityIcon left
	/// to right from the layer's world position.
	/// </summary>
	public void SetRaretyIcons()
	{
		if(rarityLayer != null)
		{
			rarityLayer.SetActive(false);
			for(int i=0; i< rarityLayer.transform.childCount; i++)
			{
				Transform trans = rarityLayer.transform.GetChild(i);
				if(trans != null && trans.gameObject != null)
				{
					Destroy(trans.gameObject);
				}
			}
		}
		rarityLayer.SetActive(true);

		float initOffset = 0;

		// A rarity weight of 0 still shows one icon.
		int amountOfRarity = stateData.card.Rarity.GetWeight() + 1;
		float distanceBetweenRarity = 0;

		Vector3 position = new Vector3(rarityLayer.transform.position.x, rarityLayer.transform.position.y, rarityLayer.transform.position.z);
		for(int i=0; i< amountOfRarity; i++)
		{
			GameObject rarity = (GameObject)Instantiate(rarityIcon);
			rarity.SetActive(true);
			// With initOffset at 0, icon i sits i rendered widths to the right. With weight 2 and
			// width 0.5, the three icons are at x, x+0.5 and x+1.0.
			distanceBetweenRarity = rarity.transform.renderer.bounds.size.x + initOffset;
			distanceBetweenRarity *= i;
			float xRarity = position.x + distanceBetweenRarity;
			float yRarity = position.y;
			float zRarity = position.z;
			
			rarity.transform.position = new Vector3(xRarity, yRarity, zRarity);

			// Parenting after positioning keeps the world position that was just set, because
			// setting Transform.parent preserves world position.
			rarity.transform.parent = rarityLayer.transform;
		}
	}

	/// <summary>
	/// Disposes the attribute displayers first, then the texture manager, then the base screen.
	/// </summary>
	public override void Dispose()
	{
		foreach (AttributeLevelUpDisplayer attr in attributes)
		{
			attr.Dispose();
		}
		
		_textureManager.Dispose();
		_textureManager = null;
		
		base.Dispose();
	}
	
	public override void Reset()
	{
	}
	
	protected override ScreenState GetNewStateData()
	{
		return new ScreenState();
	}
	
	/// <summary>
	/// When there is no card, only the base values are filled. int.Parse needs a numeric Id and
	/// throws FormatException otherwise. The "sleep" key takes the "stun" resistance.
	/// </summary>
	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);

		if(stateData.card == null)
		{
			return;
		}

		target["cardId"]      = int.Parse(stateData.card.Id);
		target["name"]        = stateData.card.Name;
		target["title"]       = stateData.card.Title;
		target["infoTitle"]   = _moveName;
		target["info"]        = _moveInfo;
		target["className"]   = stateData.className;
		target["elementName"] = stateData.elementName;

		target["maxLevel"] = stateData.card.MaxLevel;

		target["poison"]    = TryGetStateResitance("poison");
		target["blind"]     = TryGetStateResitance("blind");
		target["sleep"]     = TryGetStateResitance("stun");
		target["weak"]      = TryGetStateResitance("weak");
		target["frailty"]   = TryGetStateResitance("frailty");
		target["confusion"] = TryGetStateResitance("confusion");

		// A user card supplies its own stats, and "speed" comes from Quality. A plain card gives
		// level 1, speed 100 and its base stats.
		if(_enterFromUserCard)
		{
			target[ATTRIBUTE_LEVEL] = stateData.userCard.Level;
			target[ATTRIBUTE_ATT]   = stateData.userCard.Attack;
			target[ATTRIBUTE_DEF]   = stateData.userCard.Defense;
			target[ATTRIBUTE_POW]   = stateData.userCard.Power;
			target[ATTRIBUTE_SPD]   = stateData.userCard.Quality;
			target[ATTRIBUTE_HP]    = stateData.userCard.HitPoints;
			target[ATTRIBUTE_DMG]   = stateData.userCard.Damage;
		}
		else
		{
			target[ATTRIBUTE_LEVEL] = 1;
			target[ATTRIBUTE_ATT]   = stateData.card.Attack;
			target[ATTRIBUTE_DEF]   = stateData.card.Defense;
			target[ATTRIBUTE_POW]   = stateData.card.Power;
			target[ATTRIBUTE_SPD]   = 100;
			target[ATTRIBUTE_HP]    = stateData.card.HitPoints;
			target[ATTRIBUTE_DMG]   = stateData.card.Damage;
		}

		// Cleared so the next refresh falls back to the base card unless the flag is set again.
		_enterFromUserCard = false;
		// Runs after the stat branch so that, during evolution, the seven attribute values are
		// replaced by each displayer's current animated value.
		if(_doingEvolutionAnim)
		{
			FillEvolutionTexts(target);
		}
	}
	
	private int TryGetStateResitance(string state)
	{
		return stateData.card.TryGetStateResitance(state);
	}
	
	protected override void TextsUpdated()
	{
		base.TextsUpdated();
	}

	private string _moveName = string.Empty;
	private string _moveInfo = string.Empty;
	
	public void Fill(UserCard card)
	{
		Fill(card, false);
	}

	/// <summary>
	/// Stores the user card, hands it to the component from the holder, registers that component's
	/// buttons and updates the rarity title. It does not set stateData.card, load pictures or
	/// refresh texts.
	/// </summary>
	public void Fill(UserCard userCard, bool showTitle)
	{
		stateData.userCard = userCard;
		
		CardDetailComponent comp = (CardDetailComponent)CardDetailComponentHolder.GetComponentInstance();
		comp.SetUserCard(userCard);
		comp.RegisterButtons(RegisterButton);
		UpdateRarity(userCard.Card.Rarity, showTitle);
	}
	
	/// <summary>
	/// Loads every visual from a plain card. stateData.card and the move strings are set before
	/// ForceUpdateTexts because the text filling returns early without a card. The icons are
	/// rebuilt last because SetRaretyIcons reads stateData.card.
	/// </summary>
	public void Fill(Card card, bool showTitle)
	{
		if(btnClickParticlesAnimation != null)
		{
			btnClickParticlesAnimation.gameObject.SetActive(false);
		}
		stateData.card = card;

		stateData.className = loc.localizationManager.GetText(Id, card.CardClass);

		string elementID = card.Element.ToLower();
		stateData.elementName = loc.localizationManager.GetText(Id, elementID);

		loc.ChangePicture(_textureManager, characterDisplayer, GetCharacterImageName(card), CardDetailTile.DETAIL_PATH);
		// All three region pictures use RegionBackground as a suffix and come from REGION_PATH. A
		// value of "3" gives "cardBack3", "cardEmblem3" and "cardFlag3".
		loc.ChangePicture(_textureManager, regionDisplayer,    "cardBack"  + card.RegionBackground, REGION_PATH);
		loc.ChangePicture(_textureManager, shieldDisplayer,    "cardEmblem"+ card.RegionBackground, REGION_PATH);
		loc.ChangePicture(_textureManager, bannerDisplayer,    "cardFlag"  + card.RegionBackground, REGION_PATH);

		// Resets evolution mode so the texts show base values and the normal info text.
		_doingEvolutionAnim = false;

		txtNormalInfo   .SetActive(true);
		txtEvolutionInfo.SetActive(false);

		elementIcon.SetSprite(ELEMENT_SPRITE_ID + card.Element.ToLower());

		_moveName = card.SpecialMove.Name;
		_moveInfo = card.SpecialMove.Description;
		if(_enterFromUserCard)
		{
			UpdateSpecialMoveInfo(stateData.userCard, out _moveName, out _moveInfo);
		}

		UpdateRarity(card.Rarity, showTitle);
		ShowNormal();
		ForceUpdateTexts();

		SetRaretyIcons();
	}
	
	/// <summary>
	/// Stops and destroys any earlier clone, then instantiates a fresh copy of the template under
	/// the parent at the parent's position and deactivates the template. Every child of the clone
	/// is expected to have a ParticleSystem.
	/// </summary>
	private void InitializedParticlesClone()
	{
		if(_ContainerParticlesAnimationClone != null)
		{
			for(int i=0; i< _ContainerParticlesAnimationClone.transform.childCount; i++)
			{
				var trans = _ContainerParticlesAnimationClone.transform.GetChild(i);
				var particleComp = trans.gameObject.GetComponent<ParticleSystem>();
				particleComp.Stop();
			}
			Destroy(_ContainerParticlesAnimationClone);
		}
		_ContainerParticlesAnimationClone = (GameObject)Instantiate(ContainerParticlesAnimation);
		_ContainerParticlesAnimationClone.transform.parent = ParentContainerParticlesAnimation.transform;
		Vector3 pos = ParentContainerParticlesAnimation.transform.position;
		_ContainerParticlesAnimationClone.transform.position = new Vector3(pos.x, pos.y, pos.z);
		ContainerParticlesAnimation.SetActive(false);
	}

	/// <summary>
	/// Acts only when loc.HasUserCardByPortal returns true. It enables the click button and
	/// activates the clone and all its children, so InitializedParticlesClone must have run first.
	/// </summary>
	private void SetFirstShowingAnimationCard(UserCard data)
	{
		if(loc.HasUserCardByPortal(data))
		{
			btnClickParticlesAnimation.enabled = true;
			_ContainerParticlesAnimationClone.SetActive(true);
			for(int i=0; i< _ContainerParticlesAnimationClone.transform.childCount; i++)
			{
				var trans = _ContainerParticlesAnimationClone.transform.GetChild(i);
				var particle = trans.gameObject;
				particle.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Stops the particles, asks loc to refresh the user card and disables the button so the
	/// refresh is not started twice.
	/// </summary>
	private void OnClickParticlesAnimation()
	{
		for(int i=0; i< _ContainerParticlesAnimationClone.transform.childCount; i++)
		{
			var trans = _ContainerParticlesAnimationClone.transform.GetChild(i);
			var particleComp = trans.gameObject.GetComponent<ParticleSystem>();
			particleComp.Stop();
		}
		loc.RefreshUserCardFromPortal(stateData.userCard);
		btnClickParticlesAnimation.enabled = false;
	}
	
	/// <summary>
	/// Hides the title's parent first, then shows it only when hasToShowRarityTitle is set and the
	/// rarity is not COMMON.
	/// </summary>
	private void UpdateRarity(Rarity type, bool showTitle)
	{
		RarityImageTitle.gameObject.transform.parent.gameObject.SetActive(false);
		if(hasToShowRarityTitle && type != Rarity.COMMON)
		{
			RarityImageTitle.gameObject.transform.parent.gameObject.SetActive(true);
			RarityImageTitle.SetSprite(RARITY_SPRITE_ID + type);
		}
	}
	
	public void ShowCooldown()
	{
		SetCoolDownFilter(true);
		selectedImage.SetActive(false);
	}
	
	public void ShowNormal()
	{
		SetCoolDownFilter(false);
		selectedImage.SetActive(false);
	}
	
	/// <summary>
	/// Applies the cooldown or normal HSV to every listed material. It recolors each text's two
	/// colors from stored originals rather than from the current colors, so toggling back and forth
	/// does not build up tint. Commit rebuilds the tk2d text mesh.
	/// </summary>
	private void SetCoolDownFilter(bool enabled)
	{
		HSVColor hsvColor = enabled ? coolDownState : normalState;

		foreach(Material mat in coolDownMaterials)
		{
			HSVColor.SetColor(mat, hsvColor);
		}
		
		// i starts at -1 and the pre-increment makes the first index 0, so the loop covers indices
		// 0 to Count-1.
		for(int i = -1; ++i < coolDownTexts.Count; )
		{
			tk2dTextMesh text = coolDownTexts[i];
			TextColor textColor = _coolDownTextsColor[i];
			
			text.color = HSVColor.ApplyHSV(textColor.color1, hsvColor);
			text.color2 = HSVColor.ApplyHSV(textColor.color2, hsvColor);
			
			text.Commit();
		}
	}
	
	/// <summary>
	/// Gives each displayer old limits from the current user card and new limits from newCard. It
	/// then formats the new card's move text: the evolution info shows when the text changed, the
	/// normal info when it did not. _moveName always takes the new card's name.
	/// </summary>
	public void DoEvolutionAnimation(UserCard newCard)
	{
		FillAttribute(ATTRIBUTE_LEVEL, stateData.userCard.Level, newCard.Level);
		FillAttribute(ATTRIBUTE_ATT,   stateData.userCard.Attack, newCard.Attack);
		FillAttribute(ATTRIBUTE_DEF,   stateData.userCard.Defense, newCard.Defense);
		FillAttribute(ATTRIBUTE_POW,   stateData.userCard.Power, newCard.Power);
		FillAttribute(ATTRIBUTE_DMG,   stateData.userCard.Damage, newCard.Damage);
		FillAttribute(ATTRIBUTE_SPD,   stateData.userCard.Quality, newCard.Quality);
		FillAttribute(ATTRIBUTE_HP,    stateData.userCard.HitPoints, newCard.HitPoints);

		string info;
		UpdateSpecialMoveInfo(newCard, out _moveName, out info);
		bool infoChanged = info != _moveInfo;
		if(infoChanged)
		{
			_moveInfo = info;
		}
		txtEvolutionInfo.SetActive(infoChanged);
		txtNormalInfo   .SetActive(!infoChanged);

		// Set before the animation starts so that refreshes fired during it read the animated
		// values.
		_doingEvolutionAnim = true;
		DoAttributeAnim(0);
	}
	
	private void FillEvolutionTexts(Dictionary<string, object> target)
	{
		target[ATTRIBUTE_LEVEL] = GetAttribute(ATTRIBUTE_LEVEL).currentAttValue;
		target[ATTRIBUTE_ATT]   = GetAttribute(ATTRIBUTE_ATT).currentAttValue;
		target[ATTRIBUTE_DEF]   = GetAttribute(ATTRIBUTE_DEF).currentAttValue;
		target[ATTRIBUTE_POW]   = GetAttribute(ATTRIBUTE_POW).currentAttValue;
		target[ATTRIBUTE_SPD]   = GetAttribute(ATTRIBUTE_SPD).currentAttValue;
		target[ATTRIBUTE_HP]    = GetAttribute(ATTRIBUTE_HP).currentAttValue;
		target[ATTRIBUTE_DMG]   = GetAttribute(ATTRIBUTE_DMG).currentAttValue;
	}
	
	/// <summary>
	/// Chains the animations: each displayer's completion callback starts the next index, and
	/// ForceUpdateTexts is passed as the third callback. The chain stops at the end of the array,
	/// and an empty array animates nothing.
	/// </summary>
	private void DoAttributeAnim(int index)
	{
		if(index >= attributes.Length)
		{
			return;
		}
		
		attributes[index].StartAnim(colorEvolve,
		                            () => {DoAttributeAnim(index+1);},
		                            ForceUpdateTexts);
	}
	
	private void FillAttribute(string name, int oldValue, int newValue)
	{
		GetAttribute(name).SetLimits(oldValue, newValue);
	}
	
	/// <summary>
	/// Linear search by name. A missing name throws InvalidOperationException.
	/// </summary>
	private AttributeLevelUpDisplayer GetAttribute(string name)
	{
		foreach (AttributeLevelUpDisplayer attr in attributes)
		{
			if(attr.name == name)
			{
				return attr;
			}
		}
		throw new InvalidOperationException("No hay ningun atributo para animar con el nombre: " + name);
	}
	
	/// <summary>
	/// The original two colors of one cooldown text, kept so the HSV filter always starts from
	/// them.
	/// </summary>
	private class TextColor
	{
		public TextColor(Color color1, Color color2)
		{
			this.color1 = color1;
			this.color2 = color2;
		}
		
		public Color color1;
		public Color color2;
	}

	/// <summary>
	/// Builds six format arguments from the first three targets. args[2i] is the absolute formula
	/// and args[2i+1] is the duration, and missing targets become "{null}". Targets (formula -15, 2
	/// rounds) and (10, 3) give 15, 2, 10, 3, "{null}", "{null}". Targets past the third are
	/// ignored, and a description placeholder above {5} throws FormatException.
	/// </summary>
	public static void UpdateSpecialMoveInfo(UserCard card, out string moveName, out string moveInfo)
	{
		SpecialMove        move    = card.Card.SpecialMove;
		List<SpecialMoveTarget> targets = card.TargetDatas;
		
		int targetsLength = 3;
		int pairLength = 2;

		object invalidTarget = "{null}";

		var args = new object[targetsLength * pairLength];
		for(int i=0; i < targetsLength; i++)
		{
			bool isNull = i >= targets.Count;
			args[i*pairLength]   = isNull ? invalidTarget : Mathf.Abs(targets[i].formula);
			args[(i*pairLength)+1] = isNull ? invalidTarget : targets[i].durationInRounds;
		}

		moveName = move.Name;
		moveInfo = string.Format(move.Description, args);
	}

}

/// <summary>
/// Popup that shows one card through a CardDetailTile section. With battle data it offers select
/// and deselect buttons.
/// </summary>
public class PopUpCardDetailScreen : ScreenWithBack<PopUpCardDetailScreenState>
{
	public GameObject 	coolDownLayer;
	public MeshRenderer coolDownClock;
	public tk2dSprite	currencyIcon;
	
#region already exist
	public tk2dBaseSprite healBtnBackground;
	public Button btnSelect;
	public Button btnDeselect;
	public Button btnBuyCoins;
	public Button btnBuyGems;
	public GameObject veil;
	public GameObject tilePH;
#endregion

	/// <summary>
	/// Sprite names for the currency icons and the button backgrounds.
	/// </summary>
	public const string ICON_SOFTCASH = "Coin";
	public const string ICON_HARDCASH = "Diamante";
	public const string ICON_HARDCASH_IOS = "gems_soft";

	public const string SOFTCASH_BACK = "btnGreenPikes";
	public const string HARDCASH_BACK = "btnBluePikes";

	/// <summary>
	/// Starts at -1 and fills the "healCost" text.
	/// </summary>
	private int 		_healCost = -1;
	private SectionDefinition _cardDisplayerDef;
	private CardDetailTile       _cardDisplayer;
	private DynamicUIManager  _dynamicUI;

	protected override bool shouldHideBack { get { return false; } }

	protected ModelLocator loc { get { return ModelLocator.instance; } }

	/// <summary>
	/// Caches the DynamicUIManager that TextsUpdated refreshes.
	/// </summary>
	private void Awake()
	{
		_dynamicUI = GetComponent<DynamicUIManager>();
	}

	/// <summary>
	/// Creates the tile prefab inside tilePH on this screen's layer. The cast throws
	/// InvalidCastException if the section is not a CardDetailTile.
	/// </summary>
	public override void Initialize()
	{
		_cardDisplayerDef = loc.CreateSection(
		    tilePH,
		    "PopUpCardDetail",
		    CardDetailTile.PREFAB_PATH,
		    gameObject.layer);
		_cardDisplayer = (CardDetailTile)_cardDisplayerDef.Section;
		
		base.Initialize();
	}
	
	public override void SetInteractivity(bool enabled)
	{
		base.SetInteractivity(enabled);
		_cardDisplayer.SetInteractivity(enabled);
		
	}
	
	/// <summary>
	/// Drops the tile reference before destroying its prefab through the section definition.
	/// </summary>
	public override void Dispose()
	{
		_cardDisplayer = null;
		_cardDisplayerDef.TryDestroyPrefab();
		_cardDisplayerDef = null;
		
		base.Dispose();
	}
	
	public override void Reset()
	{
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons();
		RegisterButton(btnSelect,
		               SelectCurrentCard);
		RegisterButton(btnDeselect,
		               Deselect);
	}

	public void BuyGems()
	{
		ShopScreen.OpenCrownsPurchase("Heal Card", null);
	}

	/// <summary>
	/// Removes the card from the enemy list or the player list, chosen by saveInEnemies, then
	/// refreshes the buttons and the caller's icons.
	/// </summary>
	private void Deselect()
	{
		SinglePlayerGameData.RemoveCard(stateData.battleData, stateData.card, stateData.saveInEnemies);

		UpdateSelectionsButton();
		UpdateSelectedIcons();
	}
	
	/// <summary>
	/// Adds the card to the enemy list or the player list, chosen by saveInEnemies, then refreshes
	/// the buttons and the caller's icons.
	/// </summary>
	private void SelectCurrentCard()
	{
		SinglePlayerGameData.AddCard(stateData.battleData, stateData.card, stateData.saveInEnemies);

		UpdateSelectionsButton();
		UpdateSelectedIcons();
	}

	/// <summary>
	/// The callback is optional, so a popup opened without one skips it.
	/// </summary>
	private void UpdateSelectedIcons()
	{
		if(stateData.updateSelectedIcons != null)
		{
			stateData.updateSelectedIcons();
		}
	}

	private void CardHealed()
	{
		UpdateSelectedIcons();
		ShowNormal();
	}
	
	/// <summary>
	/// Starts with both buttons hidden, and without battle data they stay hidden. A selected card
	/// shows deselect. An unselected card shows select only while the list has room: with cardsMax
	/// 3 and three saved cards, both stay hidden.
	/// </summary>
	private void UpdateSelectionsButton()
	{
		btnDeselect.Hide();
		btnSelect.Hide();

		if(!stateData.hasBattleData)
		{
			return;
		}

		UserCard[] saveList = stateData.hasBattleData ?
		    stateData.saveList :
			null;

		_cardDisplayer.isSelected = saveList != null && ExtensionMethod.Contains(saveList, stateData.card);
		if(_cardDisplayer.isSelected || saveList == null || saveList.Length < stateData.cardsMax)
		{
		    if(_cardDisplayer.isSelected)
		    {
		        btnSelect.Hide();
		        btnDeselect.Show();
		    }
		    else
		    {
		        btnSelect.Show();
		        btnDeselect.Hide();
		    }
		}
	}

	protected override PopUpCardDetailScreenState GetNewStateData()
	{
		return new PopUpCardDetailScreenState();
	}

	/// <summary>
	/// A UserCard sets only the card. Evolution data sets evolutionInfo and shows the old card. Any
	/// other non-null value is cast to PopUpCardDetailData and throws InvalidCastException if it is
	/// another type. Null keeps the current state.
	/// </summary>
	protected override void ReadingParameters(object parameters)
	{
		base.ReadingParameters(parameters);

		if(parameters == null)
		{
			return;
		}

		if(parameters is UserCard)
		{
			stateData.card = parameters as UserCard;
		}
		else if(parameters is CardEvolvingAnimation.CardEvolutionData)
		{
			stateData.evolutionInfo = (parameters as CardEvolvingAnimation.CardEvolutionData);
			stateData.card = stateData.evolutionInfo.oldCard;
		}
		else
		{
			PopUpCardDetailData data = (PopUpCardDetailData)parameters;
			stateData.updateSelectedIcons = data.updateSelectedIcons;
			stateData.battleData          = data.battleData;
			stateData.card                = data.card;
			stateData.cardsMax            = data.cardsMax;
			stateData.cardsMin            = data.cardsMin;
			stateData.saveInEnemies       = data.saveInEnemies;
			stateData.forceClose          = data.forceClose;
		}
	}

	/// <summary>
	/// Closes when there is battle data or forceClose is set, and otherwise goes to the "next"
	/// section with the card.
	/// </summary>
	protected override void BackClicked()
	{
		if(stateData.hasBattleData || stateData.forceClose)
		{
			Close();
		}
		else
		{
			GoToSection("next", stateData.card);
		}
	}
	
	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
		
		if(stateData.card == null)
		{
			return;
		}

		target["healCost"] = _healCost;
		target["coins"]    = loc.UserInfo.SoftCurrency;
		target["gems"]     = loc.UserInfo.HardCurrency;
	}
	
	/// <summary>
	/// Refreshes the dynamic objects after every text update.
	/// </summary>
	protected override void TextsUpdated()
	{
		base.TextsUpdated();
		_dynamicUI.RefreshDynamicObjects();
	}
	
	/// <summary>
	/// Fills the tile before the base opening finishes. The veil is hidden while an evolution
	/// animation will play.
	/// </summary>
	protected override void Opening()
	{
		base.Opening();
		ShowCard(stateData.card);
		veil.SetActive(!stateData.doEvolutionAnim);
	}
	
	/// <summary>
	/// Starts the evolution animation only once the screen is on, so it runs after Opening has
	/// filled the tile.
	/// </summary>
	protected override void GoOnState()
	{
		base.GoOnState();
		if(stateData.doEvolutionAnim)
		{
			_cardDisplayer.DoEvolutionAnimation(stateData.evolutionInfo.newCard);
		}
	}
	
	/// <summary>
	/// Fills the tile, then restores normal colors and buttons, then refreshes this screen's texts.
	/// </summary>
	private void ShowCard(UserCard card)
	{
		stateData.card = card;
		_cardDisplayer.Fill(card);
		ShowNormal();
		ForceUpdateTexts();
	}
	
	/// <summary>
	/// Applies the cooldown filter, hides both buttons, shows the cooldown layer and sets the flag
	/// that Update checks each frame.
	/// </summary>
	private void ShowCooldown()
	{
		_cardDisplayer.ShowCooldown();
		btnSelect.Hide();
		btnDeselect.Hide();
		
		coolDownLayer.SetActive(true);
		stateData.updateTimer = true;
	}
	
	/// <summary>
	/// Clears cooldown mode, and UpdateSelectionsButton brings back whichever button fits the
	/// selection.
	/// </summary>
	private void ShowNormal()
	{
		_cardDisplayer.ShowNormal();
		coolDownLayer.SetActive(false);
		stateData.updateTimer = false;
		UpdateSelectionsButton();
	}

	/// <summary>
	/// The timer step runs before the base update, and only in cooldown mode.
	/// </summary>
	protected override void Update()
	{
		if(stateData.updateTimer)
		{
			UpdateTimer();		
		}

		base.Update();
	}

	private void UpdateTimer()
	{
		
	}

	/// <summary>
	/// The short constructor passes no battle data and a cardsMax of -1. The selection buttons then
	/// stay hidden, and back closes only when forceClose is true.
	/// </summary>
	public class PopUpCardDetailData
	{
		public UserCard           card;
		public int                cardsMax;
		public int                cardsMin;
		public SinglePlayerGameData    battleData;
		public Action             updateSelectedIcons;
		public bool               saveInEnemies;
		public bool               forceClose;

		public PopUpCardDetailData(UserCard    card,
		                           SinglePlayerGameData battleData,
		                           Action      updateSelectedIcons,
		                           bool        saveInEnemies,
		                           int         cardsMax,
		                           int         cardsMin)
		{
			this.card                = card;
			this.battleData          = battleData;
			this.cardsMax            = cardsMax;
			this.cardsMin            = cardsMin;
			this.updateSelectedIcons = updateSelectedIcons;
			this.saveInEnemies       = saveInEnemies;
			this.forceClose          = false;
		}

		public PopUpCardDetailData(UserCard    card,
		                           bool        forceClose) : this(card, null, null, false, -1, -1)
		{
			this.forceClose = forceClose;
		}
	}
}

/// <summary>
/// State read by the popup. hasBattleData and doEvolutionAnim come from whether battleData and
/// evolutionInfo are null.
/// </summary>
public class PopUpCardDetailScreenState
{
	public int             cardsMax;
	public int             cardsMin;
	public Action      updateSelectedIcons;
	public SinglePlayerGameData battleData;
	public bool            saveInEnemies;
	public CardEvolvingAnimation.CardEvolutionData evolutionInfo;
	public UserCard        card;
	public bool            updateTimer;
	public bool            forceClose;

	public bool hasBattleData { get { return battleData != null; } }
	public bool doEvolutionAnim { get { return evolutionInfo != null; } }
	/// <summary>
	/// Null without battle data. Otherwise it is the enemy or the player card list, chosen by
	/// saveInEnemies.
	/// </summary>
	public UserCard[] saveList
	{
		get
		{
			if(!hasBattleData)
			{
				return null;
			}
			return saveInEnemies ? 
				battleData.enemyCards :
				battleData.playerCards;
		}
	}
}

/// <summary>
/// Popup that shows a currency amount and closes on back.
/// </summary>
public class PopUpCurrency : ScreenWithBack<PopUpCurrencyState>
{
	protected override bool shouldHideBack { get { return false; } }

	public override void Reset()
	{
	}
	
	protected override PopUpCurrencyState GetNewStateData()
	{
		return new PopUpCurrencyState();
	}
	
	/// <summary>
	/// The parameters must be a PopUpCurrencyData. Null passes the cast but then throws
	/// NullReferenceException on the first field read.
	/// </summary>
	protected override void ReadingParameters(object parameters)
	{
		base.ReadingParameters(parameters);
		
		PopUpCurrencyData data = (PopUpCurrencyData)parameters;
		
		stateData.qty      = data.qty;
		stateData.currency = data.currency;
	}

	protected override void BackClicked()
	{
		Close();
	}

	protected override void Opening()
	{
		base.Opening();
	}
	
	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
		target["currencyQty"] = stateData.qty;
		target["currency"] = stateData.currency;
	}
}

/// <summary>
/// Strings copied from PopUpCurrencyData and passed to the texts as "currencyQty" and "currency".
/// </summary>
public class PopUpCurrencyState
{
	public string qty;
	public string currency;
}

public class PopUpCurrencyData
{
	public string qty;
	public string currency;
}
