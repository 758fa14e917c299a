/*
 * Owns two spot markers, one for player-side and one for opponent-side characters, instantiated
 * from prefabs under a default container and starting invisible. ShowCurrent attaches the matching
 * spot to a character and fades it in, fading out the previous one if it differs. HideCurrent
 * returns the spot to the container and fades it out.
 */
using System;

using UnityEngine;


public class SelectionDisplayer : IDisposable
{
    private const string USER_SPOT = "SpotUser";
    private const string OPP_SPOT = "SpotOpp";

    private SelectionEffect _userSpot;
    private SelectionEffect _oppSpot;

    private SelectionEffect _lastSpot;

    private GameObject _defaultContainer;

    public SelectionDisplayer(GameObject defaultContainer)
    {
        _defaultContainer = defaultContainer;

        _userSpot = CreateSpot(USER_SPOT, true);
        _oppSpot = CreateSpot(OPP_SPOT, true);
    }

    private ModelLocator loc { get { return ModelLocator.instance; } }

    private SelectionEffect CreateSpot(string name, bool stop)
    {
        GameObject obj = loc.InstantiateObj(name, "Prefabs/Ingame");
        obj.transform.parent = _defaultContainer.transform;

        SelectionEffect effect = obj.GetComponent<SelectionEffect>();

        if (stop)
            effect.StopAll();

        return effect;
    }

    public void ShowCurrent(CardCharacterController c)
    {

        // Side.PLAYER uses the user spot; any other side uses the opponent spot.
        SelectionEffect spot = c.side.side == Side.PLAYER ? _userSpot : _oppSpot;

        spot.transform.parent = c.modelData.StatesCenteredPositon;
        spot.transform.localPosition = Vector3.zero;

        Vector3 scaleTemp = spot.transform.localScale;
        // Only the z scale is reset to 1; x and y keep the prefab's values.
        scaleTemp.z = 1;
        spot.transform.localScale = scaleTemp;

        // Showing the same spot on another character moves it without a fade-out.
        if (_lastSpot != null && spot != _lastSpot)
            _lastSpot.PlayOut();

        spot.SetScaleAndOffset(c.modelData.targetScale, c.modelData.targetOffset);
        spot.PlayIn();

        _lastSpot = spot;
    }

    public void HideCurrent()
    {
        if (_lastSpot == null)
            return;

        // Reparenting back keeps the spot from following the character it was on.
        _lastSpot.transform.parent = _defaultContainer.transform;
        _lastSpot.PlayOut();

        _lastSpot = null;
    }

    public void Dispose()
    {
        GameObject.Destroy(_userSpot.gameObject);
        GameObject.Destroy(_oppSpot.gameObject);

        _userSpot = null;
        _oppSpot = null;
        _lastSpot = null;
    }
}
