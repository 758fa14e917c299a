/*
 * Pop-up for choosing one of six unit sort criteria. Opening locks the button that matches the
 * criterion passed in, marking it as pressed. Each button click stores its criterion and closes
 * the pop-up. Closing runs DoOutAnimation, which hands the value to ActionOnEnd before the base
 * out animation. For that reason the opener sets both public fields before opening, as
 * FuseUnitsScreen and SellUnitsScreen do.
 */
using System;
using RalvoNo;

public class SelectSortScreen : Section {
    private ButtonComponent _btnShowRarity;
    private ButtonComponent _btnShowElement;
    private ButtonComponent _btnShowClass;
    private ButtonComponent _btnShowLevel;
    private ButtonComponent _btnShowAttack;
    private ButtonComponent _btnShowHP;

    /// <summary>
    /// Set by the opener to the criterion in use and overwritten by a button click.
    /// </summary>
    public string SelectedSortCriteria;
    public Action<string> ActionOnEnd;

    /// <summary>
    /// Each check resolves the string on its own. Because SetPressedButton unlocks every other
    /// button, the last matching check decides which button stays locked.
    /// </summary>
    protected override void Opening() {
        if (SortCriteriaTypes.GetFromValue(SelectedSortCriteria).IsRarity()) {
            SetPressedButton(_btnShowRarity);
        }

        if (SortCriteriaTypes.GetFromValue(SelectedSortCriteria).IsElement()) {
            SetPressedButton(_btnShowElement);
        }

        if (SortCriteriaTypes.GetFromValue(SelectedSortCriteria).IsClass()) {
            SetPressedButton(_btnShowClass);
        }

        if (SortCriteriaTypes.GetFromValue(SelectedSortCriteria).IsLevel()) {
            SetPressedButton(_btnShowLevel);
        }

        if (SortCriteriaTypes.GetFromValue(SelectedSortCriteria).IsAttack()) {
            SetPressedButton(_btnShowAttack);
        }

        if (SortCriteriaTypes.GetFromValue(SelectedSortCriteria).IsHP()) {
            SetPressedButton(_btnShowHP);
        }
    }

    protected override void RegisterButtons() {
        RegisterButton(_btnShowRarity, OnBtnShowRarityClick);
        RegisterButton(_btnShowElement, OnBtnShowElementClick);
        RegisterButton(_btnShowClass, OnBtnShowClassClick);
        RegisterButton(_btnShowLevel, OnBtnShowLevelClick);
        RegisterButton(_btnShowAttack, OnBtnShowAttackClick);
        RegisterButton(_btnShowHP, OnBtnShowHPClick);
    }

    protected override void SaveObjectsReferences() {
        _btnShowRarity = AbstractComponent.Find<ButtonComponent>("Content/GroupComponent/BtnShowRarity", gameObject);
        _btnShowElement = AbstractComponent.Find<ButtonComponent>("Content/GroupComponent/BtnShowElement", gameObject);
        _btnShowClass = AbstractComponent.Find<ButtonComponent>("Content/GroupComponent/BtnShowClass", gameObject);
        _btnShowLevel = AbstractComponent.Find<ButtonComponent>("Content/GroupComponent/BtnShowLevel", gameObject);
        _btnShowAttack = AbstractComponent.Find<ButtonComponent>("Content/GroupComponent/BtnShowAttack", gameObject);
        _btnShowHP = AbstractComponent.Find<ButtonComponent>("Content/GroupComponent/BtnShowHP", gameObject);
    }

    private void OnBtnShowRarityClick() {
        SelectedSortCriteria = SortCriteriaTypes.Rarity.SortStatName;
        Close();
    }
    
    private void OnBtnShowElementClick() {
        SelectedSortCriteria = SortCriteriaTypes.Element.SortStatName;
        Close();
    }

    private void OnBtnShowClassClick() {
        SelectedSortCriteria = SortCriteriaTypes.Class.SortStatName;
        Close();
    }

    private void OnBtnShowLevelClick() {
        SelectedSortCriteria = SortCriteriaTypes.Level.SortStatName;
        Close();
    }
    
    private void OnBtnShowAttackClick() {
        SelectedSortCriteria = SortCriteriaTypes.Attack.SortStatName;
        Close();
    }

    private void OnBtnShowHPClick() {
        SelectedSortCriteria = SortCriteriaTypes.HP.SortStatName;
        Close();
    }

    /// <summary>
    /// Locks only the pressed button and unlocks every other registered button, so the present
    /// choice cannot be clicked again. It relies on the buttons having been registered.
    /// </summary>
    private void SetPressedButton(ButtonComponent pressedButton) {
        foreach (DorviLor.ButtonBase registeredButton in RegisteredButtons) {
            registeredButton.locked = registeredButton == pressedButton.Button;
        }
    }

    /// <summary>
    /// Reports before the base out animation. If no button was clicked, the criterion set on
    /// opening is passed back unchanged.
    /// </summary>
    protected override void DoOutAnimation() {
        ActionOnEnd.Invoke(SelectedSortCriteria);
        base.DoOutAnimation();
    }
}
