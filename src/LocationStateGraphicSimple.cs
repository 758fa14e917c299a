/*
 * Drives the map graphic of an ordinary location by switching between the locked, unlocked and won
 * sprites according to state. Start applies the state once. WINNING and UNLOCKING first show an
 * in-between look, then use Waiter to play the won or unlock animation 1 or 2 s later.
 */
using UnityEngine;

public class LocationStateGraphicSimple : LocationStateGraphic
{

    void Start()
    {
        switch (state)
        {
            case LocationGraphicState.UNLOCKED:
                Unlock();
                break;
            case LocationGraphicState.LOCKED:
                Lock();
                break;
            case LocationGraphicState.WON:

                Won();
                break;
            case LocationGraphicState.WINNING:
                ToWon();
                Waiter.Instance.Wait(1.0f, gameObject, WinningAnim);
                break;
            case LocationGraphicState.UNLOCKING:
                ToUnlock();
                Waiter.Instance.Wait(2.0f, gameObject, UnlockingAnim);
                break;
        }

        // The won text is set whatever the state, as long as a text mesh is assigned.
        if (WonLocationTextMesh != null)
        {
            WonLocationTextMesh.SetText(WonLocationText);
        }
    }

    /// <summary>
    /// Won outranks unlocked, and a location that is absent, or listed with neither flag, is shown
    /// locked. Only the sprites change, not state.
    /// </summary>
    public void CheckLocked()
    {
        foreach (Location location in ModelLocator.instance.UserInfo.UnlockedLocations)
        {
            if (location.Id == locationId)
            {
                if (location.isWon)
                {
                    Won();
                    return;
                }
                if (location.isUnlocked)
                {
                    Unlock();
                    return;
                }
            }
        }
        Lock();
    }
    public void Lock()
    {
        Debug.Log("lock state");

        animation.playAutomatically = false;
        alphaspriteUnlocked.gameObject.SetActive(false);
        alphaspriteLocked.gameObject.SetActive(true);
        alphaspriteWon.gameObject.SetActive(false);
    }
    public void Unlock()
    {
        Debug.Log("unlock state");

        animation.playAutomatically = false;
        alphaspriteUnlocked.gameObject.SetActive(true);
        alphaspriteLocked.gameObject.SetActive(false);
        alphaspriteWon.gameObject.SetActive(false);
    }

    public void Won()
    {
        Debug.Log("won state");

        animation.playAutomatically = false;
        alphaspriteUnlocked.gameObject.SetActive(false);
        alphaspriteLocked.gameObject.SetActive(false);
        alphaspriteWon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the shield so that WinningAnim can show it again when the won animation starts.
    /// </summary>
    public void ToWon()
    {
        Debug.Log("to won state");

        Won();
        shield.gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows the locked look with both lock pieces hidden, so UnlockingAnim can show them.
    /// </summary>
    public void ToUnlock()
    {
        Lock();
        splock.gameObject.SetActive(false);
        splockopen.gameObject.SetActive(false);
    }
    public void WinningAnim()
    {
        Debug.Log("winning anim state");

        shield.gameObject.SetActive(true);
        alphaspriteUnlocked.gameObject.SetActive(false);
        alphaspriteLocked.gameObject.SetActive(false);
        alphaspriteWon.gameObject.SetActive(true);
        animation.Play(WONANIMATION);
    }


    /// <summary>
    /// Shows both the locked and unlocked sprites and the lock pieces before UNLOCKANIMATION plays.
    /// Unlike the boss graphic, nothing here sets state to UNLOCKED.
    /// </summary>
    public void UnlockingAnim()
    {
        Debug.Log("unlock anim state");
        splock.gameObject.SetActive(true);
        splockopen.gameObject.SetActive(true);
        alphaspriteUnlocked.gameObject.SetActive(true);
        alphaspriteLocked.gameObject.SetActive(true);
        alphaspriteWon.gameObject.SetActive(false);
        animation.Play(UNLOCKANIMATION);
    }

}
