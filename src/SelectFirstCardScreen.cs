/*
 * Shows the tutorial's candidate main characters, one per placeholder, each with an element base
 * sprite. Choosing one plays a celebrate animation on that character and a taunt animation on the
 * others, and records the choice with the model locator. It then fires the "cardsSelected"
 * tutorial event, disables input, and moves to the "Tutorial" section after outDuration seconds.
 * Characters created in Opening are collected in stateData and disposed when the screen goes off
 * state or is disposed.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;
using DorviLor;

public class SelectFirstCardScreen : ScreenBase<SelectFirstCardScreen.ScreenState> 
{
	public GameObject[] charactersPHs;
	public tk2dSprite[] characterElements;
	public Button[] characterSelectors;
	public float outDuration = 2f;

	private ModelLocator loc
	{
		get { return ModelLocator.instance; }
	}

	public override void Reset() 
	{
	}

	protected override void Opening() 
	{
		base.Opening();

		List<Card> cards = loc.GetInitialTutorialMainCharacterPossibilities();
		// Loops up to the largest of the three lengths but stops at the placeholder count.
		// Placeholders beyond the number of cards are deactivated, and element sprites are set
		// only where a matching slot exists.
		for(int count = Mathf.Max(characterElements.Length, cards.Count, charactersPHs.Length), i = 0; i < count; i++ )
		{
			if(i >= charactersPHs.Length)
			{
				break;
			}
			
			charactersPHs[i].SetActive(i < cards.Count);
			if(charactersPHs[i].activeSelf)
			{
				Card card = cards[i];
				CreateCharacter(charactersPHs[i], card);
				
				if(i < characterElements.Length)
				{
					characterElements[i].SetSprite("Base_" + card.Element.ToLower());
				}
			}
		}
	}
	
	private void CreateCharacter(GameObject layer, Card card) 
	{
		// Instantiates the cinematic character prefab under the placeholder, resets its local
		// position and scale, and adds it to stateData.characters. SelectCharacter relies on this
		// list to reach each character by index.
		GameObject go = GameObject.Instantiate(MonoSingleton<GlobalPrefabRegistry>.Instance.cinematicCharacterPrefab) as GameObject;
		go.transform.parent = layer.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		
		CinematicCardCharacter character = go.GetComponent<CinematicCardCharacter>();
		character.Create(null, card, loc.timersManager);
		stateData.characters.Add( character );
	}

	protected override void RegisterButtons() 
	{
		base.RegisterButtons();
		
		foreach(Button characterSelector in characterSelectors)
		{
			// Each button's position in characterSelectors is the card index it selects. This
			// index also addresses both stateData.characters and the possibilities list.
			RegisterButton(characterSelector, GetSelectFunc(characterSelectors.IndexOf(characterSelector)));
		}
	}
	
	private System.Action GetSelectFunc(int index)
	{
		// The closure captures its own index parameter, so each button keeps a separate value.
		return delegate {
			SelectCharacter(index);
		};
	}

	private void SelectCharacter(int index)
	{
        for (int i = 0; i < stateData.characters.Count; ++i)
        {
            if (i == index)
            {
                stateData.characters[i].DoCelebrateAnim();
            }
            else
            {
                stateData.characters[i].DoTauntAnim();
            }
        }
        // Reads the possibilities list again and uses the same index, so the list is expected to
        // come back in the same order it had when Opening ran.
        loc.SelectTutorialMainCharacter(loc.GetInitialTutorialMainCharacterPossibilities()[index].Id);
		
		loc.tutorialManager.ListenEvent( "cardsSelected" );
		
		// Input stays disabled while the outDuration wait runs, so another selection cannot start
		// a second transition.
		this.SetInteractivity(false);
		loc.appTimerManager.Wait(System.TimeSpan.FromSeconds(outDuration), StartGame);
	}
	
	private void StartGame()
	{
		GoToSection( "Tutorial" );
	}

	protected override ScreenState GetNewStateData() 
	{
		return new ScreenState();
	}

	protected override void GoOffState() 
	{
		TryDestroyCharacters();
		base.GoOffState();
	}

	public override void Dispose() 
	{
		TryDestroyCharacters();
		base.Dispose();
	}

	/// <summary>
	/// Returns early when stateData is null, because Dispose can run when no state exists.
	/// </summary>
	private void TryDestroyCharacters()
	{
		if(stateData == null)
		{
			return;
		}
		
        foreach (CinematicCardCharacter cardCharacter in stateData.characters)
        {
            cardCharacter.Dispose();
        }
	}
	
	public class ScreenState 
	{
		public List<CinematicCardCharacter> characters = new List<CinematicCardCharacter>();
	}
}
