/*
 * Pop-up showing a card's special move name and description. Fill takes both strings from
 * CardDetailTile into the state and refreshes the texts. The _opening flag stays set from Opening
 * until GoOnState. While it is set, GoOffState returns early, so the pop-up is neither closed by
 * the base class nor deactivated during its own opening.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialMoveDescriptionPopUp : ScreenFadeable<SpecialMoveDescriptionState>
{
    private bool _opening;

    public void Fill(UserCard card)
    {
        CardDetailTile.UpdateSpecialMoveInfo(card, out stateData.name, out stateData.info);
        ForceUpdateTexts();
    }

    #region Override

    protected override SpecialMoveDescriptionState GetNewStateData()
    {
        return new SpecialMoveDescriptionState();
    }

    protected override void Opening()
    {
        _opening = true;
        SetActive(true);
        ReadParameters(null);
        base.Opening();
    }

    protected override void GoOnState()
    {
        _opening = false;
        base.GoOnState();
    }

    protected override void GoOffState()
    {
        if (_opening)
        {
            return;
        }
        base.GoOffState();
        SetActive(false);
    }


    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        // Texts may be requested before any state exists, so no parameters are added then.
        if (stateData == null) return;
        target["description"] = stateData.info;
        target["name"] = stateData.name;
    }

    public override void Reset()
    {
    }
    #endregion Override
}

public class SpecialMoveDescriptionState
{
    /// <summary>
    /// Empty defaults give the texts values before Fill is called.
    /// </summary>
    public string name = string.Empty;
    public string info = string.Empty;
}

public class SpecialMoveDescriptionData
{
    public UserCard card;
}
