/*
 * Describes battle cinematics: CinematicTime names when one plays, at the start or the end of a
 * battle, and Cinematic reads its location, actor, gesture and hand from the data object. Its text
 * is looked up in the "Cinematics" localization category. The actor string is resolved either to a
 * base type name or, through ActorResolver, to a card for a given battle.
 */
using System;
using Memory;
using Net;
using IxvoDex.Net.P31RestKit;
using IxvoDex.Commons;

/// <summary>
/// Represents a cinematic that are the monstabar actions that will occur at the begining and end of a battle
/// </summary>
public class CinematicTime
{
  private string time;
  private CinematicTime(string _time)
  {
    this.time = _time;
  }

  public static readonly CinematicTime PRE = new CinematicTime("pre");
  public static readonly CinematicTime POS = new CinematicTime("pos");

  public override string ToString()
  {
    return this.time;
  }

  public static CinematicTime ValueOf(string s)
  {
    // Input is lowercased first, so "PRE" and "pre" both give PRE; anything else throws.
    switch (s.ToLower())
    {
      case "pre":
        return PRE;
      case "pos":
        return POS;
      default:
        throw new Exception("Invalid Cinematic Time [" + s + "]");
    }
  }
}

public class Cinematic : AbstractGameData
{
  public Cinematic(ObjectVar other) : base(other) {}

  public string Location
  {
    get { return getString("loc"); }
  }

  public CinematicTime Time
  {
    get { return CinematicTime.ValueOf(getString("tim")); }
  }

  public string Text
  {
    // The key joins location and id with '_', so location "L1" and id "3" give "L1_3".
    get { return global::ModelLocator.instance.localizationManager.GetText("Cinematics", this.Location + "_" + Id); }
  }

  public override void AddNewInstanceToModel()
  {
    ModelLocator.instance.Cinematics.Add(this);
  }

  public string GetBaseActorType()
  {
    // Only the part of "act" before the first '_' names the actor type; it is parsed and turned
    // back into text, so the result is ActorType's own spelling of that prefix.
    string[] actor = getString("act").Split('_');
    ActorType type = ActorType.ValueOf(actor[0]);

    return type.ToString();
  }

  public Card GetActor(SinglePlayerGameData battleData)
  {
    return ActorResolver.GetActor(this.getString("act"), battleData);
  }
  public string fullActorString
  {
    get { return getString("act"); }
  }

  public string Gesture
  {
    get { return getString("gtr"); }
  }

  public string Hand
  {
    get { return getString("hnd"); }
  }

  public override string ToString()
  {
    return string.Format("[Cinematic: Location={0}, Time={1}, Actor={2}, Id={3}, Gesture={4}, Hand={5}]", 
      Location, Time, getString("act"), this.Id, Gesture, Hand);
  }
}
