/*
 * After each render of its camera, reads the source render texture into a texture and saves it as
 * a numbered PNG under savePath until frames images exist.
 */
using System.IO;
using UnityEngine;

public class ParticleExporter : MonoBehaviour
{
	public RenderTexture source;
	public string savePath;
	public int frames = 10;
	public int pad = 3;
	public string imageName = "particle_";
	
	private Texture2D _dest;
	private int _currentIndex;

	void Awake()
	{
		_dest = new Texture2D(source.width, source.height);
		_currentIndex = 0;
	}

	void OnPostRender()
	{
		if (_currentIndex >= frames)
			return;
		
		RenderTexture.active = source;

		_dest.ReadPixels(new Rect(0, 0, _dest.width, _dest.height), 0, 0);
		_dest.Apply();

		byte[] bytes = _dest.EncodeToPNG();

		// Index 7 with pad 3 gives particle_007.png.
		File.WriteAllBytes(savePath + "/" + imageName + _currentIndex.ToString().PadLeft(pad, '0') + ".png", bytes);

		_currentIndex++;
	}
}
