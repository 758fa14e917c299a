/*
 * Shows a team preview popup before a single-player battle. It reads either the player's cards or
 * a ScreenData that sets whether enemies and a booster offer are shown. A normal config lays the
 * tiles out in one centred row. A boss config places the tiles on inspector placeholder lists
 * chosen by card count. Continue and Shop store a callback in stateData.onEnded, close the popup,
 * and the callback runs in GoOffState, so the move to the next section happens after the close.
 * Both layouts record the tiles they create so Dispose can tear them down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Commons;
using Common;
using DorviLor;

public class TeamScreen : PopUpScreen<TeamScreen.ScreenState> 
{
	const string METRIC_CONFIRM = "regionMap.confirmTeam";

	public Button[] btnContinue;
	public Button[] btnClose;
	public Button[] btnShop;
	public GameObject charactersPH;
	public int characterSpacing;
	public TeamDisplayerConfig[] popUps;
	public string normalPopUpName = "normal";
	public string bossPopUpName = "boss";

	/// <summary>
	/// Filled by the row layout; the two fields below are filled by the placeholder layout.
	/// </summary>
	private TilesCreator<TeamTile> _tiles;
	private DorviLor.SectionDefinition[] _tilesDef;
	private TeamTile[] _tilesPH;

	protected override bool shouldHideBack 
	{
		get { return false; }
	}

	private ModelLocator loc
	{
		get { return ModelLocator.instance; }
	}

	private void CreateDynamicTiles(UserCard[] cards, int iconSpacing, Vector2 offset)
	{
		// Creates one row with one column per card, parented under charactersPH.
		_tiles = new TilesCreator<TeamTile>(1,
		                                    cards.Length,
		                                    "TeamCharacter",
		                                    "Prefabs/SinglePlayer/SelectUserCards/TeamTile",
		                                    charactersPH,
		                                    (Vector3)Vector2.zero);

		for(int i = 0; i < cards.Length; i++ )
		{
			_tiles.GetTile(0, i).SetInteractivity( false );
			_tiles.GetTile(0, i).Fill(cards[i], false, stateData.showEnemies);
		}
		
		// Spacing is applied only for more than three cards; three or fewer get zero spacing.
		_tiles.UpdatePositions( new Vector2( cards.Length > 3 ? iconSpacing : 0, 0 ), new Vector2( 0.5f, 0.0f ), true, true );

		Bounds bounds = ExtensionMethod.CalculateBounds(charactersPH, true, true);
		
		Vector3 pos = charactersPH.transform.position;
		// Centres the row horizontally and then adds the offset. For example, a bounds width of 6
		// with an offset x of 1 shifts the container by −3 + 1 = −2.
		pos.x -= (bounds.size.x / 2) ;
		pos.x += offset.x;
		pos.y += offset.y;
		charactersPH.transform.position = pos;
	}
	
	private void CreateDynamicTiles(UserCard[] cards, GameObject[] placeHolders, Vector2 offset, Vector2 offsetScale)
	{
		// Creates tiles only up to the shorter of the two arrays. A length mismatch is logged
		// below but not thrown.
		_tilesDef = new SectionDefinition[Math.Min( cards.Length, placeHolders.Length )];
		_tilesPH = new TeamTile[_tilesDef.Length];
		for(int i = 0; i < _tilesDef.Length && i < placeHolders.Length; i++ )
		{
			_tilesDef[i] = loc.CreateSection( placeHolders[i], "TeamCharacter", "Prefabs/SinglePlayer/SelectUserCards/TeamTile" );
			_tilesPH[i] = (TeamTile) _tilesDef[i].Section;
			_tilesPH[i].SetInteractivity( false );
			_tilesPH[i].Fill(cards[i], false, stateData.showEnemies);
			
			Vector3 pos = _tilesPH[i].transform.localPosition;
			pos.x += offset.x * offsetScale.x;
			// Boss cards receive the raw y offset, while other cards get it multiplied by
			// offsetScale.y. With scale (1,2) and offset y 10, a boss moves 10 and the others move
			// 20.
			pos.y += offset.y * (cards[i].Card.IsBoss ? 1 : offsetScale.y);
			_tilesPH[i].transform.localPosition = pos;
		}
		
		if ( cards.Length != placeHolders.Length )
		{
			Debug.LogError("No hay suficientes placeHolders! cards=" + cards.Length + " ph=" + placeHolders.Length );
		}
	}

	public override void Dispose() {
		if( _tiles != null )
		{
			_tiles.Dispose();
			_tiles = null;
		}
		
		// Each tile prefab created through the placeholder path is destroyed, and both arrays are
		// then cleared.
		if( _tilesDef != null )
		{
			_tilesPH = null;
			for(int i = 0; i < _tilesDef.Length; i++ )
			{
				_tilesDef[i].TryDestroyPrefab();
			}
			_tilesDef = null;
		}
		
		base.Dispose();
	}
	
	protected override void BackClicked() 
	{
		Close();
	}

	protected override void ReadingParameters(object parameters) 
	{
		base.ReadingParameters(parameters);
		
		// A bare SinglePlayerGameData shows the player's team with no booster offer. Any other
		// parameter is cast to ScreenData.
		if( parameters is SinglePlayerGameData )
		{
			stateData.battleData = (SinglePlayerGameData)parameters;
			stateData.showEnemies = false;
		}
		else
		{
			ScreenData data = (ScreenData)parameters;
			stateData.battleData	  = data.battleData;
			stateData.showEnemies	  = data.showEnemies;
			stateData.canShowBooster  = data.canShowBooster;
		}

		stateData.listToShow = GetCardsToShow();

        // The title key is "txtEnemies" or "txtPlayer", looked up under this screen's Id.
        stateData.title = loc.localizationManager.GetText(Id, "txt" + (stateData.showEnemies ? "Enemies" : "Player"));
	}
	
	UserCard[] GetCardsToShow() 
	{
		if( !stateData.showEnemies )
			return stateData.battleData.playerCards;
		
		List<UserCard> enemies = new List<UserCard>();

		return enemies.ToArray();
	}
	
	protected override ScreenState GetNewStateData() 
	{
		return new ScreenState();
	}
	
	protected override void RegisterButtons() 
	{
		base.RegisterButtons();
		
		for( int i = 0; i < btnContinue.Length; i++ ) 
		{
			RegisterButton(btnContinue[i], OnContinue);
		}
		
		for( int i = 0; i < btnClose.Length; i++ ) 
		{
			RegisterButton(btnClose[i], BackClicked);
		}
		
		for( int i = 0; i < btnShop.Length; i++ ) 
		{
			RegisterButton(btnShop[i], ShopClicked);
		}
	}
	
	private void OnContinue()
	{
		loc.tutorialManager.ListenEvent( "confirm" );
		loc.MetricEvent(METRIC_CONFIRM);
		
		// Navigation is deferred: GoOffState invokes onEnded after the popup closes.
		stateData.onEnded = GoToNextSection;
		
		Close();
	}
	
	private void ShopClicked()
	{
		stateData.onEnded = GoToShop;
		
		Close();
	}
	
	private void GoToShop()
	{
        ShopScreen.OpenCrownsPurchase("PreviewEnemigos");
	}
	
	protected override void GoOffState() 
	{
		if( stateData.onEnded != null )
		{
			stateData.onEnded();
		}
		
		base.GoOffState();
	}
	
	private void GoToNextSection()
	{
		GoToIngame();
	}
	
	private void GoToIngame()
	{
		loc.tutorialManager.ListenEvent( "continue" );
		GoToSection("ingame", stateData.battleData );
	}

	protected override void DoInAnimation() {
		base.DoInAnimation();
		loc.tutorialManager.UpdateScreenZ(this);
	}
	
	public override void Reset() 
	{
	}

	protected override void Opening() 
	{
		base.Opening();
		
		// Hides both popups of every config first, so that only the one chosen below ends up
		// visible.
		SetDisplayConfigVisibility( false );

		if( !stateData.showEnemies )
		{
			ShowNormalPopUp(false);
		} 
		else 
		{
			ShowEnemies();
		}
	}
	
	void ShowEnemies()
	{
		if( HasBoss() )
		{
			ShowBossFight( ShouldShowBooster() );
		}
		else
		{
			ShowNormalPopUp( ShouldShowBooster() );
		}
		
	}
	
	private void ShowNormalPopUp(bool showBooster)
	{
		TeamDisplayerConfig config = GetDisplayConfig(normalPopUpName);
		
		config.popUpBuyBooster.SetActive( showBooster );
		config.popUpNormal.SetActive( !showBooster );
		
		CreateDynamicTiles( stateData.listToShow,  config.characterSpacing, showBooster ? config.phBuyBoosterOffset : config.phOffset );
	}
	
	private void ShowBossFight(bool showBooster)
	{
		TeamDisplayerConfig config = GetDisplayConfig(bossPopUpName);

		config.popUpBuyBooster.SetActive( showBooster );
		config.popUpNormal.SetActive( !showBooster );

		if ( stateData.listToShow.Length > config.placeHolders.Length )
		{
			// The list at index N−1 holds placeholders for N cards; more cards than lists throws.
			// For example, three cards use placeHolders[2].
			throw new Exception("No hay una lista de placeHolder para " + stateData.listToShow.Length + " cartas!");
		}
		
		CreateDynamicTiles( stateData.listToShow,
		                    config.placeHolders[ stateData.listToShow.Length - 1 ].list ,
		                    showBooster ? config.phBuyBoosterOffset : config.phOffset,
		                    showBooster ? Vector2.one : new Vector2(1,2) );
	}
	
	private bool HasBoss() 
	{
		foreach(UserCard card in stateData.listToShow) 
		{
			if (card.Card.IsBoss) return true;
		}
		return false;
	}

	private bool ShouldShowBooster()
	{
		if( !stateData.canShowBooster )
			return false;

		UserCard[] best = GetBestCards( 4 );
		// The threshold is read from localized text and parsed with the invariant culture, so a
		// period is always the decimal separator.
		float diff =  float.Parse( loc.localizationManager.GetText( Id, "averageLevel" ), System.Globalization.CultureInfo.InvariantCulture );
		
		// Offers the booster when the shown team's average level exceeds the average of the user's
		// four highest cards by at least the threshold. For example, averages 10 and 6 with
		// threshold 3 give 4 ≥ 3, so the offer is shown.
		return AverageLevel( stateData.listToShow ) - AverageLevel( best ) >=  diff;
	}

	private float AverageLevel ( UserCard[] cards )
	{
		float average = 0;
		for (int i = 0; i < cards.Length; i++) 
		{
			average += cards[i].Level;
		}

		// An empty array gives 0/0, which is NaN in float arithmetic, and any >= comparison with
		// NaN is false.
		return average / cards.Length;
	}

	/// <summary>
	/// Selection by repeated maximum works on a copy of the user's cards. Ties keep the earliest
	/// card, and fewer than amount cards are returned if the user owns fewer. For example, levels
	/// [3,7,7,5] with amount 2 yield the two 7s in their original order.
	/// </summary>
	private UserCard[] GetBestCards( int amount )
	{
		List<UserCard> results = new List<UserCard>();

		List<UserCard> original = new List<UserCard>( loc.UserInfo.Cards );

		for (int i = 0; i < amount && original.Count > 0; i++)
		{
			int nI = 0;
			for (int j = 1; j < original.Count; j++) 
			{
				if( original[j].Level > original[nI].Level ) 
				{
					nI = j;
				}
			}

			results.Add( original[nI] );
			original.RemoveAt( nI );
		}

		return results.ToArray();
	}

	private void SetDisplayConfigVisibility(bool visible)
	{
		foreach(TeamDisplayerConfig config in popUps)
		{
			config.popUpNormal.SetActive( visible );
			config.popUpBuyBooster.SetActive( visible );
		}
	}
	
	/// <summary>
	/// Returns the first config whose name matches, and throws ArgumentException when none does.
	/// </summary>
	private TeamDisplayerConfig GetDisplayConfig(string name)
	{
		foreach (TeamDisplayerConfig config in popUps) 
		{
			if(config.name == name)
				return config;
		}
		throw new ArgumentException("No hay ninguna configuracion de popUp con el nombre: " + name);
	}
	
	protected override void FillDynamicTextsParameters(System.Collections.Generic.Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
		
        target[ "title" ] = stateData.title;
	}

    public class ScreenState
    {
        public Action onEnded;
        public bool canShowBooster;
        public SinglePlayerGameData battleData;
        public UserCard[] listToShow;
        public bool showEnemies;
        public string title = string.Empty;
    }

	public class ScreenData 
	{
		public SinglePlayerGameData battleData;
		public bool showEnemies;
		public bool canShowBooster;
		
		public ScreenData( SinglePlayerGameData battleData, bool showEnemies, bool canShowBooster)
		{
			this.battleData = battleData;
			this.showEnemies = showEnemies;
			this.canShowBooster = canShowBooster;
		}
	}
}

/// <summary>
/// Inspector-serialized layout for one popup variant. placeHolders is indexed by card count minus
/// one.
/// </summary>
[Serializable]
public class TeamDisplayerConfig 
{
	public string name;
	public int characterSpacing;
	public GameObject popUpNormal;
	public Vector2 phOffset;
	public GameObject popUpBuyBooster;
	public Vector2 phBuyBoosterOffset;
	public PlaceHolderList[] placeHolders;
}

[Serializable]
public class PlaceHolderList
{
	public GameObject[] list;
}
