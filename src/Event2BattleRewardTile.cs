/*
 * Displays one battle reward as a name label, a description and either a card pedestal or a reward
 * picture. One Fill overload takes a Reward, and the other takes an amount of event points and
 * builds a placeholder reward only to pick the picture. The labels and the pedestal are found by
 * child name; the picture objects are set in the editor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalvoNo;

public class Event2BattleRewardTile : RalvoNo.Section
{
    private LabelComponent _labelRewardName;
    private LabelComponent _labelRewardText;
    private CharacterPedestalComponent _characterPedestal;
    public tk2dSprite PicReward;
    public BoxCollider PicRewardContainer;
    public tk2dSpriteCollectionData BotonesSpriteCollectionData;

    protected override void RegisterButtons()
    {}

    protected override void Opening()
    {
    }

    /// <summary>
    /// The name reads as the reward text, then " x ", then the quantity. Card rewards show the
    /// scaled-down pedestal instead of the picture.
    /// </summary>
    public void Fill(Reward reward, String text)
    {
        _labelRewardName.Text = reward.StringRepresentation + " x " + reward.Quantity;
        _labelRewardText.Text = text;

        if (reward.IsCard)
        {
            _characterPedestal.gameObject.SetActive(true);
            PicReward.gameObject.SetActive(false);
            _characterPedestal.CardId = reward.Card.Id;
            _characterPedestal.gameObject.transform.localScale = new Vector3(0.450f, 0.450f, 1f);
        }
        else
        {
            _characterPedestal.gameObject.SetActive(false);
            PicReward.gameObject.SetActive(true);
            RewardPicture.SetReward(PicRewardContainer, reward);
        }
    }

    /// <summary>
    /// Shows a point amount; 30 points, for example, gives the label "30 EP". The Reward built here
    /// serves only to choose the picture, while the label carries the real amount.
    /// </summary>
    public void Fill(int points, String text)
    {
        Reward reward = new Reward("EP", "1", 1);
        _characterPedestal.gameObject.SetActive(false);
        PicReward.gameObject.SetActive(true);
        _labelRewardName.Text = points + " EP";
        _labelRewardText.Text = text;
        RewardPicture.SetReward(PicRewardContainer,reward);
    }

    protected override void SaveObjectsReferences()
    {
        _labelRewardName = RalvoNo.AbstractComponent.Find<LabelComponent>("LabelRewardName", gameObject);
        _labelRewardText = RalvoNo.AbstractComponent.Find<LabelComponent>("LabelRewardText", gameObject);
        _characterPedestal = RalvoNo.AbstractComponent.Find<CharacterPedestalComponent>("CharacterPedestal", gameObject);
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {        
    }
}
