using System;

using Net;

public class RedeemDailyRewardService : AbstractAPI 
{
	#region Instance management
	
	/// <summary>
	/// Initializes a new instance of the <see cref="RedeemDailyRewardService" /> class.
	/// </summary>
	public RedeemDailyRewardService()
	{
	}
	
	#endregion // Instance management
	
	#region Service API specific methods

	/// <summary>
	/// Checks for daily reward. Centralized method.
	/// </summary>
	public void CheckForDailyReward(Action okCallback)
	{
		ServiceProvider.Instance.getRemoteService()
			.Call(null, "cfdrws", GenericEmptyResponse, GenericNetworkProblemsHandler, okCallback);
	}

	/// <summary>
	/// Redeems the daily reward. Centralized method.
	/// </summary>
	public void RedeemDailyReward(Action<DailyRewardWeek> okCallback)
	{
		ServiceProvider.Instance.getRemoteService()
			.Call(null, "rdrs", ResultHandler, GenericNetworkProblemsHandler, okCallback);
	}

	/// <summary>
	/// The callback is cast with "as", so a callback of another type becomes null and throws when
	/// invoked.
	/// </summary>
	private void ResultHandler(SharedObject resultObj, object internalParams) 
	{
		DailyRewardWeek dailyRewardWeek = new DailyRewardWeek(resultObj.ObjectVar);

		(internalParams as Action<DailyRewardWeek>)(dailyRewardWeek);
	}

	#endregion // Service API specific methods
}
