/*
 * Displays one card as a team slot. It shows a silhouette when empty and a character or boss image
 * when filled, with an element sprite and a base sprite that depends on enemy, boss and shadow
 * flags. Enemy tiles are mirrored horizontally. The Fill overloads narrow down to a private
 * Fill(Card, ...), while Clear returns the slot to its silhouette. A tap fires clearCardClicked
 * when the slot holds a card and onSelectClicked when it is empty. A long tap on the alternate
 * button fires onSelectClicked.
 */
using System.Collections.Generic;
using UnityEngine;
using Commons;
using DorviLor;

public class TeamTile : ScreenBase<TeamTile.ScreenState> 
{
	public const string LONG_TAP = "longTap";
	public const string SCREEN_ID = "TeamCharacter";
	public const string PREFAB_PATH = "Prefabs/SinglePlayer/SelectUserCards/TeamTile";
	public const string ELEMENT_SPRITE_BASE = "Base_";
	
	public GameObject flippeable;
	public GameObject textContainer;
	public GameObject characterDisplayer;
	public GameObject bossDisplayer;
	public GameObject shadow;
	public tk2dSprite characterBase;
	public tk2dSprite elementType;
	public tk2dSprite silhouette;
	public tk2dSprite defendrIcon;
	public Button btnSelect;
	public Button btnSelectWithLongTap;
	public System.Action onSelectClicked;
    public System.Action<UserCard> clearCardClicked;
	private bool _isUseLongTap = false;
	public float characterScale = 1;

	/// <summary>
	/// The setter also shows or hides the long-tap button, so the flag and the button stay in step.
	/// </summary>
	public bool IsUseLongTap
	{
		get { return _isUseLongTap; }
		set { 
			_isUseLongTap = value; 
			btnSelectWithLongTap.gameObject.SetActive( value );
		}
	}

	private ModelLocator loc
	{
		get { return ModelLocator.instance; }
	}

	public override void Reset() 
	{
	}

	protected override void RegisterButtons() 
	{
		base.RegisterButtons();
		
		RegisterButton(btnSelect, SelectClicked);
		RegisterButton(btnSelectWithLongTap, SelectClicked);

		// A long tap always calls onSelectClicked, even on a filled slot, while a plain tap on a
		// filled slot clears it.
		btnSelectWithLongTap.onLongTap = ChangeDeck;

	}

	private void SelectClicked()
	{
		if( stateData.card != null )
		{
            if (clearCardClicked != null)
            {
                clearCardClicked(stateData.card);
            }
		}
		else if(onSelectClicked != null)
		{
			onSelectClicked();
		}
	}

	private void ChangeDeck()
	{
		if (onSelectClicked != null)
		{
			onSelectClicked();
		}
	}

	protected override ScreenState GetNewStateData() 
	{
		return new ScreenState();
	}
	
	/// <summary>
	/// Creates a tile section inside the given object, fills it as a non-enemy without shadow and
	/// without interactivity, then moves it to that object's layer.
	/// </summary>
	public static void FillCharacterImage( GameObject ImgCharacter, Card card )
	{
		TeamTile teamTile = ( TeamTile ) ModelLocator.instance.CreateSection(ImgCharacter, SCREEN_ID, PREFAB_PATH).Section;
		teamTile.SetInteractivity(false);
		teamTile.Fill( card, false, false );
		
		GameObjectUtils.MoveToLayerOf(ImgCharacter, ImgCharacter);
	}

	public void Fill(UserCard card, bool useShadow, string touchType) 
	{
		// Only the exact string "longTap" enables long-tap mode; any other value disables it.
		IsUseLongTap = touchType == LONG_TAP;
		
		Fill(card, useShadow, false);
	}

	public void Fill(UserCard card, bool useShadow) 
	{
		Fill(card, useShadow, false);
	}
	
	public void Fill(UserCard card, bool useShadow, bool isEnemy) 
	{
		Fill(card, useShadow, isEnemy, false);
	}

