/*
 * Calls the tournament services and turns their replies into Tournament objects; it also keeps a
 * cached count of players per tournament type. Each tournament request is built by a public method
 * and sent through CallTournamentService. That method wraps the caller's callback in a closure
 * that holds the tournament type, and the closure travels as internalParams until
 * TournamentAPIResultHandler invokes it. The counts are parsed once and kept in a static field
 * shared by all instances.
 */
using System;
using System.Collections.Generic;
using Bean;
using UnityEngine;

namespace Net
{
	public class TournamentAPI : AbstractAPI {
		
		public const int MILLIS_BETWEEN_SERVICE_CALLS = 1000;
		
		private static Dictionary<string, int> _usersQuantitiesCached;
		
		public void SubscribeToPendingTournamentService(BasicTournamentType type, Action<Tournament> callback) {
			SharedObject reqSO = new SharedObject();
			ObjectVar reqObj = reqSO.ObjectVar;
			reqObj.set("_t", type.GetCode());
			
			CallTournamentService("stpts", reqSO, callback, type);
		}
		
		public void EndTournamentGameService(Tournament tournament, TournamentMatch tournamentMatch, string gameId, GameplayData gpd, Action<Tournament> callback) {
			SharedObject reqSO = new SharedObject();
			ObjectVar reqObj = reqSO.ObjectVar;
			reqObj.set("_i", tournament.Id);
			reqObj.set("mi", tournamentMatch.Id);
			reqObj.set("gn", gameId);
			
			// The gameplay data is sent as an item of the request, alongside the ids.
			reqSO.addItem(gpd);
			
			CallTournamentService("etgs", reqSO, callback, tournament.Type);
		}
		
		public void GetCurrentTournamentInfoService(Tournament tournament, Action<Tournament> callback) {
			SharedObject reqSO = new SharedObject();
			ObjectVar reqObj = reqSO.ObjectVar;
			reqObj.set("_i", tournament.Id);
			reqObj.set("_t", tournament.Type.GetCode());
			
			CallTournamentService("gctis", reqSO, callback, tournament.Type);
		}
		
		public void GetUsersPlayingTournamentsQuantities(Action<Dictionary<string, int>> okCallback)
		{
			// Once cached, callers get the same dictionary with no request, so a change one caller
			// makes to it is seen by later callers.
			if(_usersQuantitiesCached != null)
			{
				okCallback(_usersQuantitiesCached);
				
				return;
			}
			
            ServiceProvider.Instance.getRemoteService().Call(
					null,
					"upts",
					UsersQuantityResultHandler, 
					GenericNetworkProblemsHandler,
					(object)okCallback);
		}
		
		private void CallTournamentService(string serviceId, SharedObject reqSO, Action<Tournament> callback, BasicTournamentType type) {
			// The Tournament is built with the type known when the request was made. A null
			// callback only skips the delivery.
			Action<SharedObject> internalCallback = (SharedObject resSO) => {
				Tournament tournament = new Tournament(resSO, type);
				if (callback != null) {
					callback(tournament);
				}
			};
			
            ServiceProvider.Instance.getRemoteService().Call(
					reqSO, 
					serviceId, 
					TournamentAPIResultHandler, 
					GenericNetworkProblemsHandler,
					(object)internalCallback,
					true,
					true,
					15);
		}

		private void TournamentAPIResultHandler(SharedObject resultObj, object internalParams)
		{
			if(internalParams != null)
			{
				(internalParams as Action<SharedObject>)(resultObj);
			}
		}
		
		private void UsersQuantityResultHandler(SharedObject resultObj, object internalParams)
		{
			// The cache is assigned only after parsing completes, so a malformed reply leaves it unset
			// and later calls contact the server again.
			Dictionary<string, int> quantities = new Dictionary<string, int>();
			
			// Parses "uqtt" values such as "x:3;y:5;" into {x:3, y:5}, dropping the empty entry
			// after the last ';'. A repeated key, an entry without ':' or a non-integer count
			// throws.
			string serializedQuantitiesByType = resultObj.ObjectVar.getString("uqtt");
			// separated by "types"
			string[] individualTypesQuantities = serializedQuantitiesByType.Split (new Char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
			foreach(string quantityOfType in individualTypesQuantities)
			{
				string[] splittedItem = quantityOfType.Split(new Char[] {':'});
				
				quantities.Add(splittedItem[0], int.Parse(splittedItem[1]));
			}
			_usersQuantitiesCached = quantities;
			
			if(internalParams != null)
			{
				(internalParams as Action<Dictionary<string, int>>)(_usersQuantitiesCached);
			}
		}
	}
}
