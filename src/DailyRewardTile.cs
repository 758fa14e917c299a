/*
 * Displays one daily reward as a tile, in one of three states: won, today or locked. Fill works
 * out the state from the tile's day and the current day. It shows either an amount with a reward
 * picture or a nested card tile, and it readies the won animation for today. TryPlayWonAnimation,
 * called later, plays that animation. The title and info strings kept in the state data reach the
 * text system through FillDynamicTextsParameters.
 */
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class DailyRewardTile : ScreenBase<DailyRewardTile.ScreenState>
{
    public const string SCREEN_ID = "DailyRewardTile";
    public const string PREFAB_PATH = "Prefabs/DailyReward/RewardTile";
    public const string PREFAB_BIG_PATH = "Prefabs/DailyReward/RewardTileBig";

    #region editor set
    public RewardTile rewardDisplayer;
    public GameObject txtQuantity;
    public GameObject normalReward;
    public GameObject cardReward;
    public GameObject wonIcon;
    public GameObject stateWon;
    public GameObject stateLocked;
    public GameObject stateToday;

    public float cardScale = 1.11f;
    #endregion

    #region private
    /// <summary>
    /// Card sub-section, created only for card rewards; it is destroyed in Dispose.
    /// </summary>
    SectionDefinition _cardDisplayer;
    /// <summary>
    /// Set by Fill for today's tile when the animation is prepared; read by TryPlayWonAnimation.
    /// </summary>
    bool _doWonAnimation;

    #endregion

    #region utils

    ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }

    LocalizationManager localization
    {
        get
        {
            return loc.localizationManager;
        }
    }
    #endregion

    #region init
    public override void Reset()
    {
    }
    #endregion

    protected override ScreenState GetNewStateData()
    {
        return new ScreenState();
    }

    public class FillInfo
    {
        public int day;
        public int currentDay;
        public bool prepareAnimation;
        public Reward reward;
    }

    /// <summary>
    /// A null record hides the whole tile. Otherwise data.reward is dereferenced, so a record must
    /// carry a reward.
    /// </summary>
    public void Fill(FillInfo data)
    {
        if (data == null)
        {
            gameObject.SetActive(false);
            return;
        }

        bool isToday = data.day == data.currentDay;
        // When the animation is prepared, today's won icon stays hidden here and is shown later by
        // TryPlayWonAnimation.
        bool showTodayWon = isToday && !data.prepareAnimation;

        // The localized "Today" or "Day" format receives the tile's day number as argument 0.
        stateData.title = string.Format(localization.GetText(Id, isToday ? "Today" : "Day"), data.day);

        cardReward.SetActive(data.reward.IsCard);
        // The normal and card displays are mutually exclusive, and the normal one follows the card
        // one's active state.
        normalReward.SetActive(!cardReward.activeSelf);
        if (normalReward.activeSelf)
        {
            stateData.info = string.Format(localization.GetText(Id, "RewardAmount"), data.reward.Quantity);
            rewardDisplayer.FillData(data.reward);
        }

        if (cardReward.activeSelf)
        {
            // The card tile is created under the card reward object, on that object's layer.
            _cardDisplayer = loc.CreateSection(cardReward, "TeamCharacter", "Prefabs/SinglePlayer/SelectUserCards/TeamTile", cardReward.layer);
            ((TeamTile)_cardDisplayer.Section).Fill(data.reward.Card, cardScale, false);
            stateData.info = data.reward.StringRepresentation;
        }

        // Day 2 with current day 3 is won, day 3 is today, and day 4 is locked.
        stateWon.SetActive(data.day < data.currentDay);
        stateToday.SetActive(isToday);
        stateLocked.SetActive(data.day > data.currentDay);

        _doWonAnimation = isToday && data.prepareAnimation;

        wonIcon.SetActive(stateWon.activeSelf || showTodayWon);

        // The alpha animations under the won icon start fully transparent, so the icon fades in
        // when the animation plays instead of showing at full strength.
        if (_doWonAnimation)
        {
            var animComps = wonIcon.GetComponentsInChildren<AlphaAnim>(true);
            foreach (var comp in animComps)
            {
                comp.firstAlpha = 0f;
                comp.SetAlpha(0f);
            }
        }

        ForceUpdateTexts();
    }

    /// <summary>
    /// Passes the interactivity to the nested card tile as well, when there is one.
    /// </summary>
    public override void SetInteractivity(bool enabled)
    {
        base.SetInteractivity(enabled);
        if (_cardDisplayer != null)
        {
            _cardDisplayer.Section.SetInteractivity(enabled);
        }
    }

    public void TryPlayWonAnimation()
    {
        if (!_doWonAnimation) return;

        wonIcon.SetActive(true);
        wonIcon.animation.Play();

        // The normal reward's animation plays only if that object has an animation component.
        if (normalReward.animation != null)
        {
            normalReward.animation.Play();
        }
    }

    public override void Dispose()
    {
        if (_cardDisplayer != null)
        {
            _cardDisplayer.TryDestroyPrefab();
        }
        _cardDisplayer = null;
        base.Dispose();
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        target["title"] = stateData.title;
        target["info"] = stateData.info;

        // The quantity text is switched on when the info is non-empty. It is never switched off
        // here.
        if (txtQuantity != null)
        {
            if (stateData.info != null && stateData.info.Length > 0)
            {
                txtQuantity.SetActive(true);
            }
        }
    }

    #region classes
    public class ScreenState
    {
        public string title = string.Empty;
        public string info = string.Empty;
    }
    #endregion
}
