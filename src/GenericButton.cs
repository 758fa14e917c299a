/*
 * Runs callBackAnim on tap directly when the object has no Animation. Otherwise it only plays the
 * "Clicked" clip, and ClickedEnd, which runs the callback, is not called from this class.
 */
using UnityEngine;

public class GenericButton : MonoBehaviour
{
	public string buttonId;
	
	public System.Action callBackAnim;

    private Animation _anim;

	void Awake()
	{
        _anim = GetComponent<Animation>();
	}	
    
	public void TapActions()
	{
        if (_anim != null)
        {
		    _anim.Play("Clicked");
        }
        else
        {
            ClickedEnd();
        }
	}

    private void ClickedEnd()
    {
		if(callBackAnim != null)
		    callBackAnim();
    }
}
