/*
 * A target marker that fades its sprite in or out with duration 0.5 and spins rotateObj about z
 * every frame at rotationVel degrees per second.
 */
using UnityEngine;


public class SelectionEffect : MonoBehaviour
{
    public Tk2dAlphaObject sprite;
    public GameObject container;
    public GameObject rotateObj;

    /// <summary>
    /// Set only when a fade finishes: true after PlayIn, false after PlayOut.
    /// </summary>
    public bool isVisible { get; set; }

    protected bool animating;

    private const float ROTATION_LIMIT = 180f;
    public float rotationVel = 15;
    private float _lastRot;

    public void SetScaleAndOffset(float scale, Vector3 offset)
    {
        container.transform.localScale = new Vector3(scale, scale, 1);
        container.transform.localPosition = offset;
    }

    public void PlayIn()
    {
        animating = true;
        sprite.AlphaFromTo(0f, 1f, 0.5f, endedPlayIn);
    }


    public void PlayOut()
    {
        animating = true;
        sprite.AlphaFromTo(1f, 0f, 0.5f, endedPlayOut);
    }
    private void endedPlayIn()
    {
        animating = false;
        isVisible = true;
    }

    private void endedPlayOut()
    {
        animating = false;
        isVisible = false;
    }

    public void StopAll()
    {
        // Sets alpha to zero at once, with no fade.
        sprite.SetAlpha(0);
    }

    private void Update()
    {
        rotateObj.transform.Rotate(new Vector3(0, 0, rotationVel * Time.deltaTime));
    }

    public void Pause()
    {
        // Pause keeps the speed and stops the spin; Unpause restores it.
        _lastRot = rotationVel;
        rotationVel = 0;
    }
    public void Unpause()
    {
        rotationVel = _lastRot;
    }
}
