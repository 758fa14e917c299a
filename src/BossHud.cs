/*
 * Shows the boss's card and a health bar that follows its hit points; RefreshStatusBar does
 * nothing until Init has run.
 */
using System;
using UnityEngine;

public class BossHud : MonoBehaviour, IDisposable
{
    public tk2dSlicedSprite barSprite;
    public GameObject layerTile;

    private CharacterState _bossCard;
    private ProgressBarManager _progressBar;
    private bool _initialized;
    /// <summary>
    /// Returned by BossName until Init replaces it with the card's name.
    /// </summary>
    private string _bossName = "BOSS NAME";

    public string BossName
    {
        get { return _bossName; }
    }

    private void Start()
    {
    }

    public void RefreshStatusBar()
    {
        if (_initialized)
        {
            SetLevelBar();
        }
    }

    public void Init(CharacterState boss)
    {
        _bossCard = boss;
        _bossName = _bossCard.card.Name;
        CreateTileCard();
        CreateBar();
        _initialized = true;
    }

    public void DisposeCharacterStatusBar()
    {
        // Skipped when Init has not run or the boss has no controller.
        if (_bossCard != null && _bossCard.controller != null)
        {
            _bossCard.controller.DisposeStatusBar();
        }
    }

    private void CreateTileCard()
    {
        DorviLor.SectionDefinition definition = ModelLocator.instance.CreateSection(layerTile, "TilePicCard", "Prefabs/SinglePlayer/SelectUserCards/TilePicCard", layerTile.layer);
        TilePicCardScreen tile = (TilePicCardScreen)definition.Section;
        tile.SetInteractivity(false);
        tile.FillLeaderboard(_bossCard.card);
    }

    private void CreateBar()
    {
        _progressBar = new ProgressBarManager(barSprite);
        SetLevelBar();
    }

    /// <summary>
    /// The bar width is current over maximum hit points, computed as floats to avoid integer
    /// division and clamped to 0..1: 300 of 1200 gives 0.25.
    /// </summary>
    private void SetLevelBar()
    {
        _progressBar.sizeXRatio = Mathf.Clamp01((float)_bossCard.hitPoints / (float)_bossCard.hpMax);
    }

    public void Dispose()
    {
        _progressBar = null;
    }
}
