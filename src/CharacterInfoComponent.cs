/*
 * Shows a character's star rarity, name and pedestal. In play mode it resolves the card from
 * CharacterId, and its details button opens a CardDetailsPopUp for that card.
 */
using System;

public class CharacterInfoComponent : RalvoNo.AbstractComponentFromPrefab<CharacterInfoComponentData>
{
    /// <summary>
    /// Passed to the details popup when it opens.
    /// </summary>
    public string Message;
    private RarityStarComponent _rarityStars;
    private LabelComponent _labelCharacterName;
    private ButtonComponent _btnDetails;
    private CharacterPedestalComponent _characterPedestal;

    public override void ApplyProperties()
    {
        SetCard();
    }

    public override void SaveObjectsReferences()
    {
        _rarityStars = Find<RarityStarComponent>("Rarity");
        _labelCharacterName = Find<LabelComponent>("LabelCharacterName");
        _characterPedestal = Find<CharacterPedestalComponent>("CharacterPedestalComponent");
        _btnDetails = Find<ButtonComponent>("BtnDetails");
    }

    public override void ShowInEditor()
    {
    }

    public override string PrefabPath
    {
        get { return "Prefabs/Components/CharacterInfoComponent"; }
    }

    private void SetCard()
    {
        if (UnityEngine.Application.isPlaying)
        {
            // A null, empty or whitespace id skips the lookup, as does edit mode, so the
            // serialized rarity and name are shown instead.
            if (Data.CharacterId != null && Data.CharacterId.Trim().Length > 0)
            {
                Card card = ModelLocator.instance.Cards.Get(Data.CharacterId);
                Data.Rarity = card.Rarity.GetStarsCount();
                Data.CardName = card.Name;
                Data.CharacterId = card.Id;
            }
        }

        _rarityStars.Rarity = Data.Rarity;
        _labelCharacterName.Text = Data.CardName;
        _characterPedestal.CardId = Data.CharacterId;
    }

    /// <summary>
    /// Setting the id refreshes the rarity, name and pedestal immediately.
    /// </summary>
    public string CharacterId
    {
        get { return Data.CharacterId; }
        set
        {
            Data.CharacterId = value;
            SetCard();
        }
    }
    
    public void RegisterButtons(Action<DorviLor.ButtonBase, Action> registerButtonDelegate)
    {
        registerButtonDelegate.Invoke(_btnDetails.Button, OnBtnDetailsClicked);
    }

    private void OnBtnDetailsClicked()
    {
        // The popup's Card is looked up inside the setup callback, using whatever CharacterId
        // holds at that time.
        ModelLocator.instance.navigationManager.OpenSection<CardDetailsPopUp>(
            event2CardDetailsPopUp =>
            {
                event2CardDetailsPopUp.Card =
                    ModelLocator.instance.Cards.Get(Data.CharacterId);
                event2CardDetailsPopUp.Message = Message;
            }, false, null);
    }

    public DorviLor.ButtonBase GetButton()
    {
        return _btnDetails.Button;
    }
}
