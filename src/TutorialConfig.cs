/*
 * Holds the tutorial views for one group. Each named view pairs an optional pop-up with an
 * optional back layer, and TutorialScreen finds views by name through GetView and hides them all
 * with HideAll before showing one.
 */
using System;
using UnityEngine;
using IxvoDex.Commons;

[Serializable]
public class TutorialViewConfig
{
    public string      name;
    public GameObject  popUp;
    public GameObject  backLayer;
    public bool hideContinueButton;
    public Vector2 popUpOffset;

    public void SetVisibility(bool visible)
    {
        if(backLayer != null)
        {
            backLayer.SetActive(visible);
        }
        
        if(popUp != null)
        {
            popUp.SetActive(visible);

            if(visible)
            {
                // The offset is applied every time the pop-up is shown, resetting its local
                // position.
                popUp.transform.localPosition = popUpOffset;
            }
        }
    }
}

public class TutorialConfig : MonoBehaviour
{
    public string                 groupName;
    public TutorialViewConfig[]   views;

    public TutorialViewConfig GetView(string name)
    {
        foreach(var v in views)
        {
            if(v.name == name)
            {
                return v;
            }
        }

        // An unknown name throws rather than returning null.
        throw new ArgumentException("No hay ViewConfig con el nombre: " + name);
    }

    public void HideAll()
    {
        foreach(var v in views)
        {
            v.SetVisibility(false);
        }
    }
}
