/*
 * A help screen that lists tips read from localization. Initialize reads numbered title and info
 * pairs until a title is missing, makes one tile per pair in a single column, stacks the tiles
 * vertically and then recomputes the scroll limits. Opening and GoOnState pin the screen's z. The
 * problem button opens the report pop-up and hides the list until that pop-up calls back.
 */
using UnityEngine;
using System.Collections.Generic;
using DorviLor;
using Native;

public class HelpScreen : ScreenWithBack<HelpScreen.ScreenState>
{
    private const string TIP_PREFIX = "HelpTip";

    private ModelLocator loc { get { return ModelLocator.instance; } }

    public Button btnProblem;
    public GameObject tipsPH;
    public ScrollablePanel scroll;

    private TilesCreator<HelpTipTile> _tiles;
    private List<string> _titles = new List<string>();
    private List<string> _infos = new List<string>();

    protected override bool shouldHideBack
    {
        get { return false; }
    }

    public override void Initialize()
    {
        base.Initialize();
        FillTips();
        CreateTips();
    }

    protected override void Opening()
    {
        loc.navigationManager.LocateInZ(this, ModelLocator.instance.topHUD);
        FixZ();
    }

    protected override void GoOnState()
    {
        base.GoOnState();
        FixZ();
    }

    private void FixZ()
    {
        Vector3 pos = transform.position;
        // Set after LocateInZ and again on each GoOnState, so the screen always ends at world z
        // -350 wherever navigation placed it.
        pos.z = -350f;
        transform.position = pos;
    }

    public override void SetInteractivity(bool enabled)
    {
        base.SetInteractivity(enabled);
        // Scrolling is switched on and off together with the screen's interactivity.
        scroll.enableScroll = enabled;
    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnProblem, ShowReportProblem);
    }

    private void ShowReportProblem()
    {
        ReporProblemPopUp.ScreenData data = new ReporProblemPopUp.ScreenData();
        data.callback = OnReportProblemPopUp;
        GoToSection("ReportProblem", data);
        // The list stays hidden while the pop-up is open; ReporProblemPopUp invokes the callback
        // from its GoOffState, which shows the list again.
        scroll.gameObject.SetActive(false);
    }

    private void OnReportProblemPopUp()
    {
        scroll.gameObject.SetActive(true);
    }

    private void FillTips()
    {
        int index = 0;
        while (true)
        {
            // Keys run HelpTip0.txtTitle, HelpTip1.txtTitle and so on; the loop stops at the first
            // missing title, so any tips after a gap in the numbering are never read.
            string title = loc.localizationManager.GetText(TIP_PREFIX + index + ".txtTitle");
            if (title == "[TextNotFound]")
                break;
            _titles.Add(title);
            _infos.Add(loc.localizationManager.GetText(TIP_PREFIX + index + ".txtInfo"));
            index++;
        }
    }

    private void CreateTips()
    {
        _tiles = new TilesCreator<HelpTipTile>(_titles.Count, 1, HelpTipTile.SCREEN_ID, HelpTipTile.PREFAB_PATH, tipsPH, Vector2.zero, Vector2.zero);

        for (int i = 0; i < _titles.Count; i++)
        {
            _tiles.GetTile(i, 0).Fill(_titles[i], _infos[i]);
        }

        UpdateScrollObjectsPosition();
    }

    /// <summary>
    /// Stacks the tiles downwards by their real bounds. A tile reaching 30 above its pivot and 50
    /// below gets its pivot at -30, and the next tile starts from -80. Inactive tiles are skipped
    /// and leave no gap.
    /// </summary>
    private void UpdateScrollObjectsPosition()
    {
        float previous = 0f;

        for (int row = 0; row < _tiles.rows; row++)
        {
            var obj = _tiles.GetTile(row, 0).gameObject;
            var pos = obj.transform.position;

            if (!obj.activeSelf)
                continue;

            var b = obj.CalculateBounds(false, true);
            var half1 = b.max.y - pos.y;
            var half2 = pos.y - b.min.y;

            previous -= half1;

            pos = obj.transform.localPosition;
            pos.y = previous;
            obj.transform.localPosition = pos;

            previous -= half2;
        }

        // The limits are recomputed after the tiles move, so the scroll range matches the new
        // total height.
        scroll.CalculateLimits();

    }

    protected override void BackClicked()
    {
        Close();
    }
    
    public override void Reset()
    {
    }

    public class ScreenState
    {
        
    }
}
