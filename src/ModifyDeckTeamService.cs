/*
 * Sends the deck layout to the server as one item per dictionary entry, holding the card's id and
 * its position key. A null dictionary throws before any request is built.
 */
using System;
using System.Collections.Generic;
using Net;

public sealed class ModifyDeckTeamService : AbstractAPI
{
    public void ModifyDeckTeam(Dictionary<int, UserCard> deckCards, Action okCallback)
    {
        if (deckCards == null)
        {
            throw new Exception("deckCards dictionary is null!! It must not be null!!");
        }
        else
        {
            var reqSO = new SharedObject();
            foreach (var entry in deckCards)
            {
                ObjectVar newObjVar = new ObjectVar();
                reqSO.addItem(newObjVar);
                // A null card in an entry throws NullReferenceException partway through the build,
                // before any call is made.
                newObjVar.set("uci", entry.Value.Id);
                newObjVar.set("pos", entry.Key);
            }
            ServiceProvider.Instance.getRemoteService().Call(reqSO, "mdt", this.GenericEmptyResponse, this.GenericNetworkProblemsHandler, okCallback);
        }

    }
}
