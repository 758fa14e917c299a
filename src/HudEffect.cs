/*
 * Shows this object's renderer briefly: PlayAnimation enables it, and the Waiter hides it again
 * after 0.1 seconds.
 */
using UnityEngine;

public class HudEffect : MonoBehaviour {

    void Start () {
	
	}
    public void Visible(bool value)
    {
        this.renderer.enabled = value;
    }

    public void PlayAnimation()
    {
        this.Visible(true);
        MonoSingleton<Waiter>.Instance.Wait(0.1f, gameObject, OnEndAnim);        
    }

    private void OnEndAnim()
    {
        this.Visible(false);
    }
	
	void Update () {
	
	}
}
