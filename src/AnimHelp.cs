using System;
using UnityEngine;

public class AnimHelp : MonoBehaviour
{

    public Action callback;
    public Animation animation;

    // Use this for initialization
    void Awake()
    {

        // Falls back to the Animation component on this same GameObject when no animation was
        // assigned beforehand.
        if (animation == null)
            animation = gameObject.GetComponent<Animation>();
    }

    private void CallFromAnim()
    {
        // Skipping a null callback means the call does nothing instead of throwing.
        if (callback != null)
        {
            callback();
        }
    }

    void Start()
    {

    }
    void Update()
    {
    }



}
