/*
 * Both trigger callbacks, on entry and while staying, pass the touching collider to GetObj, which
 * looks up its CollectableObject. SetPicker stores a controller.
 */
using UnityEngine;

public class FingerDetection : MonoBehaviour 
{
    public Rigidbody rigidBody;
    private CardCharacterController _currentPicker;
    void OnTriggerEnter(Collider other) 
	{       
        this.GetObj(other);
	}
	
	void OnTriggerStay(Collider other) 
	{
        this.GetObj(other);
	}

    public void GetObj(Collider other)
    {
        CollectableObject obj = other.gameObject.GetComponent<CollectableObject>();
    }

    public void SetPicker(CardCharacterController picker)
    {
        _currentPicker = picker;
    }
}
