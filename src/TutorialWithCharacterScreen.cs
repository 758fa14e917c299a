/*
 * Adds a speaking character to tutorial steps. A step's Config names which character object to
 * activate and is passed to CinematicsSection to produce the characterName text. Initialize forces
 * all characters off first, and later steps with an empty Config keep the previous character.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialWithCharacterScreen : TutorialScreen
{
    public GameObject[] characters;
    
    private string      _characterName = string.Empty;
    
    public override void Initialize()
    {
        SetCharacter(null, true);
        base.Initialize();
    }
    
    protected override void Show(Tutorial step)
    {
        SetCharacter(step.Config, false);
        base.Show(step);
    }

    private void SetCharacter(string name, bool force)
    {
        var noEmpty = ! string.IsNullOrEmpty(name);
        
        foreach(var c in characters)
        {
            if(force || noEmpty)
            {
                // Activates only the object whose name equals the requested one; with force and a
                // null name, every character is turned off.
                c.SetActive(c.name == name);
            }
        }

        if(force || noEmpty)
        {
            _characterName = noEmpty ? CinematicsSection.GetCharacterName(name) : string.Empty;
        }
    }
    
    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        target["characterName"]  = _characterName;
    }
}
