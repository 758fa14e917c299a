/*
 * Shows one gameplay tip (an icon plus a localized title and description) each time the screen
 * opens. The tip order is shuffled once and kept in static fields, then walked cyclically across
 * screen instances, so consecutive loadings show different tips until all six have appeared.
 * Initialize must build the tip-type list before TryShuffleTips, because the shuffle uses its
 * count. Opening then takes the next index and fills the texts that FillDynamicTextsParameters
 * publishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class LoadingTips : ScreenWithBack<LoadingTips.LoadingTipsState>
{
    private const string TIP_SPRITE_ID       = "tip_";
    private const string TIP_CLASES          = "clases";    
    private const string TIP_ELEMENTS        = "elements";
    private const string TIP_FUSION          = "fusion";
    private const string TIP_GASHA           = "gasha";
    private const string TIP_QUALITY         = "quality";    
    private const string TIP_SPECIALMOVE     = "specialmove";
    
    public tk2dSprite       icon;
    public Animation        swords;
    
    private List<string>                _tipTypes;
    private LoadingTipsData             _stateData;
    
    /// <summary>
    /// Static so the shuffled order and the current position survive between screen instances. Both
    /// are set only while _order is still null.
    /// </summary>
    private static List<int>            _order;
    private static int         _currentTip; 

    protected override void BackClicked()
    {
    }

    public override void Reset()
    {
    }

    public override void Initialize()
    {
        base.Initialize();
        
        _stateData               = new LoadingTipsData();
        InitializedData();
        TryShuffleTips();
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);
    }

    protected override LoadingTipsState GetNewStateData()
    {
        return new LoadingTipsState();
    }

    private void InitializedData()
    {
        // A type's position in this list is the tip index stored in _order. The strings themselves
        // form sprite names and localization keys.
        _tipTypes = new List<string>();
        _tipTypes.Add(TIP_GASHA);
        _tipTypes.Add(TIP_QUALITY);
        _tipTypes.Add(TIP_SPECIALMOVE);
        _tipTypes.Add(TIP_FUSION);
        _tipTypes.Add(TIP_ELEMENTS);
        _tipTypes.Add(TIP_CLASES);
    }

    private void SetText(int index)
    {
        // Keys are built by concatenation, so the gasha tip reads titlegasha and desgasha from the
        // LoadingTips table.
        _stateData.title       = ModelLocator.instance.localizationManager.GetText("LoadingTips","title" + _tipTypes[index]);
        _stateData.description = ModelLocator.instance.localizationManager.GetText("LoadingTips","des" + _tipTypes[index]);
        ForceUpdateTexts();
    }    

    /// <summary>
    /// Esto es para poder hacerle shuffle a los tips antes de salir a la
    /// nueva batalla, para que no aparesca el mismo tip el 100% de la 
    /// veses que entramos a una batalla.
    /// </summary>
    private void TryShuffleTips()
    {
        if(_order != null)
        {
            return;
        }
        // Starts at -1 so the first GetTipIndex call advances to position 0.
        _currentTip    = -1;
        
        _order = new List<int>();

        var list    = new List<int>();
        int i       = -1;
        while(++i < _tipTypes.Count)
        {
            list.Add(i);
        }
            
        // Each pass draws and removes a random remaining index, which yields a permutation: with 6
        // tips, every index from 0 to 5 appears exactly once.
        while(list.Count > 0)
        {
            i = UnityEngine.Random.Range(0, list.Count);
            _order.Add(list[i]);
            list.RemoveAt(i);
        }
    }
    
    protected override void Opening()
    {
        base.Opening();
        ShowTip(GetTipIndex());
    }
    
    private void ShowTip(int index)
    {
        // The sprite name is tip_ plus the type, for example tip_fusion.
        icon.SetSprite(TIP_SPRITE_ID + _tipTypes[index]);
        SetText(index);
    }
    
    private int GetTipIndex()
    {
        // Wraps after the last shuffled position, so the same order repeats: positions 0 to 5,
        // then 0 again.
        if((++_currentTip) >= _order.Count)
        {
            _currentTip = 0;
        }

        return _order[_currentTip];
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);

        // Guards calls made before Initialize has created _stateData.
        if(_stateData == null)
        {
            return;
        }

        target["title"]            = _stateData.title;
        target["description"]      = _stateData.description;
    }
    
    public class LoadingTipsState
    {
        
        public LoadingTipsState()
        {
        }
    }
}

public class LoadingTipsData
{
    public string title       = string.Empty;
    public string description = string.Empty;
}
