/*
 * Drives a layered 2D cutscene character built from back, body, hand and face pieces. SetGesture
 * loads textures for each piece by name from the Cutscenes storage. Update fades the character
 * each frame by writing the alpha animator's current value into the vertex colors of every mesh in
 * toAnim.
 */
using UnityEngine;

public class CinematicCharacter : MonoBehaviour 
{
	public GameObject back, body, hand, face;
	
	public AlphaAnim alphaAnimator;
	
	public MeshFilter[] toAnim;
	
	private const string BACK_NAME = "back_{0}";
	private const string BODY_NAME = "body_{0}";
	private const string HAND_NAME = "hand_{0}_{1}";
	private const string FACE_NAME = "face_{0}_{1}";

	private Color _alpha = Color.white;
	
	void Update ()
	{
		_alpha.a = alphaAnimator.alpha;
		int i = -1;
		while (++i < toAnim.Length)
		{
			// A new array is built each frame, sized to the mesh's vertex count, with every vertex
			// white at the current alpha.
			Color32[] colors = new Color32[toAnim[i].mesh.vertexCount];
			for (int j = 0; j < colors.Length; j++)
			{
				colors[j] = _alpha;
			}
			toAnim[i].mesh.colors32 = colors;
		}
	}
	
	ModelLocator loc
	{
		get { return ModelLocator.instance; }
	}
	
	private void ChangeImage(GameObject image, string name, bool force)
	{
		Texture2D texture = loc.bundlesManager.storage.GetObject <Texture2D>(name, "Cutscenes", false);
		Texture2D textureAlpha = loc.bundlesManager.storage.GetObject <Texture2D>(name + "_a", "Cutscenes", false);
		
		// Both the colour texture and its "_a" alpha texture must exist. Otherwise force hides the
		// piece, and without force the piece keeps its previous image.
		if (texture != null && textureAlpha != null)
		{
			image.SetActive (true);
			loc.ChangePicture(texture, textureAlpha, image);
		} 
		else if (force) image.SetActive (false);
	}
	
	public void SetGesture (string character, string faceGesture, string handGesture, bool force)
	{
		// An empty character hides the whole object and stops here.
		gameObject.SetActive (!string.IsNullOrEmpty(character));
		if (!gameObject.activeSelf) return;
		
		ChangeImage(back, string.Format(BACK_NAME, character), force);
		ChangeImage(body, string.Format(BODY_NAME, character), force);

		// A blank gesture leaves that piece as it was. Character "knight" with hand gesture "wave"
		// loads "hand_knight_wave" and "hand_knight_wave_a".
		if (!string.IsNullOrEmpty(handGesture))
		{
			ChangeImage(hand, string.Format(HAND_NAME, character, handGesture), force);
		}
		if (!string.IsNullOrEmpty(faceGesture))
		{
			ChangeImage(face, string.Format(FACE_NAME, character, faceGesture), force);
		}
	}
}
