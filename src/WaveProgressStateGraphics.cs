/*
 * Switches on the objects matching a wave's progress state when it starts, and reports the bounds
 * of whichever base is active. Each state only activates objects and never hides any.
 */
using UnityEngine;

public class WaveProgressStateGraphics : MonoBehaviour {

    public WaveProgressState state;
    public GameObject completeBase;
    public GameObject completeIcon;
    public GameObject incompleteBase;
    public GameObject currentIcon;
    public GameObject bossIcon1;
    public GameObject bossIcon2;
    public GameObject bossText;

    void Start () {
	// BOSS1 and BOSS2 differ only in which boss icon shows; both add the boss text over the
	// incomplete base.
	switch (state) {
	case WaveProgressState.NOTSET:
	    NotSet();
	    break;
	case WaveProgressState.CURRENT:
	    Current();
	    break;
	case WaveProgressState.WON:
	    Won();
	    break;
	case WaveProgressState.BOSS1:
	    Boss1 ();
	    break;
		case WaveProgressState.BOSS2:
			Boss2 ();
			break;
	}
    }

    public void NotSet () {
	Debug.Log ("NotSet state");
	incompleteBase.SetActive (true);
    }

    public void Current() {
	Debug.Log ("Current state");
	incompleteBase.SetActive (true);
	currentIcon.SetActive (true);
    }
    
    public void Won() {
	Debug.Log ("Won state");
	completeBase.SetActive (true);
	completeIcon.SetActive (true);
    }
    public void Boss1() {
	Debug.Log ("Boss state");
	incompleteBase.SetActive(true);
	bossIcon1.SetActive( true );
	bossText.SetActive( true );
    }
    public void Boss2() {
	Debug.Log ("Boss state");
	incompleteBase.SetActive(true);
	bossIcon2.SetActive( true );
	bossText.SetActive( true );
    }
    public Bounds GetBounds () {
	// The incomplete base is checked before the complete one; with neither active an empty Bounds
	// at the origin is returned.
	if (incompleteBase.activeSelf) {
	    return incompleteBase.CalculateBounds();
	}
	if (completeBase.activeSelf) {
	    return completeBase.CalculateBounds();
	}
	return new Bounds ();
    }
}
