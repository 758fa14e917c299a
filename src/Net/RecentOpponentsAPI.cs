/*
 * Asks the server for opponent lists, either by country ("goocs" with "ci") or recent ones ("gros"
 * with no request). The caller's callback is passed as internalParams. Both replies go through
 * ProcessRecentOpponents, which keeps only items tagged "actusr" as ActiveUser entries.
 */
using System.Collections.Generic;
using Bean;
using UnityEngine;
using System;

namespace Net
{
	public class RecentOpponentsAPI : AbstractAPI
	{
		public RecentOpponentsAPI() : base()
		{
		}
		
		public void GetOpponentOfCountry(string countryId, Action<List<ActiveUser>> callback)
		{
			SharedObject reqSO = new SharedObject();
			
			ObjectVar reqOV = reqSO.ObjectVar;
			
			reqOV.set("ci", countryId);
			
            ServiceProvider.Instance.getRemoteService().Call(
					reqSO,
					"goocs",
					GetOpponentOfCountryResult,
					GenericNetworkProblemsHandler,
					(object)callback);
		}
		
		private void GetOpponentOfCountryResult(SharedObject resultObj, object internalParams)
		{
			
			// Without a callback, the reply is dropped without being parsed.
			if(internalParams != null)
			{
				(internalParams as Action<List<ActiveUser>>)(ProcessRecentOpponents(resultObj));
			}
		}
		
		public void GetRecentOpps(Action<List<ActiveUser>> callback)
		{
            ServiceProvider.Instance.getRemoteService().Call(
					null,
					"gros",
					InternalGetRecentOppsResponse,
					GenericNetworkProblemsHandler,
					(object)callback);
		}
		
		/// <summary>
		/// Public, so other replies can be filtered the same way. Item order is kept, and a reply
		/// with no matching items gives an empty list.
		/// </summary>
		public List<ActiveUser> ProcessRecentOpponents(SharedObject resultObj)
		{
			List<ActiveUser> recentOpps = new List<ActiveUser>();
			
			foreach (ObjectVar item in resultObj.Items)
			{
				string type = item.getString("_t");
				if ("actusr".Equals(type))
				{
					recentOpps.Add(new ActiveUser(item));
				}
			}
			return recentOpps;
		}
		
		private void InternalGetRecentOppsResponse(SharedObject resultObj, object internalParams)
		{
			if(internalParams != null)
			{
				(internalParams as Action<List<ActiveUser>>)(ProcessRecentOpponents(resultObj));
			}
		}
	}
}
