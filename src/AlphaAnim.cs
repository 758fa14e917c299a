/*
 * Fades the tk2d sprite on this object, plus the listed sprites and text meshes, to one shared
 * alpha. Awake records each target's starting alpha and then applies firstAlpha. After that,
 * Update reapplies only when the public alpha field differs from the last value applied, and
 * SetAlpha applies a value at once. With useRelativeAlpha on, each target gets the shared value
 * times its recorded starting alpha.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class AlphaAnim : MonoBehaviour
{
    [Range(0f, 1f)]
    public float alpha = 1.0f;
    [Range(0f, 1f)]
    public float firstAlpha = 1.0f;
    /// <summary>
    /// The last value passed to UpdateAlpha; Update compares alpha against it so that an unchanged
    /// value does no work.
    /// </summary>
    private float _lastAlpha = 1.0f;

    public tk2dBaseSprite sprite;
    public tk2dBaseSprite[] sprites = new tk2dAnimatedSprite[0];
    public tk2dTextMesh[] texts = new tk2dTextMesh[0];
    private float _spriteAlpha = 0f;
    private float[] _spritesAlpha;
    private float[] _textsAlpha;
    private float[] _textsAlpha2;

    public bool useRelativeAlpha;

    private Color _color = new Color(1f, 1f, 1f, 1f);
    
	void Awake ()
	{
        // Replaces any sprite assigned in the inspector with the component on this object, which
        // may be null.
        this.sprite = GetComponent<tk2dBaseSprite>();
        if (this.sprite != null)
            _spriteAlpha = sprite.color.a;

        // These cached alphas line up by index with sprites and texts as they were when Awake ran.
        _spritesAlpha = new float[sprites != null ? sprites.Length : 0];
        for (int i = 0; i < _spritesAlpha.Length; i++)
        {
            _spritesAlpha[i] = sprites[i].color.a;
        }

        _textsAlpha = new float[texts != null ? texts.Length : 0];
        _textsAlpha2 = new float[_textsAlpha.Length];
        for (int i = 0; i < _textsAlpha.Length; i++)
        {
            _textsAlpha[i] = texts[i].color.a;
            _textsAlpha2[i] = texts[i].color2.a;
        }

        // Setting alpha here as well makes the first Update see alpha equal to _lastAlpha and
        // skip. Because of ExecuteInEditMode, this also resets alpha whenever Awake runs in the
        // editor.
        alpha = firstAlpha;
        UpdateAlpha(firstAlpha);
	}
	
	void Update ()
    {
        if (alpha == _lastAlpha)
            return;

        UpdateAlpha(alpha);
	}

    public void SetAlpha(float alpha)
    {
        this.alpha = alpha;
        UpdateAlpha(alpha);
    }

    void UpdateAlpha(float alpha)
    {
        this._lastAlpha = alpha;

        if (sprite != null)
        {
            _color = sprite.color;
            // Example: alpha 0.5 with a recorded 0.8 gives 0.4 when relative, and 0.5 otherwise.
            _color.a = alpha * (this.useRelativeAlpha ? _spriteAlpha : 1f);
            sprite.color = _color;
            sprite.ForceUpdateColors();
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            var s = sprites[i];
            _color = s.color;
            _color.a = alpha * (this.useRelativeAlpha ? _spritesAlpha[i] : 1f);
            s.color = _color;
            s.ForceUpdateColors();
        }

        for (int i = 0; i < texts.Length; i++)
        {
            var t = texts[i];
            _color = t.color;
            _color.a = alpha * (this.useRelativeAlpha ? _textsAlpha[i] : 1f);
            t.color = _color;

            _color = t.color2;
            // Both text colors are scaled, each by its own recorded alpha, before a single Commit
            // applies them.
            _color.a = alpha * (this.useRelativeAlpha ? _textsAlpha2[i] : 1f);
            t.color2 = _color;
            
            t.Commit();
        }
    }
}
