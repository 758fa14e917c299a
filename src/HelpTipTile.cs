/*
 * A single tip in the help list. Fill stores a title and info text in the state, forces the
 * dynamic texts to refresh so the title and info parameters pick them up, and then has the UI
 * manager refresh its dynamic objects.
 */
using UnityEngine;
using System.Collections.Generic;
using DorviLor;

public class HelpTipTile : ScreenBase<HelpTipTile.ScreenState>
{
    /// <summary>
    /// HelpScreen passes this id and the prefab path to TilesCreator.
    /// </summary>
    public const string SCREEN_ID = "HelpTipTile";
    public const string PREFAB_PATH = "Prefabs/Help/HelpTip";

    public DynamicUIManager uiManager;

    public override void Reset()
    {
    }

    protected override ScreenState GetNewStateData()
    {
        return new ScreenState();
    }

    public void Fill(string title, string info)
    {
        stateData.title = title;
        stateData.info = info;
        ForceUpdateTexts();
        uiManager.RefreshDynamicObjects();
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        target["title"] = stateData.title;
        target["info"] = stateData.info;
    }

    public class ScreenState
    {
        public string title = string.Empty;
        public string info = string.Empty;
    }
}
