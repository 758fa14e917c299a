/*
 * Chooses a floor of an event dungeon at one difficulty and starts it. Opening starts on the last
 * unlocked door and loads the difficulty artwork. Previous and Next move the floor number, and
 * Refresh locks each arrow when the neighbouring floor can't be played. Explore checks in turn
 * whether the event has finished, whether the card cap is reached and whether there is enough
 * energy, and opens a popup for the first check that fails. When all checks pass, it hides the
 * HUDs and opens the in-game section for the floor. The floor number and its energy cost feed the
 * dynamic texts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalvoNo;

public sealed class EnterEventChamberScreen : RalvoNo.Section
{

    private AssetBundleComponent dificcultyAsetBundle;

    private ButtonComponent btnPrev;

    private ButtonComponent btnNext;

    private ButtonComponent btnExplore;

    private PopupComponent popupComponent;

    public GameEvent GameEvent;

    public GameEventDifficulty GameEventDifficulty;

    /// <summary>
    /// Floor shown and played. It is only changed by the arrows, which Refresh locks at unplayable
    /// floors.
    /// </summary>
    private int currentFloorNumber;

    protected override void SaveObjectsReferences()
    {
        // Child objects are looked up by path under this screen; renamed children in the prefab
        // break these lookups.
        dificcultyAsetBundle = RalvoNo.AbstractComponent.Find<AssetBundleComponent>("Content/AssetBundle", gameObject);
        btnPrev = RalvoNo.AbstractComponent.Find<ButtonComponent>("Content/BtnPrev", gameObject);
        btnNext = RalvoNo.AbstractComponent.Find<ButtonComponent>("Content/BtnNext", gameObject);
        btnExplore = RalvoNo.AbstractComponent.Find<ButtonComponent>("Content/BtnExplore", gameObject);
        popupComponent = RalvoNo.AbstractComponent.Find<PopupComponent>("Content/PopupComponent", gameObject);
    }

    protected override void RegisterButtons()
    {
        RegisterButton(btnPrev.Button, PreviousClicked);
        RegisterButton(btnNext.Button, NextClicked);
        RegisterButton(btnExplore.Button, ExploreClicked);
        RegisterButton(popupComponent.CloseButton, DoClose);
    }

    protected override void RegisterUiComponents()
    {
    }

    protected override void Opening()
    {
        String eventId = GameEvent.Id;
        UserInfo userInfo = ModelLocator.instance.UserInfo;
        currentFloorNumber = userInfo.LastUnlockedEventDoor(GameEvent, GameEventDifficulty);

        // NOVICE maps to "easy" in the asset names, while any other difficulty uses its ToString.
        // For NOVICE and event id E, this gives "EventDungeonDetail_easy_E" and
        // "EventDungeonDetail_easy_E_a" in bundle "Events/E".
        dificcultyAsetBundle.SetAssetBundleImage("Events/" + eventId,
            "EventDungeonDetail_" + (GameEventDifficulty == global::GameEventDifficulty.NOVICE ? "easy" : GameEventDifficulty.ToString()) + "_" + eventId,
            "EventDungeonDetail_" + (GameEventDifficulty == global::GameEventDifficulty.NOVICE ? "easy" : GameEventDifficulty.ToString()) + "_" + eventId + "_a");

        this.popupComponent.Title = this.GameEvent.Name;
        Refresh();
    }

    private void DoClose()
    {
        Close();
    }

    /// <summary>
    /// Refresh recomputes the arrow locks, and ForceUpdateTexts redraws the floor number and the
    /// cost for the new floor.
    /// </summary>
    private void PreviousClicked()
    {
        this.currentFloorNumber--;
        Refresh();
        this.ForceUpdateTexts();
    }

    private void NextClicked()
    {
        this.currentFloorNumber++;
        Refresh();
        this.ForceUpdateTexts();
    }

    private void ExploreClicked()
    {
        // The floor is looked up before the checks, because its energy cost is needed for the
        // energy check.
        EventFloor floor = this.GameEvent.GetFloor(GameEventDifficulty, this.currentFloorNumber);

        if (this.GameEvent.IsFinished)
        {
            // When the event has finished, the popup's single button leaves for the world map.
            PopupLockScreen.GenericPopUpData data = new PopupLockScreen.GenericPopUpData("EventFinishedPopup", PopupLockScreen.PopUpType.ONE_BUTTON, delegate
            {
                base.StartCoroutine(GoToWorldMap());
            });
            ModelLocator.instance.navigationManager.OpenSection(Main.GenericPopUp, data);
            return;
        }

        if (ModelLocator.instance.UserInfo.IsOutCardsLimit)
        {
            ModelLocator.instance.navigationManager.OpenSection(Main.CardsCapPopUp);
            return;
        }

        if (!ModelLocator.instance.UserInfo.CanConsumeEnergy(floor.EnergyToConsume))
        {
            this.GoToEnergyShop(floor.EnergyToConsume);
            return;
        }
        // The HUDs are hidden only once every check has passed, just before the game section
        // opens.
        ModelLocator.instance.bottomHUD.SetActive(false);
        ModelLocator.instance.topHUD.SetActive(false);
        StartFloor(floor);        
    }

    private void StartFloor(EventFloor floor)
    {
        SinglePlayerGameData inegameSingleScreenData = new SinglePlayerGameData(floor.Id, this.GameEvent, this.GameEventDifficulty);
        Reporting.EventStageStart(floor, this.GameEventDifficulty.Name);
        ModelLocator.instance.navigationManager.OpenSection(Main.Ingame, inegameSingleScreenData);
    }

    /// <summary>
    /// Waits until the end of the frame before navigating away, so that the popup's button callback
    /// finishes first.
    /// </summary>
    public IEnumerator GoToWorldMap()
    {
        yield return new WaitForEndOfFrame();
        ModelLocator.instance.navigationManager.OpenSection(Main.WorldMap,true);
    }

    private void GoToEnergyShop(int energyToConsume)
    {
        PopUpBuyEnergyScreenData data = new PopUpBuyEnergyScreenData();
        // isLocation marks the popup as being about a specific requirement; it is true when the
        // floor costs any energy.
        data.isLocation = energyToConsume > 0;
        data.requiredEnergy = energyToConsume;
        data.isHudOpened = false;
        ModelLocator.instance.navigationManager.OpenSection(Main.BuyEnergyPopUp, data);
    }

    private void Refresh()
    {
        UserInfo userInfo = ModelLocator.instance.UserInfo;
        // Each arrow is locked when the floor next to it on that side is not playable for this
        // event and difficulty.
        this.btnPrev.Button.locked = (!userInfo.CanPlayEventDoor(this.currentFloorNumber - 1, this.GameEvent,GameEventDifficulty));
        this.btnNext.Button.locked = (!userInfo.CanPlayEventDoor(this.currentFloorNumber + 1, this.GameEvent, GameEventDifficulty));
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        target["floorNumber"] = this.currentFloorNumber.ToString();
        // The cost text looks the floor up again, so it follows the current floor number.
        target["exploreCost"] = this.GameEvent.GetFloor(GameEventDifficulty, currentFloorNumber).EnergyToConsume.ToString();
    }
}
