/*
 * Event information screen with two tabs, featured characters and lore, that share one scroll
 * area. Each tab button locks itself while it is selected and unlocks the others. The characters
 * tab builds a horizontal scroll of character tiles, creating them through a delegate that records
 * each tile so that their buttons can be unregistered later. The lore tab unregisters those
 * buttons, disposes the current scroll and builds a vertical panel of artwork, title and body
 * texts from the event. Opening marks the characters tab, and GoOnState fills it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalvoNo;

public class Event2InfoScreen : RalvoNo.Section
{
    public new GameEvent GameEvent;

    /// <summary>
    /// The one scroll the screen currently shows; each tab disposes the previous scroll before
    /// building its own.
    /// </summary>
    public static ScrollablePanel _scroll;
    public ScrollBar ScrollBarLore;

    public BoxCollider TilesColliderCharacters;
    public BoxCollider TilesColliderLore;

    private ButtonComponent _btnCharacters;
    private ButtonComponent _btnLore;
    private LabelComponent _labelMessage;

    /// <summary>
    /// Character tiles created for the current characters scroll, kept so that their buttons can be
    /// unregistered when the lore tab opens.
    /// </summary>
    private readonly List<CharacterInfoTile> _tiles = new List<CharacterInfoTile> ();

    protected override void RegisterButtons()
    {
        RegisterButton(_btnCharacters, OnBtnCharactersClick);
        RegisterButton(_btnLore, OnBtnLoreClick);
    }

    protected override void RegisterUiComponents()
    {
        // The lambda reads _scroll each time it runs, so it always follows the scroll that is
        // current, even after the tabs replace it.
        RegisterUiInteractiveComponent(() => _scroll);
    }

    protected override void Opening()
    {
        SetPressedButton(_btnCharacters);
    }

    protected override void GoOnState()
    {
        OnBtnCharactersClick();
    }

    protected override void SaveObjectsReferences()
    {
        _btnCharacters = RalvoNo.AbstractComponent.Find<ButtonComponent>("Content/GroupComponent/BtnCharacters", gameObject);
        _btnLore = RalvoNo.AbstractComponent.Find<ButtonComponent>("Content/GroupComponent/BtnLore", gameObject);
        _labelMessage = RalvoNo.AbstractComponent.Find<LabelComponent>("Content/EventCharacters/LabelMessage", gameObject);
    }

    private void OnBtnCharactersClick()
    {
        SetPressedButton(_btnCharacters);
        ShowCharacterRewards();
    }

    private void OnBtnLoreClick()
    {
        SetPressedButton(_btnLore);
        ShowLore();
    }

    /// <summary>
    /// Locks exactly the pressed button among all registered buttons and unlocks every other one,
    /// including buttons that character tiles registered.
    /// </summary>
    private void SetPressedButton(ButtonComponent pressedButton)
    {
        foreach(var button in RegisteredButtons)
        {
            button.locked = button == pressedButton.Button;
        }
    }

    private void ShowCharacterRewards()
    {
        _labelMessage.gameObject.SetActive(true);
        if(_scroll != null)
        {
            _scroll.Dispose();
        }
        ScrollBarLore.gameObject.SetActive(false);

        // One tile per featured unit, filled by FillTile.
        List<Card> units = GameEvent.FeaturedUnits;

        TileData data = TileData.TileDataBuilder.New()
                                    .WithCreateGameObjectDelegate(CreateGameObjectDelegate)
                                    .WithMinimumWidth(180)
                                    .Build();

        _scroll = ScrollBuilder.New(this)
                                   .WithOrientation(ScrollOrientation.Horizontal)
                                   .WithCameraMask(TilesColliderCharacters)
                                   .BuildScrollableTiles<CharacterInfoTile, Card>(units, FillTile, data);
    }

    /// <summary>
    /// Tile factory for the scroll; every created tile is recorded in _tiles.
    /// </summary>
    private Component CreateGameObjectDelegate()
    {
        CharacterInfoTile tileObj = CharacterInfoTile.New();
        _tiles.Add(tileObj);

        return tileObj;
    }

    private void FillTile(CharacterInfoTile tile, Card card)
    {
        // Passes the screen's RegisterButton so that the tile's button is registered on this
        // screen, together with the event's text on how to obtain the card.
        tile.Fill(card, RegisterButton, GameEvent.GetHowToObtainCardText(card));
    }

    private void ShowLore()
    {
        _labelMessage.gameObject.SetActive(false);
        ScrollBarLore.gameObject.SetActive(true);

        // Tile buttons are unregistered before the scroll that owns the tiles is disposed.
        UnregisterButtons(_tiles);
        _tiles.Clear();

        if (_scroll != null)
        {
            _scroll.Dispose();
        }

        var container = TilesContainer<Event2LoreTile>.TilesContainerBuilder.New()
                                                        .WithItemsPerRow(1)
                                                        .Build();

        // Only the artwork tile gets layout data, a Y offset of 25. The title and body tiles
        // follow in order: event name, lore, rules title, rules body.
        container.AddNewTile((Event2LoreTile tile) =>
                                    tile.FillAssetBundle(GameEvent),
                                    TileData.TileDataBuilder.New().WithPositionOffsetY(25).Build());

        container.AddNewTile((Event2LoreTile tile) =>
                                    tile.FillTitleText(GameEvent.Name));
        container.AddNewTile((Event2LoreTile tile) =>
                                    tile.FillMainText(GameEvent.Lore));
        container.AddNewTile((Event2LoreTile tile) =>
                                    tile.FillTitleText(GameEvent.RulesTitle));
        container.AddNewTile((Event2LoreTile tile) =>
                                    tile.FillMainText(GameEvent.RulesBody));

        _scroll = ScrollBuilder.New(this)
                                    .WithOrientation(ScrollOrientation.Vertical)
                                    .WithCameraMask(TilesColliderLore)
                                    .WithPositionOffsetX (-70f)
                                    .WithScrollBar(ScrollBarLore)
                                    .BuildScrollablePanel(container);
    }

    /// <summary>
    /// Gets each tile's character component and unregisters its button.
    /// </summary>
    private void UnregisterButtons(List<CharacterInfoTile> tiles)
    {
        foreach(CharacterInfoTile tile in tiles)
        {
            var component = (CharacterInfoComponent) tile.CharacterInfoComponentHolder.GetComponentInstance();
            UnregisterButton(component.GetButton());
        }
    }

    /// <summary>
    /// Scroll tile that holds a single character info component in a child object.
    /// </summary>
    public class CharacterInfoTile : MonoBehaviour
    {
        private static GameObject _rootGameObject;

        public ComponentHolder CharacterInfoComponentHolder;

        /// <summary>
        /// Sets the character and message on the component, registers its buttons through the given
        /// delegate and scales it to 65%.
        /// </summary>
        public void Fill(Card card, Action<DorviLor.ButtonBase, System.Action> registerButtonDelegate ,string message)
        {
            var iconComponenet = (CharacterInfoComponent)CharacterInfoComponentHolder
                .GetComponentInstance();
            iconComponenet.CharacterId = card.Id;

            iconComponenet.Message = message;
            iconComponenet.RegisterButtons(registerButtonDelegate);

            iconComponenet.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
        }

        /// <summary>
        /// Builds a root "CharacterInfoTile" object with a child "CharacterInfo" at local zero,
        /// which carries the component holder.
        /// </summary>
        public static CharacterInfoTile New()
        {
            _rootGameObject = new GameObject { name = "CharacterInfoTile" };
            CharacterInfoTile component = _rootGameObject.AddComponent<CharacterInfoTile>();

            var subGameObject = new GameObject { name = "CharacterInfo" };
            subGameObject.transform.parent = _rootGameObject.transform;
            subGameObject.transform.localPosition = Vector3.zero;
            component.CharacterInfoComponentHolder = ComponentHolder.CreateComponentAt<CharacterInfoComponent>(subGameObject);

            return component;
        }
    }
}
