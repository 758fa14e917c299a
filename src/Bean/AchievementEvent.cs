namespace Bean
{
	/// <summary>
	/// An event that counts toward achievements (AchievementAPI.RegisterProgress).
	/// </summary>
	public class AchievementEvent
	{
	}
}
