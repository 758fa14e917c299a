/*
 * One cell of a unit-picking grid that wraps a SelectableUnitComponent. New builds the cell and a
 * child object at its origin, which holds the component through a ComponentHolder. Fill and
 * FillInManage give the component a card, register the button delegates and, once the scroll
 * exists, reapply the selection state from a shared list. FillEmpty hides the child so the cell
 * can pad a short row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;
using RalvoNo;

public class SelectableUnitTile : MonoBehaviour {
    public ComponentHolder SelectableUnitComponentHolder;

    /// <summary>
    /// Child shown by Fill and hidden by FillEmpty. It is set only in New.
    /// </summary>
    private GameObject _selectableUnitGameObject;
    
    public void FillInManage(UserCard userCard, string sortCriteria, Action<ButtonBase, Action> registerButtonDelegateForSelection, Action<ButtonBase, Action> registerButtonDelegateForInfo, UnitsScreen.SelectedUnit[] selectedUnits, bool scrollCreated) {
        SelectableUnitComponent tileSelectableUnitComponent = (SelectableUnitComponent) SelectableUnitComponentHolder.GetComponentInstance();
        tileSelectableUnitComponent.SetUserCard(userCard, sortCriteria, true);
        // Cells filled here are drawn at 0.8 scale. FillEmpty uses 0.7, and Fill does not change
        // the scale.
        transform.localScale = new Vector3(0.8f, 0.8f, 1);

        tileSelectableUnitComponent.RegisterButtonSelected(registerButtonDelegateForSelection);
        tileSelectableUnitComponent.RegisterButtonInfo(registerButtonDelegateForInfo);
        // Selection state is only reapplied once the owning scroll has been built.
        if(scrollCreated) {
            RefreshSelection(tileSelectableUnitComponent, selectedUnits);
        }
    }
    
    public void Fill(UserCard userCard, string sortCriteria, Action<ButtonBase, Action> registerButtonDelegateForSelection, List<UserCard> selectedCards, bool scrollCreated) {
        _selectableUnitGameObject.SetActive(true);
        SelectableUnitComponent tileSelectableUnitComponent = (SelectableUnitComponent) SelectableUnitComponentHolder.GetComponentInstance();
        tileSelectableUnitComponent.SetUserCard(userCard, sortCriteria);

        tileSelectableUnitComponent.RegisterButtonSelected(registerButtonDelegateForSelection);
        if(scrollCreated) {
            RefreshSelection(tileSelectableUnitComponent, selectedCards);
        }
    }

    public void FillEmpty(TileData defaulTileData) {
        _selectableUnitGameObject.SetActive(false);
        transform.localScale = new Vector3(0.7f, 0.7f, 1);
    }

    /// <summary>
    /// Clears the mark first, then sets it when any entry is non-empty, holds a card, and that
    /// card's Id matches this tile's card.
    /// </summary>
    private void RefreshSelection(SelectableUnitComponent selectableUnitComponent, UnitsScreen.SelectedUnit[] selectedUnits) {
        selectableUnitComponent.SetUnselectedInManage();
        foreach (UnitsScreen.SelectedUnit selectedUnit in selectedUnits) {
            if (selectedUnit.SelectedUserCard != null && selectedUnit.SelectedUserCard.Id.Equals(selectableUnitComponent.UserCard.Id) && !selectedUnit.IsEmpty) {
                selectableUnitComponent.SetSelectedInManage();
            }
        }
    }
    
    /// <summary>
    /// Matches cards by Id rather than by reference, and marks a match with SetSelected instead of
    /// SetSelectedInManage.
    /// </summary>
    private void RefreshSelection(SelectableUnitComponent selectableUnitComponent, List<UserCard> selectedUnits) {
        selectableUnitComponent.SetUnselectedInManage();
        foreach (UserCard userCard in selectedUnits) {
            if (userCard.Id.Equals(selectableUnitComponent.UserCard.Id)) {
                selectableUnitComponent.SetSelected();
            }
        }
    }

    /// <summary>
    /// Builds the cell and its child so that _selectableUnitGameObject and the holder are set
    /// before any fill call.
    /// </summary>
    public static SelectableUnitTile New() {
        GameObject tileGameObject = new GameObject();
        tileGameObject.name = "SelectableUnitTile";
        
        GameObject selectableUnitGameObject = new GameObject();
        selectableUnitGameObject.name = "SelectableUnit";
        selectableUnitGameObject.transform.parent = tileGameObject.transform;
        selectableUnitGameObject.transform.localPosition = Vector3.zero;

        SelectableUnitTile selectableUnitTile = tileGameObject.AddComponent<SelectableUnitTile>();
        selectableUnitTile._selectableUnitGameObject = selectableUnitGameObject;
        selectableUnitTile.SelectableUnitComponentHolder =
            ComponentHolder.CreateComponentAt<SelectableUnitComponent>(selectableUnitGameObject);
        
        return selectableUnitTile;
    }
    
    public SelectableUnitComponent GetSelectableUnit() {
        // Casts the holder's instance, which New created as a SelectableUnitComponent.
        return (SelectableUnitComponent) SelectableUnitComponentHolder.GetComponentInstance();
    }
}
