/*
 * Shows the user or target marker and stops or replays its animation; as Stop rewinds, Unpause
 * starts the default clip over.
 */
using UnityEngine;

public class TargetSelection : MonoBehaviour {

    public GameObject targetDisplayer;
    public GameObject userDisplayer;

    public Animation anim;

    public void Pause()
    {
        anim.Stop();
    }
    public void Unpause()
    {
        anim.Play();
    }

    public void Show(bool isUser)
    {
        targetDisplayer.SetActive(!isUser);
        userDisplayer.SetActive(isUser);
    }

    public void Hide()
    {
        targetDisplayer.SetActive(false);
        userDisplayer.SetActive(false);
    }
}
