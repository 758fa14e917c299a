/*
 * Shows a pop-up with details of a battle character or potion that the player taps.
 * ReadingParameters copies the characters, the current attack target and the HUD inventory from
 * the World into stateData. Opening hides both pop-ups and gathers the inventory's potion tiles,
 * and DoInAnimation moves every character in depth. GoOnState then starts a selector over the
 * potion tiles and characters, whose taps go to TryShowInfoOfItem; that method closes any open
 * pop-up and opens the one matching the item. On leaving, DoOutAnimation disposes the selector and
 * GoOffState puts the characters back where DoInAnimation found them.
 */
using System;
using System.Collections.Generic;

using Commons;
using RalvoNo;

using UnityEngine;


public class CharacterInfoPopUp : ScreenWithBack<CharacterInfoPopUp.ScreenState>
{
    #region Properties
    public GameObject starIcon;
    public GameObject starContainer;
    public ScreenTransitionManager popUp;
    public ScreenTransitionManager popUpPotions;
    public GameObject popUpContainer;
    public GameObject popUpContainerPotions;
    public BattleCardDetailComponent popUpInfoCard;

    public tk2dTextMesh txtPotionName;
    public tk2dTextMesh txtInfo;
    public tk2dTextMesh txtInfo2;
    public RewardLittleComponent PotionComponent;
    public List<PotionTile> potionTileList;

    public float sideOffset = 70f;

    /// <summary>
    /// True while either pop-up is showing; the show methods fade a pop-up in only when it is
    /// false, and TryClosePopUp clears it.
    /// </summary>
    private bool _isPopUpOpened;

    private CharacterSelectorTester<ISelectableItem> _itemsSelectorTester;

    #endregion

    private ModelLocator loc { get { return ModelLocator.instance; } }


    #region Screen

    public override void Reset() { }

    protected override void BackClicked()
    {
        // Stops the selector first, so no tap can reopen a pop-up while the screen closes.
        SetInteractivity(false);

        TryClosePopUp(Close);
    }
    #endregion
    #region Opening

    protected override void Opening()
    {
        base.Opening();

        // Both components are looked up by child path under this object, replacing whatever the
        // inspector set.
        popUpInfoCard = AbstractComponent.Find<BattleCardDetailComponent>("Centered/PopUpContainer/PopUp/CardDetailComponent", gameObject);
        PotionComponent = AbstractComponent.Find<RewardLittleComponent>("Centered/PopUpContainerPotions/PopUp/potionComponent", gameObject);

        popUp.gameObject.SetActive(false);
        popUpPotions.gameObject.SetActive(false);

        _isPopUpOpened = false;

        GameObject inventory = stateData.InventoryGameObject;
        inventory.transform.position = GameObjectUtils.SetZ(inventory.transform.position, popUpPotions.gameObject.transform.position.z);
        // Takes tiles with 0 as first argument, as many as there are battle items but no more than
        // the grid's columns; with 3 items and 5 columns, tiles (0,0) to (0,2) are added.
        for (int i = 0; i < loc.UserInfo.ItemsInventoryForBattle.Count && i < stateData.InventoryList.cols; i++)
        {
            potionTileList.Add(stateData.InventoryList.GetTile(0, i));
        }
    }

    protected override void DoInAnimation()
    {
        // Depth gap between the pop-up and the background; each character's parent is shifted by
        // it, and the old position is saved for GoOffState.
        float offset = popUp.transform.position.z - stateData.offsetReferences.position.z;

        foreach (CharacterState character in stateData.characters)
        {
            Vector3 pos = character.controller.transform.parent.position;
            stateData.charactersOriginalPos.Add(pos);
            pos.z += offset;
            character.controller.transform.parent.position = pos;

            character.controller.TryHideTargetSpot();
            character.controller.infoSpotVisible = false;
        }

        base.DoInAnimation();
    }

    protected override void GoOnState()
    {
        base.GoOnState();

        // The one-argument constructor makes taps and long taps both show info.
        _itemsSelectorTester = new CharacterSelectorTester<ISelectableItem>(TryShowInfoOfItem);
        _itemsSelectorTester.StartSelection(GetAllSelectableItems());

        // Opens with the current attack target's card when ReadingParameters found it among the
        // characters.
        if (stateData.hasCharacterInfo)
            TryShowInfoOfItem(stateData.characterInfo);
    }

    private List<ISelectableItem> GetAllSelectableItems()
    {
        List<ISelectableItem> toReturn = new List<ISelectableItem>();
        // Potions come first, then characters; the selector matches a tapped collider against this
        // list.
        potionTileList.ForEach(toReturn.Add);
        stateData.characters.ForEach(toReturn.Add);
        return toReturn;
    }

    #endregion
    #region Closing

    protected override void DoOutAnimation()
    {
        TryDestroySelectors();

        base.DoOutAnimation();
    }

    protected override void GoOffState()
    {
        // Index i of charactersOriginalPos pairs with index i of characters, as DoInAnimation
        // filled it in that order.
        for(int i = 0; i<stateData.charactersOriginalPos.Count; i++)
        {
            stateData.characters[i].controller.transform.parent.position = stateData.charactersOriginalPos[i];
            stateData.characters[i].controller.TryShowTargetSpot();
            stateData.characters[i].controller.infoSpotVisible = false;
        }

        base.GoOffState();
    }

