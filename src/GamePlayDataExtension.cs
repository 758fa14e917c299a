/*
 * Extension getters that read gameplay statistics from a GameplayData by short keys, the same keys
 * PvpGameData writes. All but GetRoundScore use getNotNullInteger. GetRoundScore reads a nullable
 * integer instead.
 */
using Bean;
using P31RestKit;


public static class GamePlayDataExtension
{
	public static int getDamageDone(this GameplayData gameplayData)
	{
		return gameplayData.getNotNullInteger("dd");
	}
	
	public static int GetDuration(this GameplayData gameplayData)
	{
		return gameplayData.getNotNullInteger("dur");
	}

	public static int GetHPLeft(this GameplayData gameplayData)
	{
		return gameplayData.getNotNullInteger("hpl");
	}

	public static int GetHPTotal(this GameplayData gameplayData)
	{
		return gameplayData.getNotNullInteger("hpt");
	}

	public static int GetGoodGemCollected(this GameplayData gameplayData)
	{
		return gameplayData.getNotNullInteger("ggc");
	}

	public static int GetGoodGemSpawned(this GameplayData gameplayData)
	{
		return gameplayData.getNotNullInteger("ggs");
	}

	/// <summary>
	/// A missing "rs" value gives 0 instead of null, so a round with no computed score still sums
	/// cleanly.
	/// </summary>
	public static int GetRoundScore(this GameplayData gameplayData)
	{
		int? score = gameplayData.getInteger("rs");
		return score == null ? 0 : score.Value;
	}
}
