/*
 * A reward given at the end of an event to players whose rank falls within an inclusive range, for
 * example ranks 1 to 10.
 */
using Memory;
using Net;

public class FinishedEventRewards : AbstractGameData
{
  public FinishedEventRewards(ObjectVar other) : base(other) { }

  public override void AddNewInstanceToModel()
  {
    ModelLocator.instance.FinishedEventRewards.Add(this);
  }

  public string EventId
  {
    get { return getString("eid"); }
  }

	public int MinInclusiveRank
  {
    get { return getNotNullInteger("mir"); }
  }
	
  public int MaxInclusiveRank
  {
    get { return getNotNullInteger("mar"); }
  }

  public Reward Reward
  {
    get { return new Reward(getString("rew")); }
  }

	public static FinishedEventRewards NewFinishedEventRewards(string eventId, int minInclusiveRank, int maxInclusiveRank, string rewardStringObject)
	{
		ObjectVar data = new ObjectVar();
		data.set("_t", "ferws");
		// The id joins all four values with '_', so "ev", 1, 10 and reward "r" give "ev_1_10_r".
		data.set("_i", eventId + "_" + minInclusiveRank + "_" + maxInclusiveRank + "_" + rewardStringObject);
		
		data.set("eid", eventId);
		data.set("mir", (int?)minInclusiveRank);
		data.set("mar", (int?)maxInclusiveRank);
		data.set("rew", rewardStringObject);
		
		return new FinishedEventRewards(data);
	}
}
