/*
 * Plays a battle's cinematic lines one at a time, showing each line's text and speaker over the
 * location's background. Parameters supply the game data, and optionally game-over data. Opening
 * shows the first line, and the Next button advances, fading the character out and in when the
 * speaker changes. Interactivity is off during that fade. Skip or the last line ends the sequence,
 * which routes to the battle, the tutorial, the world map or the region map depending on the
 * cinematic's timing and what the battle unlocked.
 */
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class CinematicsSection : ScreenBase<CinematicsSection.CinematicsState>
{
    public DorviLor.Button btnSkip;
    public DorviLor.Button btnNext;

    public CinematicCharacter character;
    public ScreenTransitionManager characterTransition;

    public Transform backgroundContainer;
    private GameObject _background;

    private int _currentStep;

    /// <summary>
    /// Looks the id up in the CinematicCharacter localization table.
    /// </summary>
    public static string GetCharacterName(string id)
    {
        return ModelLocator.instance.localizationManager.GetText("CinematicCharacter", id);
    }

    private ModelLocator loc { get { return ModelLocator.instance; } }

    public override void Reset()
    {

    }

    protected override CinematicsState GetNewStateData()
    {
        return new CinematicsState();
    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnSkip, OnSkip);
        RegisterButton(btnNext, TryGoToNext);
    }

    private void OnSkip()
    {
        FinishCinematics();
    }

    /// <summary>
    /// Accepts either game-over data, which carries its own game data and is kept for the region
    /// map, or the game data itself. Anything else fails the cast.
    /// </summary>
    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);
        System.GC.Collect();
        if (parameters is GameOverScreen.GameOverData)
        {
            GameOverScreen.GameOverData data = (GameOverScreen.GameOverData)parameters;
            stateData.gameOverData = data;
            stateData.battleData = data.SinglePlayerGameData;
        }
        else
        {
            stateData.battleData = (SinglePlayerGameData)parameters;
        }
        
    }

    protected override void Opening()
    {
        base.Opening();
        loc.tutorialManager.ListenEvent("openSection");
        InstantiateBackground();
        // Only the first step forces the character, so an empty speaker there hides the character
        // instead of keeping a previous one.
        ShowStep(0, true);
    }

    private void ShowStep(int index, bool forceCharacter)
    {
        _currentStep = index;
        // Indexes cinematicData directly, so the list must hold at least index+1 lines.
        Cinematic step = stateData.battleData.cinematicData[_currentStep];
        stateData.info = step.Text;
        SetCharacter(step.fullActorString, step.Gesture, step.Hand, forceCharacter);
        // Pushes the new info and name into the screen texts through FillDynamicTextsParameters.
        ForceUpdateTexts();
    }

    /// <summary>
    /// An empty actor on the next line keeps the current one, with no fade. The comparison is with
    /// the current line's actor string, so the sequence A, empty, A fades on the third line because
    /// A differs from empty.
    /// </summary>
    private void TryGoToNext()
    {
        int index = _currentStep + 1;
        if (index >= stateData.battleData.cinematicData.Count)
        {
            FinishCinematics();
            return;
        }

        Cinematic nextStep = stateData.battleData.cinematicData[index];
        if (!string.IsNullOrEmpty(nextStep.fullActorString) &&
            nextStep.fullActorString != stateData.battleData.cinematicData[_currentStep].fullActorString)
        {
            ChangeActor();
        }else{
            ShowStep(index, false);
        }
    }

    /// <summary>
    /// Interactivity stays off from here until ChangeActorEnded, covering both fades.
    /// </summary>
    private void ChangeActor()
    {
        SetInteractivity(false);
        characterTransition.PlayFadeOut(SetNextStep);
    }

    private void SetNextStep()
    {
        // Advances from the step shown before the fade, so the new actor is set while the
        // character is faded out.
        ShowStep(_currentStep+1, false);
        characterTransition.PlayFadeIn(ChangeActorEnded);
    }

    private void ChangeActorEnded()
    {
        SetInteractivity(true);
    }

    /// <summary>
    /// A line with an empty name keeps the previous speaker and name unless forced, in which case the
    /// character is hidden and the name is cleared.
    /// </summary>
    private void SetCharacter(string name, string faceGesture, string handGesture, bool force)
    {
        bool hasName = !string.IsNullOrEmpty(name);
        if(force || hasName)
        {
            character.SetGesture(name, faceGesture, handGesture, force);
            stateData.characterName = hasName ? GetCharacterName(name) : string.Empty;
        }
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        target["characterName"] = stateData.characterName;
        target["info"] = stateData.info;
    }

    protected void InstantiateBackground()
    {
        // Resolves the battle's location, takes its background prefab and instantiates it under
        // backgroundContainer at its origin. Clear destroys it.
        _background = Instantiate(loc.GetLocationBackground(loc.Locations.Get(stateData.battleData.locationId))) as GameObject;
        _background.transform.parent = backgroundContainer;
        _background.transform.localPosition = Vector3.zero;
    }


    protected void FinishCinematics()
    {
        Debug.Log("cinematic ended");
        // Pre-battle cinematics lead into the battle with the same data. Otherwise, tutorial
        // battles go to the tutorial and the rest return to a map.
        if (stateData.battleData.cinematicTime == CinematicTime.PRE) GoToSection("ingame", stateData.battleData);
        else if (stateData.battleData.isTutorialBattle) GoToSection("Tutorial");
        else BackToMap();
    }

    public override void Dispose()
    {
        Clear();
        base.Dispose();
    }

    protected void Clear()
    {
        Destroy(_background);
        _background = null;
        System.GC.Collect();
    }

    /// <summary>
    /// Goes to the world map only when this battle's location was just won and the win unlocked a
    /// location in another region. That region is recorded in unlockedRegionId. Example: a win in
    /// R1 that unlocks a location in R2 opens WorldMap with unlockedRegionId set to R2's id;
    /// otherwise the R1 region map opens.
    /// </summary>
    protected void BackToMap()
    {
        bool goToWorldmap = false;

        List<string> wonLocations = loc.contentTester.GetNewWonLocations();
        GameResultType pResult = loc.contentTester.lastResult;
        Region pRegion = loc.Locations.Get(stateData.battleData.locationId).GetRegion();
        string pRegionId = pRegion.Id;

        if (wonLocations.Count > 0 && pResult == GameResultType.WIN && wonLocations.Contains(stateData.battleData.locationId))
        {
            List<string> unlockedLocations = loc.contentTester.GetNewUnlockedLocations();
            foreach (string locId in unlockedLocations)
            {

                if (loc.Locations.Get(locId).GetRegion().Id != pRegionId)
                {
                    goToWorldmap = true;
                    loc.contentTester.unlockedRegionId = loc.Locations.Get(locId).GetRegion().Id;
                    // The first unlocked location outside the current region decides.
                    break;
                }
            }
        }

        if (goToWorldmap)
        {
            GoToSection("WorldMap", stateData.battleData);
        }
        else
        {

            BackToRegionmap(pRegion);
        }
    }

    protected void BackToRegionmap(Region region)
    {
        // Passes the game-over data when the screen came from a game over, and the region
        // otherwise.
        if (stateData.gameOverData != null) GoToSection("RegionMap", stateData.gameOverData);
        else GoToSection("RegionMap", region);
    }


    /// <summary>
    /// Values that FillDynamicTextsParameters reads as characterName and info. Both start empty.
    /// </summary>
    public class CinematicsState
    {
        public SinglePlayerGameData battleData;
        public GameOverScreen.GameOverData gameOverData;
        public string info = string.Empty;
        public string characterName = string.Empty;
    }
}
