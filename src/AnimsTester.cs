using System.Collections.ObjectModel;
using SmoothMoves;
using UnityEngine;

/// <summary>
/// AnimsTester creates an animation director (of sorts) that allows a character to play every animation it has
/// By clicking on the screen you play the next animation
/// </summary>
public class AnimsTester : MonoBehaviour
{
	/// <summary>
	/// The camera is optional
	/// </summary>
	public Camera cameraToRaycast;
	
public BoneAnimation player;
	private Collection<string> _labels;
	/// <summary>
	/// We use this index to grab the next animation
	/// </summary>
	private int _currentIndex;

	private void Start()
	{
		_labels = new Collection<string>();
		foreach(AnimationState anim in player.animation)
		{
			_labels.Add( anim.name);
		}

		player.RegisterUserTriggerDelegate(DealWithTrigger);
	}
	
	// Update is called once per frame
	private void Update ()
	{
        // Without a camera, clicks are never handled and only the first label is shown.
        if ( null != cameraToRaycast && Input.GetMouseButtonUp(0))
        {
            // generate a ray backwards from the mouse position on the screen
            // the point we click at is the origin and we fire into the screen
            Ray ray = cameraToRaycast.ScreenPointToRay(Input.mousePosition);
            
            // we need a sotrage place for the results of our raycasting
            RaycastHit clickedOnObject;
            
            // actually do the raycast
            // the ray contains the origin and direction of where we want to cast
            // the raycast returns what it hit (if anything) in the second parameter 
            if ( Physics.Raycast(ray, out clickedOnObject))
            {
                // Only clicks on the player's own collider advance the animation; hits on other
                // objects are ignored.
                if (clickedOnObject.collider == player.gameObject.collider)
                {
                	// The index starts at 0, so the first click plays the second animation and the
                	// sequence wraps back to 0 after the last one.
                	_currentIndex ++;
                	if (_currentIndex >= _labels.Count)
                	{
                		_currentIndex =0;
                	}
                	
                	player.Play(_labels[_currentIndex]);
                }
            }
            
        }
    }

	private void DealWithTrigger(UserTriggerEvent e)
	{
		Debug.Log("trigged " + e.tag +
		                 " at frame " + e.frame);
	}

	private void OnGUI()
	{
		// Shows the label at the current index. Start runs before the first OnGUI, so _labels is
		// already filled by then.
		GUI.Box(new Rect(0,0,500,50), "Nombre: " + _labels[_currentIndex]);
	}
}
