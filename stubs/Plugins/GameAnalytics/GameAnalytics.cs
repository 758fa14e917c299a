// Stand-in for the GameAnalytics Unity SDK (GA, GA.API, GA_User, GA_Design): keeps what it is given; nothing is sent.
using System.Collections.Generic;

public static class GA
{
	public static readonly GA_API API = new GA_API();
}

public class GA_API
{
	public readonly GA_Design Design = new GA_Design();
	public readonly GA_User User = new GA_User();
}

public class GA_Design
{
	/// <summary>Every design event given, in order.</summary>
	public readonly List<KeyValuePair<string, float>> Events = new List<KeyValuePair<string, float>>();

	public void NewEvent(string eventName, float eventValue)
	{
		Events.Add(new KeyValuePair<string, float>(eventName, eventValue));
	}
}

public class GA_User
{
	public enum Gender { Unknown, Male, Female }

	public Gender gender { get; private set; }
	public int? birthYear { get; private set; }
	public int? friendCount { get; private set; }

	public void NewUser(Gender gender, int? birthYear, int? friendCount)
	{
		this.gender = gender;
		this.birthYear = birthYear;
		this.friendCount = friendCount;
	}
}
