// Stand-in for 2D Toolkit's tk2dTextMesh (compiled into the game's assembly, as the game's copy implements its RalvoNo.TextField): keeps text, colours, scale and anchor; Commit sizes its mesh from the text (a blank font of fixed glyph size).
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
public class tk2dTextMesh : MonoBehaviour, RalvoNo.TextField
{
	/// <summary>Glyph advance and line height of the blank font, in local units at scale 1.</summary>
	public const float GlyphWidth = 18f, LineHeight = 32f;

	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white, _color2 = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] TextAnchor _anchor = TextAnchor.LowerLeft;
	[SerializeField] bool _useGradient, _formatting, _inlineStyling;
	[SerializeField] int _maxChars = 100, _wordWrapWidth;
	bool _dirty;

	public string text { get { return _text; } set { _text = value ?? ""; _dirty = true; } }
	public Color color { get { return _color; } set { _color = value; _dirty = true; } }
	public Color color2 { get { return _color2; } set { _color2 = value; _dirty = true; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; _dirty = true; } }
	public TextAnchor anchor { get { return _anchor; } set { _anchor = value; _dirty = true; } }
	public bool useGradient { get { return _useGradient; } set { _useGradient = value; _dirty = true; } }
	public bool formatting { get { return _formatting; } set { _formatting = value; _dirty = true; } }
	public bool inlineStyling { get { return _inlineStyling; } set { _inlineStyling = value; _dirty = true; } }
	public int maxChars { get { return _maxChars; } set { _maxChars = value; _dirty = true; } }
	public int wordWrapWidth { get { return _wordWrapWidth; } set { _wordWrapWidth = value; _dirty = true; } }

	/// <summary>The text as shown: at most maxChars characters, without ^ style codes when inlineStyling, wrapped when formatting.</summary>
	public string FormattedText
	{
		get
		{
			string s = _text;
			if (_inlineStyling) s = System.Text.RegularExpressions.Regex.Replace(s, @"\^(c[0-9a-fA-F]{4}|C[0-9a-fA-F]{8}|.)", m => m.Value == "^^" ? "^" : "");
			if (s.Length > _maxChars) s = s.Substring(0, Math.Max(0, _maxChars));
			if (_formatting && _wordWrapWidth > 0) s = Wrap(s, Math.Max(1, (int)(_wordWrapWidth / GlyphWidth)));
			return s;
		}
	}

	void Awake() { Commit(); }

	void LateUpdate() { if (_dirty) Commit(); }

	public void SetText(string s)
	{
		text = s;
		Commit();
	}

	/// <summary>Rebuilds the mesh from the current text, so renderer bounds give the text's size.</summary>
	public void Commit()
	{
		_dirty = false;
		string[] lines = FormattedText.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Math.Max(longest, line.Length);
		var size = new Vector2(longest * GlyphWidth * Mathf.Abs(_scale.x), (longest == 0 ? 0 : lines.Length) * LineHeight * Mathf.Abs(_scale.y));
		// TextAnchor runs upper to lower, left to right.
		int col = (int)_anchor % 3, row = (int)_anchor / 3;
		var centre = new Vector3((1 - col) * size.x / 2f, (row - 1) * size.y / 2f, 0f);
		tk2dBaseSprite.BuildQuad(this, new Bounds(centre, size), _color);
	}

	public void ForceUpdateColors() { Commit(); }

	public GameObject GetGameObject() { return gameObject; }

	static string Wrap(string s, int perLine)
	{
		var sb = new System.Text.StringBuilder();
		foreach (string line in s.Split('\n'))
		{
			int lineLength = 0;
			foreach (string word in line.Split(' '))
			{
				if (lineLength > 0 && lineLength + 1 + word.Length > perLine) { sb.Append('\n'); lineLength = 0; }
				else if (lineLength > 0) { sb.Append(' '); lineLength++; }
				sb.Append(word);
				lineLength += word.Length;
			}
			sb.Append('\n');
		}
		return sb.ToString(0, Math.Max(0, sb.Length - 1));
	}
}
