/*
 * Builds one entry of the event rewards list on the leaderboard screen, in one of two roles: a
 * title tile showing a rank range, or a rewards tile laying out reward icons with descriptions.
 * FillTitleForRankRange stores the range and refreshes the texts, which FillDynamicTextsParameters
 * formats. FillRewards hides the title object and fills its parent with RewardWithDescription
 * cells, three per row. Each cell is created by RewardWithDescription.New and filled by its Fill
 * method.
 */
using System.Collections.Generic;
using RalvoNo;
using UnityEngine;

public class Event2LeaderboardRewardsTile : Section
{
    private int _maxInclusiveRank;
    private int _minInclusiveRank;

    private LabelComponent _labelTitle;

    public GameObject TitleGameObject;

    public void FillTitleForRankRange(FinishedEventRewards finishedEventReward)
    {
        _minInclusiveRank = finishedEventReward.MinInclusiveRank;
        _maxInclusiveRank = finishedEventReward.MaxInclusiveRank;
        ForceUpdateTexts();
    }

    public void FillRewards(List<FinishedEventRewards> finishedEventRewards)
    {
        TitleGameObject.SetActive(false);
        // The grid is 690 units wide (940 - 250), so each of the three cells is 230 wide. The X
        // offset of -(690 - 230) / 2 = -230 shifts the first cell left of center by one cell
        // width.
        var containerWidth = 940 - 250;
        var cellWidth = containerWidth/3;
        var tileData = TileData.TileDataBuilder.New()
            .WithCreateGameObjectDelegate(RewardWithDescription.New)
            .WithPositionOffsetX(-(containerWidth - cellWidth)/2)
            .WithMinimumWidth(cellWidth)
            .WithMinimumHeight(95)
            .Build();
        var container = TilesContainer<RewardWithDescription>.TilesContainerBuilder.New()
            .WithItemsPerRow(3)
            .WithTilesHolder(TitleGameObject.transform.parent.gameObject)
            .WithDefaultTileData(tileData)
            .Build();
        container.AddNewTiles(finishedEventRewards, 
                              (tile, reward) => tile.Fill(reward.Reward));
        container.RefreshTilesPosition();
    }

    protected override void Opening()
    {
    }

    protected override void RegisterButtons()
    {
    }

    protected override void SaveObjectsReferences()
    {
        _labelTitle = Find<LabelComponent>("Title/LabelTitle", gameObject);
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        // A single-rank range such as 3 to 3 gives "3" and an empty second part. A range such as 2
        // to 5 gives "2-" and "5", which read "2-5" when placed together.
        if (_minInclusiveRank == _maxInclusiveRank)
        {
            target["MinInclusiveRank"] = _minInclusiveRank.ToString();
            target["MaxInclusiveRank"] = string.Empty;
        }
        else
        {
            target["MinInclusiveRank"] = _minInclusiveRank + "-";
            target["MaxInclusiveRank"] = _maxInclusiveRank.ToString();
        }
    }
    
    public class RewardWithDescription : MonoBehaviour
    {
        public ComponentHolder LabelComponentHolder;
        public ComponentHolder RewardLittleComponentHolder;
        private static GameObject _rootGameObject;

        public void Fill(Reward reward)
        {
            var rewardComponent = (RewardLittleComponent) RewardLittleComponentHolder.GetComponentInstance();
            var labelComponent = (LabelComponent) LabelComponentHolder.GetComponentInstance();

            rewardComponent.Reward = reward;
            labelComponent.Data.FontName = Fonts.UnirconStroke.FontName;
            labelComponent.Data.Anchor = TextAnchor.MiddleLeft;
            labelComponent.Data.TopColor = new Color(220, 217, 194);
            labelComponent.Data.BottomColor = new Color(220, 217, 194);
            labelComponent.Text = reward.StringRepresentation;
            labelComponent.Data.MaxLength = 120;
            labelComponent.Data.LabelMaxLengthFitStrategy = LabelMaxSizeFitStrategy.WordWrap;
            labelComponent.ApplyProperties();

            // These positions are offsets inside the cell. The icon sits 70 units left of center
            // at 1.5x scale, and the description sits 20 units left.
            labelComponent.transform.localPosition = new Vector3(-20, 0, 0);
            rewardComponent.transform.localPosition = new Vector3(-70, 0, 0);
            rewardComponent.transform.localScale = new Vector3(1.5f, 1.5f, 1);

        }

        public static RewardWithDescription New()
        {
            // Builds the cell hierarchy while the root is inactive: a root carrying this
            // component, a "Reward" child with a RewardLittleComponent, and a "Description" child
            // with a LabelComponent. The root is activated only after both holders are assigned.
            _rootGameObject = new GameObject();
            _rootGameObject.name = "RewardWithDescription";
            _rootGameObject.SetActive(false);
            var rewardWithDescription = _rootGameObject.AddComponent<RewardWithDescription>();
            var rewardGameObject = new GameObject();
            rewardGameObject.name = "Reward";
            rewardGameObject.transform.parent = _rootGameObject.transform;
            rewardGameObject.transform.localPosition = Vector3.zero;
            rewardWithDescription.RewardLittleComponentHolder = ComponentHolder.CreateComponentAt < RewardLittleComponent >(rewardGameObject);
            var labelGameObject = new GameObject();
            labelGameObject.name = "Description";
            labelGameObject.transform.parent = _rootGameObject.transform;
            rewardWithDescription.LabelComponentHolder = ComponentHolder.CreateComponentAt < LabelComponent >(labelGameObject);

            _rootGameObject.SetActive(true);
            return rewardWithDescription;
        }
    }
}
