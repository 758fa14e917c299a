/*
 * An event point milestone of a game event, with the reward granted on reaching it; it is either
 * loaded from "ecprw" rows or built locally.
 */
using Net;

/// <summary>
/// Holds the data about EventCheckpoints
/// </summary>
public class EventCheckpoint : AbstractGameData
{
  public EventCheckpoint(ObjectVar other) : base(other) { }

  public override void AddNewInstanceToModel()
  {
    ModelLocator.instance.EventCheckpoints.Add(this);
  }

  public string EventId
  {
    get { return this.getString("eid"); }
  }

  public int EventPoints
  {
    get { return this.getNotNullInteger("ep"); }
  }

  public Reward Reward
  {
    get { return new Reward(this.getString("rew")); }
  }

  public bool HighlightReward
  {
    get { return this.getBooleanNullIsFalse("ehl"); }
  }

  public static EventCheckpoint NewEventCheckpoint(string eventId, int eventPoints, string rewardStringObject, bool highlightReward)
  {
    // Builds the same fields a loaded row carries; the id is the event id and points concatenated,
    // so "ev" and 50 give "ev50", and the type "ecprw" matches GameDataFactory's case.
    ObjectVar data = new ObjectVar();
    data.set("_i", eventId + eventPoints);
    data.set("_t", "ecprw");
    data.set("eid", eventId);
    data.set("ep", (int?)eventPoints);
    data.set("ehl", (bool?)highlightReward);
    data.set("rew", rewardStringObject);
    return new EventCheckpoint(data);
  }
}
