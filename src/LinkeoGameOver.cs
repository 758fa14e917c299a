/*
 * Holds a GameOverScreen reference; both public methods do nothing.
 */
using UnityEngine;

public class LinkeoGameOver : MonoBehaviour 
{
    public GameOverScreen gO;

    public void CallMethod()
    {
    }

    public void CallContinue()
    {
    }
}
