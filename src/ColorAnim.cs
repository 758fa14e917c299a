/*
 * Each frame, also in edit mode, sets this object's sprite color from r, g, b and a, which are on
 * a 0–255 scale and divided by 255. For example, an a of 127.5 gives alpha 0.5. Text meshes have
 * their own color reassigned unchanged and are committed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ColorAnim : MonoBehaviour
{
	public tk2dBaseSprite sprite;
    public tk2dTextMesh[] texts;
    
    Color _color = new Color(1f,1f,1f,1f);
	public float r = 255f;
	public float g = 255f;
	public float b = 255f;
    public float a = 255f;

	void Awake ()
	{
        this.sprite = GetComponent<tk2dBaseSprite>();
        // Update replaces this color before it is ever used.
        if (this.sprite != null)
            _color = sprite.color;
	}
	
	void Update ()
    {
        if (this.sprite != null)
        {
            _color = new Color();
            _color.r = r / 255f;
            _color.g = g / 255f;
            _color.b = b / 255f;
            _color.a = a / 255f;

            sprite.color = _color;
            sprite.ForceUpdateColors();
        }
        
        if (texts == null || texts.Length == 0) return;
        
        foreach (var text in texts)
        {
            _color = text.color;
            text.color = _color;
            text.Commit();
        }
	}
}
