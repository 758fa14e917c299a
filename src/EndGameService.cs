/*
 * Reports the end of a single-player game to the remote service, and maps a count of elite
 * leaderboard finishes to a localized title and a sprite id. The request is built in layers.
 * Location, total damage and gameplay id go on the root. Then come one item per used card and one
 * per used potion, and finally the result type on the root. The reply is wrapped in EndGameData
 * together with the game's location. It then reaches the caller's callback, which travels through
 * the remote call as its internal parameter.
 */
using System;
using System.Collections.Generic;
using Net;
using UnityEngine;

public sealed class EndGameService : AbstractAPI
{

    public void EndSinglePlayerGame(GameResultData grd, SinglePlayerGameData spgd, Action<EndGameData> okCallback)
    {
        var reqSO = new SharedObject();
        // A null spgd throws before any request is built or sent; grd is not checked here and is
        // dereferenced later during the build.
        if (spgd == null)
        {
            throw new Exception("EndSinglePlayerGame CALLED BUT SinglePlayerGameData spgd IS NULL!!!");
        } else
        {
            BuildRequestForSpGame(reqSO, grd, spgd);
        }

        // The delegate captures grd, so the location from the request side is paired with the
        // reply. internalParams is the okCallback handed to Call below, cast back; if that cast
        // fails, Invoke throws NullReferenceException.
        RemoteService.HandleServiceResult endGameSpResult = delegate(SharedObject resultObj, object internalParams)
        {
            (internalParams as Action<EndGameData>).Invoke(new EndGameData(resultObj, grd.location));
        };

        // Data version updates are switched off for this call.
        ServiceProvider.Instance.getRemoteService().AllowDataVersionUpdate(false).Call(reqSO,"espgs", endGameSpResult,
            this.GenericNetworkProblemsHandler, okCallback);
    }

    public string GetChampionTitle(UserInfo user, out string spriteId)
    {
        return GetChampionTitle(user.TimesTopRanked, out spriteId);	
    }

    /// <summary>
    /// A count of 0 returns empty strings without a localization lookup. Counts 1 to 8 each have
    /// their own title, 9 to 28 share titles in pairs, and 29 to 55 share them in threes. Any other
    /// value, including negatives and counts above 55, falls to the default. For example, 30 gives
    /// the zircon title, while 56 and -1 both give ruby.
    /// </summary>
    public string GetChampionTitle(int timesBeingEliteLeaderboard, out string spriteId)
    {
        switch (timesBeingEliteLeaderboard)
        {
            case 0: spriteId = ""; return "";
            case 1: spriteId = "ambarChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Amber");
            case 2: spriteId = "ivoryChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Ivory");
            case 3: spriteId = "coralChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Coral");
            case 4: spriteId = "quartzChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Quartz");
            case 5: spriteId = "obsidianChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Obsidian");
            case 6: spriteId = "bloodstoneChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Bloodstone");
            case 7: spriteId = "moonstoneChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Moonstone");
            case 8: spriteId = "citrineChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Citrine");
            case 9:
            case 10: spriteId = "amethystChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Amethyst");
            case 11:
            case 12: spriteId = "jasperChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Jasper");
            case 13:
            case 14: spriteId = "pearlChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Pearl");
            case 15:
            case 16: spriteId = "agateChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Agate");
            case 17:
            case 18: spriteId = "jadeChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Jade");
            case 19:
            case 20: spriteId = "onyxChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Onyx");
            case 21:
            case 22: spriteId = "berylChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Beryl");
            case 23:
            case 24: spriteId = "turquoiseChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Turquoise");
            case 25:
            case 26: spriteId = "sunstoneChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Sunstone");
            case 27:
            case 28: spriteId = "topazChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Topaz");
            case 29:
            case 30:
            case 31: spriteId = "zirconChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Zircon");
            case 32:
            case 33:
            case 34: spriteId = "aquamarineChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Aquamarine");
            case 35:
            case 36:
            case 37: spriteId = "tourmalineChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Tourmaline");
            case 38:
            case 39:
            case 40: spriteId = "tanzaniteChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Tanzanite");
            case 41:
            case 42:
            case 43: spriteId = "opalChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Opal");
            case 44:
            case 45:
            case 46: spriteId = "alexandriteChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Alexandrite");
            case 47:
            case 48:
            case 49: spriteId = "sapphireChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Sapphire");
            case 50:
            case 51:
            case 52: spriteId = "diamondChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Diamond");
            case 53:
            case 54:
            case 55: spriteId = "esmeraldChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Emerald");
            default: 
                spriteId = "rubyChampion"; return ModelLocator.instance.localizationManager.GetText("ChampionTitle", "Ruby");
        }
    }

    /// <summary>
    /// Null ids in cardsUsed are skipped. Every other id, including repeats, becomes its own item
    /// tagged through the "_t" key.
    /// </summary>
    void AddUsedCards(SharedObject reqSO, GameResultData grd)
    {
        foreach (string ucid in grd.cardsUsed)
        {
            if (ucid != null)
            {
                ObjectVar usrc = new ObjectVar();
                reqSO.addItem(usrc);
                usrc.set("_t", "usrc");
                usrc.set("uci", ucid);
            }
        }
    }

    void AddUsedPotions(SharedObject reqSO, GameResultData grd)
    {
        // Only POTION-type items are sent. A null dictionary adds nothing, and each potion id
        // gives one item carrying its used quantity.
        Dictionary<string, int> potions = grd.inventoryResultData.GetItemsUsedWithType(ArticleType.POTION);
        if (potions != null)
        {
            foreach (KeyValuePair<string, int> entry in potions)
            {
                ObjectVar usrpot = new ObjectVar();
                reqSO.addItem(usrpot);
                usrpot.set("_t", "usrpot");
                usrpot.set("potid", entry.Key);
                usrpot.set("potqty", entry.Value);
            }
        }
    }

    /// <summary>
    /// Fields that only a single-player game has are set on the root before the parts every game
    /// request carries.
    /// </summary>
    void BuildRequestForSpGame(SharedObject reqSO, GameResultData grd, SinglePlayerGameData spgd)
    {
        var reqObj = reqSO.ObjectVar;
        reqObj.set("loc", grd.location);
        reqObj.set("tdad", grd.TotalDamageDone);
        reqObj.set("gpyid", spgd.GameplayId);
        BuildRequest(reqSO, grd);
    }

    /// <summary>
    /// Items are appended in order: used cards first, then potions; the result type is set on the
    /// root last.
    /// </summary>
    void BuildRequest(SharedObject reqSO, GameResultData grd)
    {
        AddUsedCards(reqSO, grd);
        AddUsedPotions(reqSO, grd);
        reqSO.ObjectVar.set("res", grd.result.Type);
    }
}
