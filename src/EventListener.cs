/*
 * Forwards a parameterless public call to the booster screen's ConsumeBooster.
 */
using UnityEngine;

public class EventListener : MonoBehaviour
{
	public OpenBoosterAnimationScreen openBoosterScreen;

	public void ConsumeBoosterEvent()
	{
		openBoosterScreen.ConsumeBooster();
	}
}
