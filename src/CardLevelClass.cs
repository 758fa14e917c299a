/*
 * Maps experience to levels for one card class, using a comma-separated list of XP thresholds with
 * one entry per level step.
 */
using System.Collections.Generic;
using Memory;
using Net;
using IxvoDex.Commons;
using IxvoDex.Net.P31RestKit;

public class CardLevelClass : AbstractGameData
{
  public CardLevelClass(ObjectVar objectVar) : base(objectVar) {}

  public string CardClassName
  {
    get { return Id; }
  }

  public List<int> XpMaxForLevels
  {
    get
    {
      var result = new List<int>();
      foreach (var text in GetStringList("xpxlvl", ','))
      {
        result.Add(int.Parse(text));
      }
      return result;
    }
  }

  public override void AddNewInstanceToModel()
  {
    ModelLocator.instance.CardLevelClasses.Add(this);
  }

  /// <summary>
  /// Counts the thresholds not above xp and adds one: with 100,250,500, xp 250 gives 3 and xp 600
  /// gives 4.
  /// </summary>
  public int GetLevelForXp(int xp)
  {
    var result = 1;

    foreach(var xpCheckpoint in this.XpMaxForLevels)
    {
      if(xpCheckpoint > xp)
      {
        return result;
      }

      result++;
    }

    return result;
  }

  /// <summary>
  /// Level 0 gives 0, level 2 gives the second threshold, and levels past the list give the last
  /// one; an empty list throws.
  /// </summary>
  public int GetXpForLevel(int level)
  {
    if (XpMaxForLevels.Count > level)
      return level == 0 ? 0 : XpMaxForLevels[level-1];
    
    return XpMaxForLevels[XpMaxForLevels.Count - 1];
  }
}
