/*
 * Fetches battle logs from the "gadls" remote service and hands them to the caller split into
 * attack and defense lists, each sorted by time since last access.
 */
using System;
using System.Collections.Generic;

using Net;

public class LogComparer : Comparer<BattleLog>
{
   // Compares by time since last access
   public override int Compare(BattleLog x, BattleLog y)
   {
   	   // Ascending order, so the log with the fewest minutes since last access comes first.
   	   return x.GetTimeSinceLastAccess.CompareTo(y.GetTimeSinceLastAccess);
   }
}

public class RetrieveBattleLogService : AbstractAPI 
{
	#region Instance management
	
	/// <summary>
	/// Initializes a new instance of the <see cref="RetrieveBattleLogService" /> class.
	/// </summary>
	public RetrieveBattleLogService()
	{
	}
	
	#endregion // Instance management
	
	#region Service API specific methods
	
	/// <summary>
	/// Retrieves the log. Centralized method.
	/// </summary>
	public void RetrieveLogs(Action<List<BattleLog>, List<BattleLog>> okCallback)
	{
		ServiceProvider.Instance.getRemoteService()
			.Call(null, "gadls", RetrieveLogsResultHandler, GenericNetworkProblemsHandler, okCallback);
	}
	
	private void RetrieveLogsResultHandler(SharedObject resultObj, object internalParams) 
	{
		List<BattleLog> attackLogs = new List<BattleLog>();
		List<BattleLog> defenseLogs = new List<BattleLog>();
		
		LogComparer logComparer = new LogComparer();
		
		foreach (ObjectVar battleLogVar in resultObj.Items) 
		{
			// Items of any other "_t" type are skipped.
			if (BattleLog.BATTLE_LOG_TYPE.Equals( battleLogVar.getString("_t") )) 
			{
				BattleLog battleLog = new BattleLog(battleLogVar);
				// Works because LogTypeEnum.valueOf returns the static instances; every non-attack
				// log goes to the defense list.
				if(LogTypeEnum.ATTACK.Equals(battleLog.Type)) 
				{
					attackLogs.Add(battleLog);
				} 
				else 
				{
					defenseLogs.Add(battleLog);
				}
			}
		}
		
		attackLogs.Sort(logComparer);
		defenseLogs.Sort(logComparer);
		
		// With no callback given, the logs are built and sorted but then discarded.
		if(internalParams != null) 
		{
			(internalParams as Action<List<BattleLog>, List<BattleLog>>)(attackLogs, defenseLogs);
		}
	}
	
	#endregion // Service API specific methods
}
