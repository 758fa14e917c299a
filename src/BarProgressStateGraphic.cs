/*
 * Turns a progress-bar segment into one of its four looks by activating the matching child object
 * once at Start, based on the Inspector-set state; it can also measure the complete-bar object on
 * demand.
 */
using UnityEngine;

public class BarProgressStateGraphic : MonoBehaviour {

    public BarProgressState state;

	//COMPLETE INIT
    public GameObject completeInit;

	//INCOMPLETE POINT
    public GameObject incompleteFinal;

	//COMPLETE BAR
    public GameObject completeBar;

    //INCOMPLETE BAR

    public GameObject incompleteBar;

    void Start()
    {
        // Only the chosen object is activated; the others keep whatever active state the prefab
        // gave them, and a state with no case here activates nothing.
        switch (state)
        {
            case BarProgressState.COMPLETE_INIT:
                CompleteInit();
                break;
            case BarProgressState.INCOMPLETE_BAR:
                BarIncomplete();
                break;
            case BarProgressState.COMPLETE_BAR:
                BarComplete();
                break;
            case BarProgressState.INCOMPLETE_FINAL:
                IncompleteFinal();
                break;
        }
    }

    public void CompleteInit()
    {
        completeInit.SetActive(true);
    }

    public void BarIncomplete()
    {
        incompleteBar.SetActive(true);
    }

    public void BarComplete()
    {
        completeBar.SetActive(true);
    }

    public void IncompleteFinal()
    {
        incompleteFinal.SetActive(true);
    }

    public Bounds GetBounds()
    {
        // completeBar is activated just for the measurement and is left inactive on return,
        // whatever its state was before.
        completeBar.SetActive(true);

        Bounds bounds = completeBar.CalculateBounds();

        completeBar.SetActive(false);

        return bounds;
    }
}
