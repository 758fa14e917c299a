using UnityEngine;

/// <summary>
/// Web player integration. When we make a build for 
/// the web player platform this object is going to be
/// injected in our game. We can get it through the tag
/// and make changes on-the-fly on our game properties
/// </summary>
public class WebPlayerIntegration : MonoBehaviour {

	/// <summary>
	/// Empty constructor; the component holds no state.
	/// </summary>
	public WebPlayerIntegration () {
	}
}
