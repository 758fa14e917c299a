/*
 * Gathers one finished match's rewards into plain fields for the game-over screens. Single-player
 * results take currencies and cards from SinglePlayerGameData and trophies and potion from
 * EndGameData; a battle log gives only coins and trophies, with zero hard currency, no potion and
 * an empty card map.
 */
using System.Collections.Generic;
using Native;

public class GameOverRewards
{
    public int rewardHard;
    public int rewardSoft;
    public int trophiesWon;
    public string rewardPotionId;
    public Dictionary<string, int> rewardCardsMap;
    /// <summary>
    /// Neither constructor sets the level and XP fields, so they stay 0 unless assigned afterwards.
    /// </summary>
    public int lastLevel;
    public int energyBonus;
    public int startXP;
    public int limitXP;
    public int receivedXP;
    public int xpToNext;
    
    public GameOverRewards(EndGameData data, SinglePlayerGameData singlePlayerData )
    {
        rewardHard = singlePlayerData.RewardHard;
        rewardSoft = singlePlayerData.RewardSoft;
        trophiesWon = data.TrophiesWon;
        rewardPotionId = data.RewardPotionId;
        rewardCardsMap = singlePlayerData.RewardCardsMaps;
    }

    public GameOverRewards(BattleLog data)
    {
        rewardHard = 0;
        rewardSoft = data.CoinsReward;
        trophiesWon = data.TrophiesWon;
        rewardPotionId = null;
        rewardCardsMap = new Dictionary<string, int>();
    }
}
