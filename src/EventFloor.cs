/*
 * A Location that belongs to a game event at one difficulty; it shares the locations table with
 * ordinary locations and reports IsEventLocation as true.
 */
using System;
using System.Text.RegularExpressions;
using IxvoDex.Commons;
using Net;

public class EventFloor : Location
{
	public EventFloor(ObjectVar ov) : base(ov)
	{
	}

  private GameEvent GameEvent
	{ 
    get{ 
      string gameEventId = getString("ei");
      // Searches all loaded game events on each access for the one whose id equals "ei".
      return ModelLocator.instance.GameEvents.GetAll().First(gameEvent => gameEvent.Id == gameEventId); 
    }
  }

  public GameEventDifficulty Difficulty
  { 
    get{ return GameEventDifficulty.GetFrom(getString("dif")); }
  }

  public Int32 Number
  {
    // Takes the trailing digits of the id, so "floor_12" gives 12; an id without trailing digits
    // makes Matches[0] throw.
    get{ return Convert.ToInt32(Regex.Matches(Id, "[0-9]+$")[0].Value); }
  }

  public static EventFloor NewEventFloor(string id, 
    string gameEventId, 
    int floorNumber, 
    int energyCost, 
    int clearFloorEventPoints, 
    GameEventDifficulty gameEventDifficulty,
    string waveIds)
  {
    // Starts from the plain location fields and then overwrites id and type; the difficulty is
    // stored by Name, which Difficulty reads back with GetFrom.
    ObjectVar objectVar = Location.NewLocation(energyCost, waveIds, clearFloorEventPoints);
    objectVar.set("_i", id);
    objectVar.set("_t", "ef");
    objectVar.set("ei", gameEventId);
    objectVar.set("dif", gameEventDifficulty.Name);
    return new EventFloor(objectVar);
  }

	public override bool IsEventLocation()
	{
		return true;
	}
	
  public override void AddNewInstanceToModel()
  {
    ModelLocator.instance.Locations.Add(this);
  }

  public override Region GetRegion()
  {
    // Event floors report their event's region of their difficulty.
    return GameEvent.GetRegion(Difficulty);
  }
}
