using System;
using System.Collections.Generic;

using Net;

/// <summary>
/// Holds fetched recommended opponents and hands them out one per call, calling the server only
/// when the cache is empty.
/// </summary>
public class RetrieveRecommendedOpponentsService : AbstractAPI 
{
	#region Fields
	
	private readonly List<RecommendedOpponent> _recommendedOpponents = new List<RecommendedOpponent>();
	
	#endregion // Fields
	
	#region Instance management
	
	/// <summary>
	/// Initializes a new instance of the <see cref="RetrieveRecommendedOpponentsService" /> class.
	/// </summary>
	public RetrieveRecommendedOpponentsService()
	{
	}
	
	#endregion // Instance management
	
	#region Service API specific methods
	
	/// <summary>
	/// Retrieves the recommended adversaires.
	/// </summary>
	/// <param name="okCallback">Ok callback.</param>
	public void RetrieveRecommendedOpponents(Action<RecommendedOpponent> okCallback)
	{
		// A cached opponent is served at once without a server call and is removed so the same one
		// is never given twice.
		if (_recommendedOpponents.Count != 0) 
		{
			RecommendedOpponent opponent = _recommendedOpponents[0];
			_recommendedOpponents.Remove(opponent);
			okCallback(opponent);
		} 
		else 
		{
			ServiceProvider.Instance.getRemoteService()
				.Call(null, "rros", RetrieveRecommendedOpponentsResultHandler, GenericNetworkProblemsHandler, okCallback);
		}
	}
	
	private void RetrieveRecommendedOpponentsResultHandler(SharedObject resultObj, object internalParams) 
	{
		foreach (ObjectVar obj in resultObj.Items) 
		{
			string type = obj.getString("_t");
			if ("reop".Equals(type)) 
			{
				_recommendedOpponents.Add(new RecommendedOpponent(obj));
			}
		}
		
		if(internalParams != null) 
		{
			// Hands over the default value when the response held no "reop" items, since the list is then empty.
			// Leftover opponents stay cached for later calls.
			RecommendedOpponent opponent = _recommendedOpponents.Count != 0 ? _recommendedOpponents[0] : default(RecommendedOpponent);
			_recommendedOpponents.Remove(opponent);
			(internalParams as Action<RecommendedOpponent>)(opponent);
		}
	}
	
	#endregion // Service API specific methods
}
