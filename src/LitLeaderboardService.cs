/*
 * Fetches an event leaderboard and splits the reply into top users and neighbours. The request
 * carries only the event id. The reply handler builds a LitLeaderboardResult and passes it to the
 * caller's callback, which travels through the remote call as its internal parameter.
 */
using System;
using Net;

public sealed class LitLeaderboardService : AbstractAPI
{
    public void GetLeaderboard(string eventId, Action<LitLeaderboardResult> okCallback)
    {
        var sharedRequest = new SharedObject();
        sharedRequest.ObjectVar.set("ev", eventId);

        ServiceProvider.Instance.getRemoteService().Call(sharedRequest, "litleas", GetLeaderboardResult, this.GenericNetworkProblemsHandler, okCallback);
	}

    private void GetLeaderboardResult(SharedObject sharedObject, object internalParams)
    {
        // If internalParams is not an Action of this type, the as-cast yields null and the call
        // throws NullReferenceException.
        var completeResult = new LitLeaderboardResult(sharedObject);
        (internalParams as Action<LitLeaderboardResult>)(completeResult);
    }

}

public sealed class LitLeaderboardResult
{
    /// <summary>
    /// 100 is only the starting capacity, not a limit on entries.
    /// </summary>
    private readonly System.Collections.Generic.List<LeaderboardUser> _neighbours = new System.Collections.Generic.List<LeaderboardUser>(100);
    private readonly System.Collections.Generic.List<LeaderboardUser> _top = new System.Collections.Generic.List<LeaderboardUser>(100);

    public LitLeaderboardResult(SharedObject sharedObject)
    {
        // Each item goes to a list by its mode value. Items with any other or missing mode are
        // dropped, and each list keeps reply order.
        foreach (var objVar in sharedObject.Items)
        {
            String mode = objVar.getString("mode");
            System.Collections.Generic.List<LeaderboardUser> targetList = null;

            if ("tu".Equals(mode))
            {
                targetList = this._top;
            }
            else if ("ne".Equals(mode))
            {
                targetList = this._neighbours;
            }

            if (targetList != null)
            {
                targetList.Add(new LeaderboardUser(objVar));
            }
        }
    }

    /// <summary>
    /// The internal list is returned as it is, so changes made by a caller show up in this result.
    /// </summary>
    public System.Collections.Generic.List<LeaderboardUser> Top
    {
        get
        {
            return this._top;
        }
    }

    public System.Collections.Generic.List<LeaderboardUser> Neighbours
    {
        get
        {
            return this._neighbours;
        }
    }
}
