/*
 * Switches an inventory button between its normal look and its recommended look. On plays the
 * animation, shows the particles and the recommended state, and loads the potion's image from
 * "Potions". Off reverses all of this, and Start calls Off so the button begins in its normal
 * state.
 */
using UnityEngine;

public class btnInventory : MonoBehaviour 
{
    public Animation anim;
    public GameObject particle;

    public GameObject normalState;
    public GameObject recommendedState;
    public GameObject recommendedPic;

	void Start () 
    {
        Off();
	}

    public void On(Potion recommended)
    {
        anim.enabled = true;
        anim.Play();
        particle.SetActive(true);
        normalState.SetActive(false);
        recommendedState.SetActive(true);
        ModelLocator.instance.ChangePicture(recommendedPic, recommended.Image, "Potions");
    }
    public void Off()
    {
        anim.Stop();
        anim.enabled = false;
        particle.SetActive(false);
        normalState.SetActive(true);
        recommendedState.SetActive(false);
    }
}
