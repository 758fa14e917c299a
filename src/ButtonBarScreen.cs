/*
 * Drives the bottom navigation bar, which has four section buttons and a settings button, each
 * wired to a handler that opens a section or the shop. The main, map, shop and collection buttons
 * are gathered into a list on opening so that ActiveSelectedBtn can mark one as current by locking
 * it and unlocking the rest. Opening also hides the shop and collection notification badges, then
 * after a short delay shows them again depending on lock state and the notification manager's
 * counts. Other screens call the public Inside methods to highlight the button of the section they
 * display.
 */
using System;
using System.Collections.Generic;
using DorviLor;
using UnityEngine;
using Commons;
using P31;
using RalvoNo;
using Button = DorviLor.Button;


public class ButtonBarScreen : ScreenBase<ButtonBarScreenState>
{

    /// <summary>
    /// Each of these bar buttons is added to buttons in Opening, and that list is what
    /// ActiveSelectedBtn walks.
    /// </summary>
    public ButtonWithAnimCallbacks btnMainLanding;
	public ButtonWithAnimCallbacks btnMap;
    public ButtonWithAnimCallbacks btnGasha;
    public ButtonWithAnimCallbacks btnCollection;
	
    /// <summary>
    /// Badge animations; each Number animation is played two seconds after its badge animation by
    /// PlayNotificationAnim.
    /// </summary>
    public Animation gashaNotificationAnim;
    public Animation unitsNotificationAnim;
    public Animation unitsNotificationNumberAnim;
    public Animation gashaNotificationNumberAnim;

	/// <summary>
	/// Filled in Opening with Contains checks, so opening the screen again adds no duplicates.
	/// </summary>
	private readonly List<ButtonBase> buttons = new List<ButtonBase>();
	
	private static ModelLocator loc
	{
		get { return ModelLocator.instance; }
	}

	public override void Reset()
	{
	}

	protected override void Opening()
	{
		base.Opening();
        SetActive(true);

		if (!buttons.Contains(btnMainLanding))
		{
			buttons.Add(btnMainLanding);
		}
		
		if (!buttons.Contains(btnMap))
		{
			buttons.Add(btnMap);
		}
		if (!buttons.Contains(btnCollection))
		{
			buttons.Add(btnCollection);
		}
		if (!buttons.Contains(btnGasha))
		{
			buttons.Add(btnGasha);
		}
        // Badges start hidden and the delayed action below decides whether to show them, so they
        // stay hidden until the counts are read 0.3 seconds later.
        unitsNotificationAnim.gameObject.SetActive(false);
        gashaNotificationAnim.gameObject.SetActive(false);

        MonoBehaviourUtils.ExecuteDelayedAction( () => {
            unitsNotificationAnim.gameObject.SetActive(false);
            RefreshBoosterQty();
            RefreshUnitsQty();
        }, .3f);
	}
	
	protected override void GoOffState()
	{
        SetActive(false);
		base.GoOffState();
	}
	
	protected override void RegisterButtons()
	{
		base.RegisterButtons();

        RegisterButton(btnMainLanding, MainClicked);
		RegisterButton(btnMap, MapClicked);
        // Besides the click handler, map, shop and collection get a callback that locks the
        // pressed button, and shop and collection also get an initCallback that hides their badge.
        btnMap.callback = LockButton;
        RegisterButton(btnGasha, StoreClicked);
        btnGasha.callback = LockButton;
        btnGasha.initCallback = RemoveNotificationGasha;
        RegisterButton(btnCollection, UnitsClicked);
        btnCollection.callback = LockButton;
        btnCollection.initCallback = RemoveNotificationCollection;
        // The settings button is looked up by path under this screen's object and is not added to
        // buttons, so ActiveSelectedBtn does not lock or highlight it.
        ButtonComponent settingsButton = AbstractComponent.Find<ButtonComponent>("Content/BtnSettings", gameObject);

        RegisterButton(settingsButton.Button, SettingsClicked);
	}
	
	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
		
