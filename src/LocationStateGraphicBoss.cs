/*
 * Drives the map graphic of a boss location from its state. Start applies the state once, and the
 * WINNING and UNLOCKING states chain delayed steps through Waiter. Each visual state toggles the
 * base class sprites, the boss upper part and two sets of fire objects. Once the state is
 * UNLOCKED, Update plays the open or close animation as the path avatar comes within 100 units or
 * moves past them.
 */
using UnityEngine;

public class LocationStateGraphicBoss : LocationStateGraphic
{
		public GameObject[] fires;
		public GameObject[] fireeyes;
	public GameObject BossUpperPart;
	public AudioClip unlockFX;
	public bool isOpen = false;
	public string ACTION_OPEN = "Boss_desaparece";
	public string ACTION_CLOSE = "Boss_aparece";

	public PathAvatar avatar;


	void Start ()
	{
		// WINNING shows the won look at once, plays the open animation after 1 s and the flag 1 s
		// after that. UNLOCKING shows the locked look and lights the fires after 2 s.
		switch (state) {
		case LocationGraphicState.UNLOCKED:
			Unlock ();
			break;
		case LocationGraphicState.LOCKED:
			Lock ();
			break;
		case LocationGraphicState.WON:

			Won ();
			break;
		case LocationGraphicState.WINNING:
			ToWon ();
			Waiter.Instance.Wait (1.0f, gameObject, WinningAnim);
			break;
		case LocationGraphicState.UNLOCKING:
			ToUnlock ();
			Waiter.Instance.Wait (2.0f, gameObject, UnlockingAnim);
			break;
		}

		if (WonLocationTextMesh != null) {
			WonLocationTextMesh.SetText (WonLocationText);
		}
	}

	/// <summary>
	/// Refreshes only the visuals from the user's unlocked list, and won takes priority over
	/// unlocked. A location that is not listed, or is listed with neither flag, ends in Lock. The
	/// state field is not changed, so Update still follows the earlier state.
	/// </summary>
	public void CheckLocked ()
	{
		foreach (Location location in ModelLocator.instance.UserInfo.UnlockedLocations) {
			if (location.Id == locationId) {
				if (location.isWon) {
					Won ();
					return;
				}
				if (location.isUnlocked) {
					Unlock ();
					return;
				}
			}
		}
		Lock ();





	}
	/// <summary>
	/// Locked and unlocked differ only in the fires and fire eyes. In both, all three base sprites
	/// stay hidden and the upper part shows.
	/// </summary>
	public void Lock ()
	{
		Debug.Log ("boss lock state");

		animation.playAutomatically = false;
		alphaspriteUnlocked.gameObject.SetActive (false);
		alphaspriteLocked.gameObject.SetActive (false);
		alphaspriteWon.gameObject.SetActive (false);
			
			


				BossUpperPart.SetActive (true);
				foreach (GameObject fire in fires) {
						fire.SetActive (false);
				}
				foreach (GameObject fireeye in fireeyes) {
						fireeye.SetActive (false);
				}
	}
	public void Unlock ()
	{
		Debug.Log ("boss unlock state");

		animation.playAutomatically = false;
		alphaspriteUnlocked.gameObject.SetActive (false);
		alphaspriteLocked.gameObject.SetActive (false);
		alphaspriteWon.gameObject.SetActive (false);
				BossUpperPart.SetActive (true);
				foreach (GameObject fire in fires) {
						fire.SetActive (true);
				}
				foreach (GameObject fireeye in fireeyes) {
						fireeye.SetActive (true);
				}
	}

	public void Won ()
	{
		Debug.Log ("boss won state");

		animation.playAutomatically = false;
		alphaspriteUnlocked.gameObject.SetActive (false);
		alphaspriteLocked.gameObject.SetActive (false);
		alphaspriteWon.gameObject.SetActive (true);
		
				BossUpperPart.SetActive (false);
				foreach (GameObject fire in fires) {
						fire.SetActive (false);
				}
				foreach (GameObject fireeye in fireeyes) {
						fireeye.SetActive (false);
				}
	}
	protected void showWonFlag ()
	{
		shield.gameObject.SetActive (true);
		animation.Play (WONANIMATION);
	}

	/// <summary>
	/// Like Won, but the upper part stays visible and the shield is hidden, so the open animation
	/// and then showWonFlag can reveal them in turn.
	/// </summary>
	public void ToWon ()
	{
		Debug.Log ("boss to won state");
		
		animation.playAutomatically = false;
		alphaspriteUnlocked.gameObject.SetActive (false);
		alphaspriteLocked.gameObject.SetActive (false);
		alphaspriteWon.gameObject.SetActive (true);
			BossUpperPart.SetActive (true);
		shield.gameObject.SetActive (false);
				foreach (GameObject fire in fires) {
						fire.SetActive (false);
				}
				foreach (GameObject fireeye in fireeyes) {
						fireeye.SetActive (false);
				}
	}
	public void ToUnlock ()
	{
		Lock ();

	}
	public void WinningAnim ()
	{

		animation.Play (ACTION_OPEN);
		Waiter.Instance.Wait (1f, gameObject, showWonFlag);
	}
	
	
	/// <summary>
	/// The state switches to UNLOCKED only 1 s later, in goUnlocked, and that also enables the
	/// proximity check in Update.
	/// </summary>
	public void UnlockingAnim ()
	{
		Debug.Log ("boss unlock anim state");

			ModelLocator.instance.audioManager.Play (unlockFX);
		animation.playAutomatically = false;
		alphaspriteUnlocked.gameObject.SetActive (false);
		alphaspriteLocked.gameObject.SetActive (false);
		alphaspriteWon.gameObject.SetActive (false);
			BossUpperPart.SetActive (true);

				foreach (GameObject fire in fires) {
						fire.SetActive (true);
				}
				foreach (GameObject fireeye in fireeyes) {
						fireeye.SetActive (true);
				}
		Waiter.Instance.Wait(1f, gameObject, goUnlocked);
	}
	
	protected void goUnlocked() {
		state = LocationGraphicState.UNLOCKED;
		Unlock();
	}

	/// <summary>
	/// isOpen stops each animation from restarting every frame, and at exactly 100 units neither
	/// branch runs. The avatar is only read in the UNLOCKED state, because the state test comes
	/// first.
	/// </summary>
	void Update() {
				if (state == LocationGraphicState.UNLOCKED && !isOpen && 
						Vector3.Distance (avatar.transform.position, transform.position) < 100.0f) {
						isOpen = true;
						foreach (GameObject fireeye in fireeyes) {
								fireeye.SetActive (false);
						}
					animation.Play (ACTION_OPEN);

				} else if (state == LocationGraphicState.UNLOCKED && isOpen &&
						Vector3.Distance (avatar.transform.position, transform.position) > 100.0f) {

						isOpen = false;
						foreach (GameObject fireeye in fireeyes) {
								fireeye.SetActive (true);
						}
					animation.Play (ACTION_CLOSE);

				}
		}
}
