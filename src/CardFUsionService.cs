/*
 * Simulates locally what fusing sacrifice cards into a target card would give, and sends the real
 * fusion request to the remote service. The simulation adds up the XP from each sacrificed card,
 * converts the total to a level through the card's level class, caps it at the card's max level,
 * and prices it from the summed levels. The real fusion gathers the sacrificed ids and clears the
 * target's TargetDatas. It then builds a SharedObject with the target id on its root and one item
 * per sacrificed id. Both tunables are localization texts parsed with int.Parse, which throws if a
 * text is not an integer.
 */
using System;
using System.Collections.Generic;
using Net;
using UnityEngine;

public class CardFusionData
{
    public int FinalXP;
    public int FusionCost;
    public int FinalLevel;
}

public class CardFusionService : AbstractAPI
{
    public CardFusionService()
    {
    }

    public CardFusionData GetXpForSimulatedCardFusion(UserCard cardToFuse, UserCard[] cardsToSacrifice)
    {
        // The running totals start from the target card's own XP and level, so the target's level
        // is part of the cost too.
        var totalXP = cardToFuse.Xp;
        var targetLevel = cardToFuse.Level;

        foreach (var card in cardsToSacrifice)
        {
            // A card's set FuseXpValue is used as it is; otherwise XP is level squared plus a
            // modifier. For example, level 3 with a modifier of 5 gives 9 + 5 = 14.
            var xpFromCard = card.Card.FuseXpValue != null ? (int) card.Card.FuseXpValue : ((int) Math.Pow(card.GetLevel(), 2) + int.Parse(ModelLocator.instance.localizationManager.GetText("FusionService.xpGainedModifier")));
            totalXP = totalXP + xpFromCard;

            if (cardToFuse.Card.Element == card.Card.Element)
            {
                //hey, iguales, le paso más
                totalXP = totalXP + xpFromCard;
            }

            targetLevel = targetLevel + card.Level;
        }

        var futureLevel = cardToFuse.Card.CardLevelClass.GetLevelForXp(totalXP);

        // When the computed level passes MaxLevel, XP is set to the threshold returned for
        // MaxLevel - 1 and the level is pinned to MaxLevel.
        if (futureLevel > cardToFuse.Card.MaxLevel)
        {
            totalXP = cardToFuse.Card.CardLevelClass.GetXpForLevel(cardToFuse.Card.MaxLevel - 1);
            futureLevel = cardToFuse.Card.MaxLevel;
        }

        // For example, a target at level 2 plus sacrifices at levels 3 and 4 gives 9; with a
        // multiplier of 10 the cost is 90.
        var fusionCost = targetLevel * int.Parse(ModelLocator.instance.localizationManager.GetText("FusionService.fusionCostMultiplier"));

        return new CardFusionData {FinalXP = totalXP, FusionCost = fusionCost, FinalLevel = futureLevel};
    }

    public void FuseCard(UserCard cardToFuse, UserCard[] cardsToSacrifice, Action okCallback)
    {
        var unlockedIds = new List<string>();
        foreach (var card in cardsToSacrifice)
        {
            unlockedIds.Add(card.Id);
        }
        
        // TargetDatas is cleared here, before the request is issued.
        cardToFuse.TargetDatas.Clear();
        this.FuseCard(cardToFuse.Id, unlockedIds, okCallback);
    }

    public void FuseCard(string cardIdToFuse, List<string> cardsToSacrifice, Action okCallback)
    {
        var sharedObject = new SharedObject();
        sharedObject.ObjectVar.set("ucid", cardIdToFuse);

        foreach(var ucId in cardsToSacrifice)
        {
            ObjectVar objectVar = new ObjectVar();
            objectVar.set("ucid", ucId);
            sharedObject.addItem(objectVar);
        }

        // Data version updates are switched off for this call, and okCallback is passed as the
        // call's final argument.
        ServiceProvider.Instance.getRemoteService().AllowDataVersionUpdate(false).Call(sharedObject, "cfs", this.GenericEmptyResponse, this.GenericNetworkProblemsHandler, okCallback);
    }

    public void RetrieveNextLevelUserCards(Action<List<UserCard>> okCallback)
    {
        throw new Exception("THIS METHOD IS NOT USED ANYMORE!!");
    }
}   
