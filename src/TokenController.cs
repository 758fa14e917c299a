/*
 * Handles energy and currency checks for the current user through one lazily created instance.
 * canUseTokens tests currency and can also spend it. GetTimeForNextToken credits regenerated
 * energy up to the cap before reporting the time left. ScheduleNotificationForEnergyRefill sets
 * one local notification for when energy would be full.
 */
using System;
using UnityEngine;
using DorviLor;
using Native;

public class TokenController
{
	/// <summary>
	/// Returned by GetTimeForNextToken instead of a time string once energy is full.
	/// </summary>
	public const String MAX_ENERGY = "MAX";

	private static TokenController _instance;

	public TokenController()
	{

	}

	public static TokenController Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new TokenController();
			}
			return _instance;
		}
	}

	/// <summary>
	/// An equal balance passes; with persistConsumption false this is only a check and nothing is
	/// removed.
	/// </summary>
	public bool canUseTokens(int tokensToUse, bool persistConsumption)
	{
		UserInfo userInfo = ModelLocator.instance.UserInfo;


		if(userInfo.SoftCurrency >= tokensToUse)
		{
			if(persistConsumption)
			{
				userInfo.RemoveTokens(tokensToUse);
			}
			return true;
		}

		return false;
	}

	

	/// <summary>
	/// Not read-only: it first credits generated energy, capped at the maximum. With Energy 8,
	/// MaxEnergy 10 and 5 generated, it adds 2 and returns MAX_ENERGY; with Energy 3 and 2
	/// generated, it adds 2 and returns the time to the next unit.
	/// </summary>
	public String GetTimeForNextToken()
	{
		UserInfo userInfo = ModelLocator.instance.UserInfo;

		int tokensToAdd = userInfo.TimedSoftCurrencyResource.GetHowManyResourcesToGiveAndResetTime();
		if(userInfo.Energy + tokensToAdd > userInfo.MaxEnergy)
		{
			tokensToAdd = userInfo.MaxEnergy - userInfo.Energy;
		}
		if(tokensToAdd > 0)
		{
			userInfo.AddEnergy(tokensToAdd);
		}
		if(userInfo.Energy >= userInfo.MaxEnergy)
		{
			return MAX_ENERGY;
		}
		else
		{
			return userInfo.TimedSoftCurrencyResource.GetTimeStringForNextResourceGeneration();
		}
	}

	/// <summary>
	/// Does nothing when energy is already full or no user data is available. Otherwise it cancels
	/// every pending notification before scheduling one, so only one stays pending.
	/// </summary>
	public void ScheduleNotificationForEnergyRefill()
	{
		int energyToRegenerate = GetEnergyToRegenerate();
		if(energyToRegenerate <= 0)
		{
			return;
		}
		// Define the notification message and other options
		LocalizationManager locMan = ModelLocator.instance.localizationManager;

		string message = locMan.GetText ("push.energyRefill.push.title");
		string heading = locMan.GetText ("push.energyRefill.push.desc");
		// The cast drops fractional seconds.
		long secondsToEnergyRefill = (long)ModelLocator.instance.UserInfo.TimedSoftCurrencyResource.GetTimeForGenerate(energyToRegenerate).TotalSeconds;

		NativeFactory.Instance.Commons.CancelAllScheduledNotifications();
		NativeFactory.Instance.Commons.ScheduleNotification(secondsToEnergyRefill, message, heading, "icon");
	}

	/// <summary>
	/// Returns MaxEnergy - Energy, or -1 when there is no user info or reading it throws; the
	/// caller treats -1 as nothing to regenerate.
	/// </summary>
	private int GetEnergyToRegenerate()
	{
		UserInfo userInfo = ModelLocator.instance.UserInfo;
		try
		{
			if(userInfo != null)
			{
				return userInfo.MaxEnergy - userInfo.Energy;
			}
		}
		catch(Exception)
		{

		}

		return -1;
	}

}
