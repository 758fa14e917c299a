/*
 * Runs the units management screen. Initialize places one unit info section under each info
 * placeholder and one team tile under each character placeholder. Tile clicks are routed to the
 * doShowInfo and doChangeDeck callbacks, which the owner assigns. Interactivity changes are passed
 * down to the created sections. Dynamic texts receive card totals, the card limit, the deck index
 * and a card count from the notification manager. The section arrays are filled in Initialize and
 * released in Dispose.
 */
using System;
using System.Collections.Generic;
using Functional.Shared;
using UnityEngine;
using DorviLor;
using TMPro;

public class UnitsManagementScreen : ScreenBase<UnitsManagementScreen.ScreenState> {
    public const string PREFAB_PATH = "Prefabs/SinglePlayer/Collection/UnitsManagementScreen";

    public Button btnInfo, btnHelp;
    public GameObject[] infoDisplayersPH;
    public GameObject[] charactersPH;

    public float charactersScale = 1f;

    private SectionDefinition[] _characterDisplayersDefs, _infoDisplayersDefs;
    private TeamTile[] _characterDisplayers;
    private UnitInfoDisplayer[] _infoDisplayers;
    private DynamicUIManager _dynamicUI;

    public Action<UserCard> doShowInfo;
    public Action doChangeDeck;

    private ModelLocator loc { get { return ModelLocator.instance; } }

    public override void Initialize() {
        base.Initialize();

        _dynamicUI = gameObject.GetComponent<DynamicUIManager>();

        // Both creation steps read the placeholder arrays, so those must be assigned before
        // Initialize; an empty array simply yields no sections.
        CreateInfoDisplayers();
        CreateCharactersDisplayers();
    }
    
    private void CreateCharactersDisplayers() {
        _characterDisplayersDefs = new SectionDefinition[charactersPH.Length];
        _characterDisplayers = new TeamTile[_characterDisplayersDefs.Length];

        for(int i = 0; i < _characterDisplayersDefs.Length; i++){
			SectionDefinition def = loc.CreateSection(charactersPH[i], "TeamCharacter", "Prefabs/SinglePlayer/SelectUserCards/TeamTile", charactersPH[i].layer);
			TeamTile characterDisplayer = (TeamTile) def.Section;
			
			_characterDisplayersDefs[i] = def;
			_characterDisplayers[i] = characterDisplayer;
            characterDisplayer.characterScale = charactersScale;
			// Selecting a tile requests a deck change, while the tile's clear-card action is
			// routed to ShowInfo with the card it passes.
			characterDisplayer.onSelectClicked = ChangeDeck;
            characterDisplayer.clearCardClicked = ShowInfo;
		}
    }

    private void ShowInfo(UserCard card) {
        // The tutorial event is sent on every call, even when no doShowInfo callback is set.
        loc.tutorialManager.ListenEvent("enterToUnits");
        if(doShowInfo != null) {
            doShowInfo(card);
        }
    }
    
    private void CreateInfoDisplayers() {
        _infoDisplayersDefs = new SectionDefinition[infoDisplayersPH.Length];
        _infoDisplayers = new UnitInfoDisplayer[_infoDisplayersDefs.Length];

		for(int i = 0; i < _infoDisplayersDefs.Length; i++){
			SectionDefinition def = loc.CreateSection(infoDisplayersPH[i], UnitInfoDisplayer.SCREEN_ID, UnitInfoDisplayer.PREFAB_PATH, infoDisplayersPH[i].layer);
			UnitInfoDisplayer infoDisplayer = (UnitInfoDisplayer) def.Section;
			
			_infoDisplayersDefs[i] = def;
			_infoDisplayers[i] = infoDisplayer;
		}
    }
    public override void SetInteractivity(bool enabled) {
        base.SetInteractivity(enabled);

		// Pre-incrementing from -1 visits indexes 0 through Length-1.
		for(int i = -1; ++i < _infoDisplayers.Length;){
			_infoDisplayers[i].SetInteractivity(enabled);
		}
        
		for(int i = -1; ++i < _characterDisplayers.Length;){
			_characterDisplayers[i].SetInteractivity(enabled);
		}
    }

    public override void Dispose() {        
		// Relies on Initialize having run; if the definition arrays are null, the foreach loops
		// throw.
		foreach(SectionDefinition def in _infoDisplayersDefs)def.TryDestroyPrefab();
		foreach(SectionDefinition def in _characterDisplayersDefs)def.TryDestroyPrefab();
        
        _infoDisplayers = null;
        _characterDisplayersDefs = null;
        _characterDisplayers = null;
        _characterDisplayersDefs = null;
        base.Dispose();
    }

    protected override void RegisterButtons() {
        base.RegisterButtons();

        RegisterButton(btnHelp, ShowHelp);
    }

    private void ShowHelp() {
        GoToSection("PopupTips");
    }

    private void ChangeDeck() {
        if(doChangeDeck != null) {
            doChangeDeck();
        }
    }

    protected override void Opening() {
        base.Opening();

        FillCards();
        ForceUpdateTexts();
    }

    protected override void GoOnState() {
        base.GoOnState();

        // The same tutorial event that ShowInfo sends also fires when the screen reaches its on
        // state.
        loc.tutorialManager.ListenEvent("enterToUnits");
    }

    private void FillCards() {
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target) {
        base.FillDynamicTextsParameters(target);

        target["total"] = loc.UserInfo.Cards.Count;
        target["cardsLimit"] = loc.UserInfo.CardsLimit;
        // deckIndex comes from the screen state, which starts at 1.
        target["deckIndex"] = stateData.deckIndex;
        target["unitsQty"] = loc.notificationManager.GetAmountCards();
    }

    protected override void TextsUpdated() {
        base.TextsUpdated();

        // Uses the DynamicUIManager found in Initialize, so texts must not update before
        // Initialize has run.
        _dynamicUI.RefreshDynamicObjects();
    }
    public override void Reset() {
    }

    protected override ScreenState GetNewStateData() {
        return new ScreenState();
    }

    public class ScreenState {
        public int deckIndex = 1;
    }
}
