/*
 * Wraps the results of a finished game held in a SharedObject, plus the id of the location played,
 * which is kept outside the object. The factory methods write the earned checkpoint ids and the XP
 * from before the game ended into the object; the other values, such as level-up id, resurrection
 * cost and trophies, are only read. Derived properties resolve ids against ModelLocator's tables,
 * so those must be loaded.
 */
using System.Collections.Generic;
using Net;
using IxvoDex.Commons;
using HutongGames.PlayMaker;

public class EndGameData : SharedObject
{
  string _locationId;

  public EndGameData(SharedObject other, string locationId) : base(other)
  {
    this._locationId = locationId;
  }

  public static EndGameData NewEndGameData(string locationId, string eventCheckpointIdsSeparatedWithPipe, int xpBeforeGameEnded)
  {
    return NewEndGameData(new SharedObject(), locationId, eventCheckpointIdsSeparatedWithPipe, xpBeforeGameEnded);
  }

  public static EndGameData NewEndGameData(SharedObject sharedObject, string locationId, string eventCheckpointIdsSeparatedWithPipe, int xpBeforeGameEnded)
  {
    sharedObject.ObjectVar.set("ewrwds", eventCheckpointIdsSeparatedWithPipe);
    sharedObject.ObjectVar.set("xpbe", (int?)xpBeforeGameEnded);
    return new EndGameData(sharedObject, locationId);
  }

  public List<EventCheckpoint> EventCheckpoints
  {
    get
    {
      var eventCheckpointsObtainedByTheUser = new List<EventCheckpoint>();
      var eventCheckpoints = ModelLocator.instance.EventCheckpoints;
      // Ids are pipe-separated and empty entries are skipped, so "a||b" looks up only a and b.
      foreach (var eventCheckpointId in this.ObjectVar.GetStringList("ewrwds", '|'))
      {
        if (!string.IsNullOrEmpty(eventCheckpointId))
        {
          eventCheckpointsObtainedByTheUser.Add(eventCheckpoints.Get(eventCheckpointId));
        }
      }

      return eventCheckpointsObtainedByTheUser;
    }
  }
  public int XPBeforeGameEnded
  {
    get { return this.ObjectVar.getNotNullInteger("xpbe"); }
  }

  public Level LevelBeforeGameEnded
  {
    // Without a level-up, the user's current level is the level before the game; with one, it is
    // the level that precedes the level reached.
    get { return LevelUpDone == null ? ModelLocator.instance.UserInfo.LevelObject : ModelLocator.instance.Levels.Get(LevelUpDone).Previous; }
  }
  public string LevelUpDone
  {
    get { return ObjectVar.getString("luid"); }
  }

  public int ResurrectionCost
  {
    get { return ObjectVar.getNotNullInteger("rc"); }
  }

  public string RewardPotionId
  {
    get { return ObjectVar.getString("rp"); }
  }

  public int TrophiesWon
  {
    get { return ObjectVar.getIntegerNullIsZero("twu"); }
  }

  public int TotalEPEarned
  {
    // Comes entirely from the played location's event points.
    get { return FloorClearedEP; }
  }

  public Location Location
  {
    get { return ModelLocator.instance.Locations.Get(_locationId); }
  }

  public int FloorClearedEP
  {
    get{ return this.Location.EventPoints; }
  }
}
