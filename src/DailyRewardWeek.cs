using System;
using System.Collections.Generic;
using Net;
using IxvoDex.Net.P31RestKit;
using IxvoDex.Commons;

/// <summary>
/// This class represents the Daily Rewards associated with the Day the performed a Login on a Row
/// </summary>
public class DailyRewardWeek : WithIdObjectVar
{
  public DailyRewardWeek(ObjectVar other) : base(other) { }

  public string DailyRewardId
  {
    get { return getString("dwi"); }
  }

  public int DayNumber
  {
    get { return getNotNullInteger("day"); }
  }

	public string Title
	{
		get { return ModelLocator.instance.localizationManager.GetText(this.getString("tit")); }
	}
	
  public List<Reward> DailyRewards
  {
    get
    {
      var dailyRewards = new List<Reward>();
      // A missing "rew" makes Split fail; each '|'-separated piece becomes one Reward.
      var list = this.getString("rew").Split('|');
      foreach (string reward in list)
      {
        dailyRewards.Add(new Reward(reward));
      }
      return dailyRewards;
    }
  }
}
