/*
 * Component with an empty Start and Update, so adding it changes nothing.
 */
using UnityEngine;

public class PopUpLock : MonoBehaviour 
{

	void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}
}