    private void TryDestroySelectors()
    {
        if (_itemsSelectorTester != null)
        {
            _itemsSelectorTester.Dispose();
            _itemsSelectorTester = null;
        }
    }

    public override void Dispose()
    {
        TryDestroySelectors();

        base.Dispose();
    }
    #endregion

    public override void SetInteractivity(bool enabled)
    {
        base.SetInteractivity(enabled);

        if (_itemsSelectorTester != null)
        {
            // EndSelection drops the item list, so re-enabling passes a freshly built one.
            if (enabled)
                _itemsSelectorTester.StartSelection(GetAllSelectableItems());
            else
                _itemsSelectorTester.EndSelection();
        }
    }

    #region Info Methods

    private void TryShowInfoOfItem(ISelectableItem selectableItem)
    {
        // Closing first resets _isPopUpOpened, so the pop-up for the new item always fades in; an
        // item of neither type, or null from a tap on nothing, just leaves both closed.
        TryClosePopUp(null);

        if (selectableItem is CharacterState)
            TryShowInfoCharacter((CharacterState)selectableItem);
        else
        {
            PotionTile potion = selectableItem as PotionTile;
            if (potion != null)
                TryShowInfoPotion(potion);

        }
    }

    private void TryShowInfoCharacter(CharacterState character)
    {
        //update component
        popUpInfoCard.SetUserCard(character);

        if (!_isPopUpOpened)
        {
            popUp.gameObject.SetActive(true);
            popUpPotions.gameObject.SetActive(false);
            popUp.PlayFadeIn();

            _isPopUpOpened = true;
        }

        Vector3 pos = popUpContainer.transform.localPosition;
        // Characters on the "opp" side get the card at -sideOffset, any other at +sideOffset; with
        // the default 70 that is x = -70 or 70.
        pos.x = sideOffset * (character.side == "opp" ? -1 : 1);
        popUpContainer.transform.localPosition = pos;
    }
    private void TryShowInfoPotion(PotionTile potion)
    {
        if (potion != null)
        {
            Potion potionInfo = potion.potionInfo.data;

            //update component
            txtPotionName.text = potionInfo.Name;
            txtInfo.text = potionInfo.Description;
            txtInfo2.text = potionInfo.Description;
            // The reward component is given the potion's Id under type "Potion" with amount 1.
            PotionComponent.Reward = new Reward("Potion", potionInfo.Id, 1);

            if (!_isPopUpOpened)
            {   
                popUp.gameObject.SetActive(false);
                popUpPotions.gameObject.SetActive(true);
                popUpPotions.PlayFadeIn();

                _isPopUpOpened = true;
            }
        }
        else
        {

            TryClosePopUp(null);
        }
    }

    private void TryClosePopUp(Action onEnded)
    {
        // onEnded runs whether or not a pop-up was open, so BackClicked always reaches Close.
        if (_isPopUpOpened)
        {
            popUp.gameObject.SetActive(false);
            popUpPotions.gameObject.SetActive(false);

            _isPopUpOpened = false;
        }

        if (onEnded != null)
            onEnded();
    }

    #endregion

    #region Screen Data
    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);

        // parameters must be a ScreenData; any other type throws at this cast.
        CharacterInfoPopUp.ScreenData data = (CharacterInfoPopUp.ScreenData)parameters;
        CharacterState selected = data.world.hud.inputManager.currentAttackTarget;
        stateData.characters = data.characters;
        stateData.offsetReferences = data.world.backgroundContainer;
        // The HUD's attack target is kept only if it is one of the characters this screen shows,
        // else null.
        stateData.characterInfo = selected != null && data.characters.Contains(selected) ? selected : null;
        stateData.InventoryGameObject = data.world.hud.inventoryLayer;
        stateData.InventoryList = data.world.hud._inventoryTiles;
    }

    protected override CharacterInfoPopUp.ScreenState GetNewStateData()
    {
        return new CharacterInfoPopUp.ScreenState();
    }

    /// <summary>
    /// Per-opening data, made by GetNewStateData and filled in ReadingParameters, Opening and
    /// DoInAnimation.
    /// </summary>
    public class ScreenState
    {
        public List<CharacterState> characters;
        public List<Vector3> charactersOriginalPos = new List<Vector3>();
        public CharacterState characterInfo;
        public Transform offsetReferences;
        public GameObject InventoryGameObject;
        public TilesCreator<PotionTile> InventoryList;
        public string specialName = string.Empty;
        public string specialInfo = string.Empty;
        public string cardClass = string.Empty;
        public string cardElement = string.Empty;
        public bool hasCharacterInfo { get { return characterInfo != null; } }
    }

    public class ScreenData
    {
        public List<CharacterState> characters;
      
        public World world;
        public ScreenData(List<CharacterState> characters, World world)
        {
            this.characters = characters;
            this.world = world;
        }
    }
    #endregion
}
