/*
 * Runs the tutorial battles in sequence, one per activation of this section, and sends the player
 * to the world map after the last one. A static counter tracks which battle comes next across
 * visits. Each battle opens its pre-battle cinematic when the location defines one and otherwise
 * goes straight into the game.
 */
using System;
using DorviLor;

public class StartTutorialSection : DorviLor.Section
{
    public const string TUTORIAL_REGION = "tutorial";
    public const string FIRST_LOCATION  = "tut0";
    private const int   BATTLES_AMOUNT  = 2;

    /// <summary>
    /// Static and starting at -1, so the first GoOnState raises it to 0.
    /// </summary>
    private static int _battleIndex = -1;
    
    public StartTutorialSection()
    {
    }

    private ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }
    
    public override void Reset()
    {
    }

    protected override void GoOnState()
    {
        base.GoOnState();
        
        // With BATTLES_AMOUNT 2, indexes 0 and 1 play battles and the third activation leaves for
        // the world map.
        if((++_battleIndex) >= BATTLES_AMOUNT)
        {
            loc.contentTester.Clear();
            GoToSection("WorldMap");
        }
        else
        {
            StartBattle();
        }
    }

    private void StartBattle()
    {
        var location = GetCurrentLocation();
        
        var data = new SinglePlayerGameData(location.Id);
        data.shouldPlayCinematic = true;
        data.cinematicData       = location.GetCinematicsForTime(CinematicTime.PRE);
        data.cinematicTime       = CinematicTime.PRE;

        if(data.cinematicData != null)
        {
            GoToSection("Cinematic", data);
        }
        else
        {
            GoToSection("ingame", data);
        }
    }

    private Location GetCurrentLocation()
    {
        // Battle 0 looks up tut0. Battle 1 appends the lowercased element of the first deck card
        // to tut1.
        var id = "tut" + _battleIndex;

        // El segundo debe ser del elemento del heroe elegido
        if(_battleIndex == 1)
        {
            id += loc.UserInfo.DeckCardTeam[0].Card.Element.ToLower();
        }

        foreach(var l in loc.Regions.Get(TUTORIAL_REGION).GetLocations())
        {
            if(l.Id == id)
            {
                return l;
            }
        }

        // Thrown when no location in the tutorial region has the built id.
        throw new ArgumentException("No exite la batalla para el tutorial con el id: " + id);
    }
}
