/*
 * Turns the time since a user's last activity into localized text from the "Activity" group. The
 * first bracket whose limit exceeds the span is used. For example, 90 minutes gives
 * tileActiveHour, 5 hours 30 minutes gives tileActiveHours with 5, and 20 days gives
 * tileActiveWeeks with 2.
 */
using System;

public class TurnTimeMaker
{
	private static readonly TimeSpan LIMIT_2_MINUTES_AGO = TimeSpan.FromMinutes(2);
	private static readonly TimeSpan LIMIT_60_MINUTES_AGO = TimeSpan.FromMinutes(60);
	private static readonly TimeSpan LIMIT_2_HOURS_AGO = TimeSpan.FromHours(2);
	private static readonly TimeSpan LIMIT_24_HOURS_AGO = TimeSpan.FromHours(24);
	private static readonly TimeSpan LIMIT_2_DAYS_AGO = TimeSpan.FromDays(2);
	private static readonly TimeSpan LIMIT_7_DAYS_AGO = TimeSpan.FromDays(7);
	private static readonly TimeSpan LIMIT_2_WEEKS_AGO = TimeSpan.FromDays(14);
	private const int DAYS_IN_WEEK = 7;
	
	private static ModelLocator loc { get { return ModelLocator.instance; } }

	public static string GetTimeText(TimeSpan lastActivity)
	{
		if (lastActivity < LIMIT_2_MINUTES_AGO)
			return GetText("tileActiveMinute");

		if (lastActivity < LIMIT_60_MINUTES_AGO)
			return GetText("tileActiveMinutes", lastActivity.Minutes);

		if (lastActivity < LIMIT_2_HOURS_AGO)
			return GetText("tileActiveHour");

		if (lastActivity < LIMIT_24_HOURS_AGO)
			return GetText("tileActiveHours", lastActivity.Hours);

		if (lastActivity < LIMIT_2_DAYS_AGO)
			return GetText("tileActiveDay");

		if (lastActivity < LIMIT_7_DAYS_AGO)
			return GetText("tileActiveDays", lastActivity.Days);

		if (lastActivity < LIMIT_2_WEEKS_AGO)
			return GetText("tileActiveWeek");
		
		// Integer division, so 20 days counts as 2 weeks.
		return GetText("tileActiveWeeks", lastActivity.Days / DAYS_IN_WEEK);
	}
	
	private static string GetText(string id)
	{
		// Keys without a number are still formatted with an empty argument.
		return GetText(id, string.Empty);
	}
	
	private static string GetText(string id, object parameter)
	{
		return string.Format(loc.localizationManager.GetText("Activity", id), parameter);
	}
}
