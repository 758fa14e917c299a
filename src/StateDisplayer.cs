/*
 * Shows an icon, and optionally a localized name sprite, for a state. Both are looked up by sprite
 * name in their collections.
 */
using UnityEngine;

public class StateDisplayer : MonoBehaviour {
	public const string PREFIX = "status_";
	
	public tk2dSprite icon;
	public tk2dSprite txtName;
	public Animation animPlayer;
	
	private ModelLocator loc { 
		get{ return ModelLocator.instance; }
	}
	
	public void TryShowState(string state, bool showName){
		// Lowercased first: "Stun" looks up "status_stun" for the icon and "status_stun_" plus the
		// current language for the name.
		state = state.ToLower();
		int id = icon.Collection.GetSpriteIdByName(PREFIX + state, -1);
		// GetSpriteIdByName returns the fallback -1 when no sprite matches, and the icon is then
		// hidden.
		icon.gameObject.SetActive(id >= 0);
		if(icon.gameObject.activeSelf){
			icon.SetSprite(id);
		}
		
		id = txtName.Collection.GetSpriteIdByName(PREFIX + state + "_" + loc.localizationManager.currentLang, -1);
		// The name is shown only when it is requested, the icon was found and a localized sprite
		// exists.
		txtName.gameObject.SetActive(showName && icon.gameObject.activeSelf && id >= 0);
		if(txtName.gameObject.activeSelf){
			txtName.SetSprite(id);
		}
		
		foreach (AnimationState animState in animPlayer) {
			// Every state of animPlayer is given speed 20.
			animState.speed = 20;
		}
	}
	
}