		// Unit and potion counts come from the notification manager, while the gates and shop
		// labels always show an exclamation mark.
		target["unitsQty"] = loc.notificationManager.GetAmountCards();
		target["potionsQty"] = loc.notificationManager.GetAmountPotions();
		target["gatesQty"] = "!";
		target["shopQty"] = "!";
	}

	#region Methods
    /// <summary>
    /// Shows the collection badge only when the notification manager reports more than zero new
    /// cards, so 3 shows and animates it and 0 hides it; a locked collection button leaves the
    /// badge as it is.
    /// </summary>
    private void RefreshUnitsQty()
    {
        if (btnCollection.locked)
            return;
        bool isGasha = loc.notificationManager.GetAmountCards() > 0;
        unitsNotificationAnim.gameObject.SetActive(isGasha);

        if (isGasha)
        {
            PlayNotificationAnim(unitsNotificationAnim, unitsNotificationNumberAnim);
        }
    }

    /// <summary>
    /// Unlike the units badge, the shop badge is shown whenever the shop button is unlocked, with
    /// no count check.
    /// </summary>
    private void RefreshBoosterQty()
    {
        if (btnGasha.locked)
            return;

		gashaNotificationAnim.gameObject.SetActive(true);
		PlayNotificationAnim(gashaNotificationAnim, gashaNotificationNumberAnim);
	}
	
	/// <summary>
	/// Plays the badge animation now and the number animation two seconds later through the timers
	/// manager.
	/// </summary>
	private void PlayNotificationAnim(Animation anim, Animation textAnim)
	{
        anim.Play();
		loc.timersManager.Wait(TimeSpan.FromSeconds(2), ()=> textAnim.Play());

	}

    private void RemoveNotificationGasha(Button button)
    {
        gashaNotificationAnim.gameObject.SetActive(false);
        
    }

    private void RemoveNotificationCollection(Button button)
    {
        unitsNotificationAnim.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Set as the callback of map, shop and collection, so the pressed button becomes locked.
    /// </summary>
    private void LockButton(Button buttonToLock) 
    {
        buttonToLock.locked = true;
    }

    /// <summary>
    /// Lets other screens take the same path as pressing the map button, including its
    /// interactivity check.
    /// </summary>
    public void GoWorldMapFromOutside()
    {
        MapClicked();
    }

    public void InsideMain()
    {
        ActiveSelectedBtn(true, btnMainLanding.gameObject);
    }

    public void InsideWorldMap()
    {
        ActiveSelectedBtn(true, btnMap.gameObject);
    }

    public void InsideUnits()
    {
        ActiveSelectedBtn(true, btnCollection.gameObject);
    }

    public void InsideStore()
    {
        ActiveSelectedBtn(true, btnGasha.gameObject);
    }

    /// <summary>
    /// Passing null means no button matches, so every listed button is unlocked while its
    /// BlockSelected marker is still turned on.
    /// </summary>
    public void ClearRed()
    {
        ActiveSelectedBtn(true, null);
    }
	#endregion
	
	#region Callbacks
    private void MainClicked()
    {
        loc.navigationManager.OpenSection<MainLandingScreen>();
    }

	private void MapClicked()
	{
        // Ignored while interactivity is off; otherwise it opens WorldMap, marks the map button
        // and tells the tutorial manager the map was clicked.
        if (interactivityEnabled)
        {
            GoToSection("WorldMap");
            ActiveSelectedBtn(true, btnMap.gameObject);
            ModelLocator.instance.tutorialManager.ListenEvent("buttonMapClicked");
        }
	}
	
	private void StoreClicked()
	{
		// ForceUpdateTexts is handed over as a callback, and the last argument passes on whether a
		// tutorial is running.
		ShopScreen.Open ("[CONFIGURAR METRICA BARRA NAVEGACION]", ForceUpdateTexts, false, false, false, ModelLocator.instance.tutorialManager.isDoingTutorial);
        ActiveSelectedBtn(true, btnGasha.gameObject);
	}
	
	public void UnitsClicked()
	{
		// Clearing card news before opening UnitsScreen makes the units count zero on the next
		// refresh.
		loc.notificationManager.MarkNoNewsForCards();
        ActiveSelectedBtn(true, btnCollection.gameObject);
        ModelLocator.instance.navigationManager.OpenSection<UnitsScreen>(true);
	}
	
	private void SettingsClicked()
	{
        ModelLocator.instance.navigationManager.OpenSection(Main.Settings);
	}
	
	#endregion

    /// <summary>
    /// For every listed button, turns on its BlockSelected child if present and sets locked to
    /// value for the button whose object equals btn and to the opposite for the others. With value
    /// true and btn being the map, the map is locked and main, collection and shop are unlocked.
    /// </summary>
    private void ActiveSelectedBtn(bool value, GameObject btn) 
    {
         foreach(Button item in buttons)
         {
             Transform select = item.transform.Find("BlockSelected");
             if(select!=null)
             {
                 select.gameObject.SetActive(value);
             }

             if(item.gameObject == btn) 
             {
                 item.locked = value;
             }
             else
             {
                 item.locked = !value;
             }
         }
    }
}

public class ButtonBarScreenState
{
	
}
