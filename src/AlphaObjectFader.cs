/*
 * Fades an overlay in while lifting chosen characters in front of it, then fades it out and puts
 * them back. CharsAlphaIn first restores any characters still lifted, then stores each new
 * character's parent z and sets it to -ammount, and tweens alpha from 0 to the target.
 * CharsAlphaOut tweens back to 0, and its EndOut callback restores the stored z values and hides
 * the renderer. The list and the dictionary of lifted characters are shared by both paths.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlphaObjectFader : Tk2dAlphaObject 
{
	private float _targetAlpha;

	private List<CardCharacterController> _currentlyNonFaded = new List<CardCharacterController>();
	private Dictionary<CardCharacterController,float> _currentlyNonFadedLastZ = new Dictionary<CardCharacterController,float>();
	public float ammount = 400.0f;
	
	public void CharsAlphaIn(List<CardCharacterController> ignoreFade, float time, float targetAlpha)
	{
		renderer.enabled = true;
		_targetAlpha = targetAlpha;
		
		// Restoring and clearing first keeps the dictionary free of earlier keys. Add at the next
		// step throws ArgumentException on a key already present.
		AssignLastZ();
		AssignNewZ(ignoreFade);
		
		AlphaFromTo(0.0f, _targetAlpha, time, null);
	}
	
	public void CharsAlphaOut(float time)
	{
		AlphaFromTo(_targetAlpha, 0.0f, time, EndOut);
	}
	
	private void EndOut()
	{
		AssignLastZ();
		renderer.enabled = false;
	}
	
	protected void AssignNewZ(List<CardCharacterController> ignoreFade)
	{
		foreach(CardCharacterController characterController in ignoreFade)
		{
			Transform trans = characterController.transform.parent.transform;
			_currentlyNonFaded.Add(characterController);
			_currentlyNonFadedLastZ.Add(characterController, trans.localPosition.z);
			// With ammount 400, a parent at z 3 is moved to z -400, and 3 is kept for the restore.
			characterController.transform.parent.transform.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, -ammount);
		}
	}
	
	protected void AssignLastZ()
	{
		if(_currentlyNonFadedLastZ.Count>0)
		{
			foreach(CardCharacterController characterController in _currentlyNonFaded)
			{
				Transform trans = characterController.transform.parent.transform;
				trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, _currentlyNonFadedLastZ[characterController]);
			}
		}
		_currentlyNonFaded.Clear();
		_currentlyNonFadedLastZ.Clear();
	}
}
