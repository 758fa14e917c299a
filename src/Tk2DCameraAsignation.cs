/*
 * Assigns the main camera to this object's tk2dCameraAnchor on Awake, then removes the script.
 */
using UnityEngine;

public class Tk2DCameraAsignation : MonoBehaviour {

	void Awake () 
    {
	    tk2dCameraAnchor anchor = GetComponent<tk2dCameraAnchor>();
        anchor.AnchorCamera = Camera.main;

        Destroy(this);
	}
}
