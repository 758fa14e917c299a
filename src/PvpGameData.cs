/*
 * Keeps one PvP round's statistics in the shared object's variables under short keys, with a
 * getter and a setter for each. CalculateRoundScore combines damage and gem ratio with a duration
 * bonus and a health bonus, then writes the result to "rs". The bonus thresholds and amounts are
 * parsed as integers from localization text. AddDrawBonusFix and ClearScore change that same "rs"
 * value.
 */
using System;
using Net;
using P31RestKit;

public class PvpGameData : WithIdSharedObject
{
	public PvpGameData()
	{
	}

	public PvpGameData(SharedObject so) : base(so)
	{

	}

	public int GetDamageDone()
	{
		return ObjectVar.getNotNullInteger("dd");
	}

	public void SetDamageDone(int value)
	{
		ObjectVar.set("dd", value);
	}

	public int GetDuration()
	{
		return ObjectVar.getNotNullInteger("dur");
	}
	
	public void SetDuration(int value)
	{
		ObjectVar.set("dur", value);
	}

	public int GetHPLeft()
	{
		return ObjectVar.getNotNullInteger("hpl");
	}
	
	public void SetHPLeft(int value)
	{
		ObjectVar.set("hpl", value);
	}

	public int GetHPTotal()
	{
		return ObjectVar.getNotNullInteger("hpt");
	}

	public void SetHPTotal(int value)
	{
		ObjectVar.set("hpt", value);
	}

	public int GetGoodGemCollected()
	{
		return ObjectVar.getNotNullInteger("ggc");
	}

	public void SetGoodGemCollected(int value)
	{
		ObjectVar.set("ggc", value);
	}

	public int GetGoodGemSpawned()
	{
		return ObjectVar.getNotNullInteger("ggs");
	}

	public void SetGoodGemSpawned(int value)
	{
		ObjectVar.set("ggs", value);
	}

	public int GetRoundScore()
	{
		int? score = ObjectVar.getInteger("rs");
		return score == null ? 0 : score.Value;
	}

	/// <summary>
	/// Integer arithmetic, and zero gems spawned is treated as one. For example, damage 50,
	/// collected 3 and spawned 4 give 50*3*100/4 = 3750 before the bonuses. Bonus lookups can
	/// throw, and then nothing is written.
	/// </summary>
	public void CalculateRoundScore()
	{
		int goodGems = GetGoodGemSpawned() == 0 ? 1 : GetGoodGemSpawned();
		int score = (GetDamageDone() * GetGoodGemCollected() * 100 / goodGems)
			+ GetRoundBonus() + GetHealthBonus();
		ObjectVar.set("rs", score);
	}
	
	/// <summary>
	/// Adds to the stored score, with a missing score counting as 0.
	/// </summary>
	public void AddDrawBonusFix(int drawBonusFix)
	{
		ObjectVar.set("rs", GetRoundScore() + drawBonusFix);
	}

	/// <summary>
	/// A duration at or above the limit gets Small. From 2 up to below the limit gets Medium, and
	/// exactly 1 gets Large. Zero or a negative duration throws.
	/// </summary>
	private int GetRoundBonus()
	{
		DorviLor.LocalizationManager translateTool = ModelLocator.instance.localizationManager;
		int duration = GetDuration();

		if(duration >= int.Parse(translateTool.GetText("Bonus.Round.Limit")))
		{
			return int.Parse(translateTool.GetText("Bonus.Round.Small"));
		}
		else if(duration > 1)
		{
			return int.Parse(translateTool.GetText("Bonus.Round.Medium"));
		}
		else if(duration == 1)
		{
			return int.Parse(translateTool.GetText("Bonus.Round.Large"));
		}
		else
		{
			throw new Exception("Invalid rounds quantity: [" + duration + "]");
		}

	}

	/// <summary>
	/// Uses integer division: 37 HP left of 120 gives 3700/120 = 30. A result outside 0 to 100
	/// throws, and a total of 0 throws DivideByZeroException.
	/// </summary>
	private int GetHealthBonus()
	{
		DorviLor.LocalizationManager translateTool = ModelLocator.instance.localizationManager;
		int hpPercentage = (GetHPLeft() * 100) / GetHPTotal();

		if(hpPercentage <= 100 && hpPercentage >= 0)
		{
			if(hpPercentage >= int.Parse(translateTool.GetText("Bonus.HP.Limit.Large")))
			{
				return int.Parse(translateTool.GetText("Bonus.HP.Large"));
			}
			else if(hpPercentage >= int.Parse(translateTool.GetText("Bonus.HP.Limit.Small")))
			{
				return int.Parse(translateTool.GetText("Bonus.HP.Small"));
			}
			else
			{
				return 0;
			}
		}
		else
		{
			throw new Exception("Invalid HP Percentage Left: [" + hpPercentage + "]");
		}
	}

	public void ClearScore()
	{
		ObjectVar.set("rs", 0);
	}
}
