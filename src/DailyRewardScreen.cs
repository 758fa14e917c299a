/*
 * Shows one week of daily rewards as a row of tiles, one per placeholder. Initialize builds the
 * tiles once from the editor-set placeholders. Opening takes the pending reward week from the user
 * info, turns each reward into a fill record and fills the tiles. GoOnState then asks every tile
 * to play its won animation; only today's tile has one prepared. Dispose destroys the tile
 * prefabs, so Initialize must run again before the screen can reopen.
 */
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class DailyRewardScreen : ScreenWithBack<DailyRewardScreen.ScreenState>
{
    public const string FOREGROUNDLAYER = "Foreground";

    /// <summary>
    /// Parallel lists: index i of _tiles is the section of _tilesDefs[i], and both follow the order
    /// of rewardsPHs.
    /// </summary>
    private List<DailyRewardTile> _tiles;
    private List<SectionDefinition> _tilesDefs;

    #region editor set
    public tk2dTextMesh TxtSubTitle;
    public GameObject[] rewardsPHs;
    #endregion

    protected ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }

    #region init
    public override void Reset()
    {
    }

    public override void Initialize()
    {
        base.Initialize();
        CreateTiles();
    }

    /// <summary>
    /// Creates one tile section per placeholder. The last placeholder gets the big tile prefab, so
    /// with seven placeholders, index 6 is the big one.
    /// </summary>
    void CreateTiles()
    {
        _tilesDefs = new List<SectionDefinition>();
        _tiles = new List<DailyRewardTile>();
        for (int i = 0; i < rewardsPHs.Length; i++)
        {
            SectionDefinition sectionDef = loc.CreateSection(rewardsPHs[i], "DailyRewardTile", (i == rewardsPHs.Length - 1) ? "Prefabs/DailyReward/RewardTileBig" : "Prefabs/DailyReward/RewardTile");
            _tilesDefs.Add(sectionDef);
            GameObject targetGO = sectionDef.Section.gameObject;
            // The whole instantiated hierarchy is moved to the foreground layer, not just its
            // root, so that every child renders on that layer too.
            SetLayerRecursively(targetGO, LayerMask.NameToLayer(FOREGROUNDLAYER));
            _tiles.Add((DailyRewardTile)sectionDef.Section);
        }
    }

    /// <summary>
    /// Depth-first walk that sets the layer on the object and on all of its descendants.
    /// </summary>
    void SetLayerRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    /// <summary>
    /// Clears the tile list first, then destroys each prefab through its section definition and
    /// drops both lists.
    /// </summary>
    public override void Dispose()
    {
        _tiles.Clear();
        foreach (SectionDefinition def in _tilesDefs)
        {
            def.TryDestroyPrefab();
        }
        _tilesDefs.Clear();
        _tilesDefs = null;
        _tiles = null;
        base.Dispose();
    }
    #endregion

    #region callbacks
    protected override void BackClicked()
    {
        Close();
    }
    #endregion

    protected override ScreenState GetNewStateData()
    {
        return new ScreenState();
    }

    protected override void Opening()
    {
        base.Opening();
        // The week is moved into the screen state and cleared on the user info, so a pending week
        // is shown by one opening only.
        stateData.DailyRewardWeek = loc.UserInfo.CurrentDailyRewardWeek;
        loc.UserInfo.CurrentDailyRewardWeek = null;
        TxtSubTitle.SetText(stateData.DailyRewardWeek.Title);
        TxtSubTitle.Commit();
        FillRewardInfos(stateData.DailyRewardWeek);

        // Fills as many tiles as there are both rewards and tiles. The last tile is made
        // non-interactive only when the rewards reach that far.
        for (int i = 0; i < stateData.rewards.Count && i < _tiles.Count; i++)
        {
            _tiles[i].Fill(stateData.rewards[i]);
            if (i == _tiles.Count - 1)
            {
                _tiles[i].SetInteractivity(false);
            }
        }
    }

    /// <summary>
    /// Runs after Opening has filled the tiles; TryPlayWonAnimation returns at once on tiles that
    /// have no animation prepared.
    /// </summary>
    protected override void GoOnState()
    {
        base.GoOnState();
        for (int i = 0; i < _tiles.Count; i++)
        {
            _tiles[i].TryPlayWonAnimation();
        }
    }

    /// <summary>
    /// Day numbers start at 1 and currentDay is DayNumber + 1. With DayNumber 2, for example,
    /// currentDay is 3, reward 3 is today, rewards 1 and 2 are won and the rest are locked. Every
    /// record asks for the animation to be prepared, and each reward is reported with today's day
    /// number.
    /// </summary>
    void FillRewardInfos(DailyRewardWeek dailyRewardWeek)
    {
        List<DailyRewardTile.FillInfo> rewards = new List<DailyRewardTile.FillInfo>();
        int currentIndex = 1;
        int day = dailyRewardWeek.DayNumber + 1;
        foreach (Reward reward in dailyRewardWeek.DailyRewards)
        {
            var item = new DailyRewardTile.FillInfo();
            item.day = currentIndex;
            item.prepareAnimation = true;
            item.currentDay = day;
            item.reward = reward;
            Reporting.DailyBonus(reward.Code, reward.Quantity, day);
            rewards.Add(item);
            currentIndex++;
        }
        stateData.rewards = rewards;
    }

    #region classes
    public class ScreenState
    {
        public List<DailyRewardTile.FillInfo> rewards;
        public DailyRewardWeek DailyRewardWeek;
    }
    #endregion
}