	/// <summary>
	/// stateData.card is set here; the Card-based overloads leave it unchanged. The defender icon
	/// appears only when checkIfDefender is true and the card is one of the values in the user's
	/// DeckCardTeam.
	/// </summary>
	public void Fill(UserCard card, bool useShadow, bool isEnemy, bool checkIfDefender) 
	{
		stateData.card = card;

		defendrIcon.gameObject.SetActive( checkIfDefender && loc.UserInfo.DeckCardTeam.ContainsValue(card) );

		Fill(card.Card, useShadow, isEnemy);
	}

	/// <summary>
	/// Scale must be stored before Fill, because UpdateBase reads characterScale to size and mirror
	/// the tile.
	/// </summary>
	public void Fill(Card card, float scale, bool isEnemy)
	{
		characterScale = scale;
		Fill(card, false, isEnemy);
		textContainer.SetActive(false);
	}

	private void Fill(Card card, bool useShadow, bool isEnemy) 
	{
		btnSelectWithLongTap.gameObject.SetActive( IsUseLongTap );
		// In long-tap mode the plain select button is disabled, so the long-tap button handles
		// input.
		btnSelect.enabled = !IsUseLongTap;

		bool isBoss  = card.IsBoss;

		SetCharacterVisibility( true, isBoss );
		UpdateBase(isEnemy, isBoss, useShadow);
		loc.ChangePicture(isBoss ? bossDisplayer : characterDisplayer, CardDetailTile.GetCharacterImageName(card), "UI/Details");
		
		string value = card.Element.ToLower();
		UpdateElement(true, value);

		// Boss tiles never show the shadow object. Their shadow variant is expressed through the
		// base sprite instead.
		shadow.SetActive( !isBoss && useShadow );
		textContainer.SetActive(false);
		ForceUpdateTexts();
	}
	
	private void UpdateElement(bool active, string type = "")
	{
		elementType.gameObject.SetActive( active );
		
		// An empty type only toggles visibility and leaves the current element sprite in place.
		if(type != string.Empty)
		{
			elementType.SetSprite( ELEMENT_SPRITE_BASE + type );
		}
	}
	
	public void Clear(bool useShadow) 
	{
		Clear(useShadow, false);
	}

	public void Clear(bool useShadow, bool isEnemy) 
	{
		// Re-enables the plain button and clears the card, so a tap now fires onSelectClicked.
		btnSelect.enabled = true;
		stateData.card = null;

		defendrIcon.gameObject.SetActive( false );
		
		UpdateBase(isEnemy, false, useShadow);
		textContainer.SetActive(false);
		SetCharacterVisibility(false, false);
		UpdateElement(false);
		
        silhouette.SetSprite(isEnemy ? "silhouetteRight" : "silhouetteLeft");
		shadow.SetActive(useShadow);
	}
	
	private void SetCharacterVisibility(bool visible, bool isBoss)
	{
		silhouette.gameObject.SetActive(!visible);
		characterDisplayer.SetActive(visible && !isBoss);
		bossDisplayer.SetActive(visible && isBoss);
	}

	private void UpdateBase(bool isEnemy, bool isBoss, bool useShadow)
	{
		// A negative x scale mirrors enemy tiles. For example, a scale of 1.5 gives (−1.5, 1.5, 1)
		// for an enemy.
		flippeable.transform.localScale = new Vector3( isEnemy ? -characterScale : characterScale, characterScale, 1 );
		// Boss bases depend only on the shadow flag. Non-boss bases depend only on the enemy flag.
		characterBase.SetSprite(isBoss ? (useShadow ? "Base_Boss_Sombra" : "Base_Boss") : (isEnemy ? "Base_Enemigo" : "Base_Neutral"));
	}
	
	protected override void FillDynamicTextsParameters(System.Collections.Generic.Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);

		// Empty slots supply no level parameter.
		if( stateData.card == null )
			return;

		target["level"] = stateData.card.Level;
	}
	
	public class ScreenState 
	{
		public UserCard card;
	}
}
