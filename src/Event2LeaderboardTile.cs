/*
 * Fills one leaderboard row with a player's name and rank. For the top three it shows a position
 * sprite instead of the number, and it supplies the player's points to the text template.
 */
using System.Collections.Generic;
using RalvoNo;
using UnityEngine;

public class Event2LeaderboardTile : Section
{
    private const string SPRITE_ICON_POS = "Leaderboard_Puesto";
    public GameObject bgOff;
    public GameObject bgOn;
    public tk2dBaseSprite iconPosition;
    private LabelComponent _labelUser;
    private LabelComponent _labelPosition;
    private LeaderboardUser _user;

    protected override void RegisterButtons()
    {
    }

    protected override void Opening()
    {
    }

    public void Fill(LeaderboardUser user)
    {
        _labelUser.Text = user.ShowableName;
        _labelPosition.Text = user.Rank + ".";

        _user = user;
        // Ranks up to 3 use the sprite named "Leaderboard_Puesto" plus the rank, so rank 2 uses
        // "Leaderboard_Puesto2". The numeric label is hidden in that case.
        bool showIconPosition = user.Rank <=3;
        iconPosition.gameObject.SetActive(showIconPosition);
        _labelPosition.gameObject.SetActive(!showIconPosition);
        if (showIconPosition)
        {
            var nameIcon = SPRITE_ICON_POS + user.Rank;
            iconPosition.SetSprite(nameIcon);
        }
        
        ForceUpdateTexts();
    }

    protected override void SaveObjectsReferences()
    {
        _labelUser = Find<LabelComponent>("TxtUserName", gameObject);
        _labelPosition = Find<LabelComponent>("TxtPosition", gameObject);
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        // _user stays null until Fill runs, so any refresh before then leaves Points unset.
        if (_user != null)
        {
            target["Points"] = _user.EventPoints.ToString();
        }
    }
}
