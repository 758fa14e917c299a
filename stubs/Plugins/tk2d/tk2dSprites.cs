// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dAnimatedSprite, tk2dSpriteCollectionData, tk2dSpriteDefinition, tk2dSpriteAnimator): they keep collection, sprite, colour and scale, and their mesh bounds give the layout sizes.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One sprite of a collection: its name, its size (boundsData = centre, size, in local units) and its uvs.</summary>
[Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	public Vector3[] boundsData = { Vector3.zero, new Vector3(64f, 64f, 0f) };
	public Vector3[] untrimmedBoundsData = { Vector3.zero, new Vector3(64f, 64f, 0f) };
	public Vector2[] uvs = { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
	/// <summary>Made for a name that a blank placeholder collection was asked for.</summary>
	public bool blank;

	public tk2dSpriteDefinition() { }
	public tk2dSpriteDefinition(string name, float width, float height)
	{
		this.name = name;
		boundsData = new[] { Vector3.zero, new Vector3(width, height, 0f) };
		untrimmedBoundsData = new[] { Vector3.zero, new Vector3(width, height, 0f) };
	}

	public Bounds GetBounds() { return new Bounds(boundsData[0], boundsData[1]); }
	public Bounds GetUntrimmedBounds() { return new Bounds(untrimmedBoundsData[0], untrimmedBoundsData[1]); }
}

/// <summary>
/// The named sprites of an atlas. A collection with no definitions (or only blank ones) is a blank
/// placeholder for missing art: any name asked of it is added with a blank 64x64 definition.
/// </summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();

	public bool IsBlankPlaceholder { get { return spriteDefinitions.TrueForAll(d => d.blank); } }

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		int id = spriteDefinitions.FindIndex(d => d.name == name);
		if (id < 0 && name != null && IsBlankPlaceholder)
		{
			spriteDefinitions.Add(new tk2dSpriteDefinition(name, 64f, 64f) { blank = true });
			id = spriteDefinitions.Count - 1;
		}
		return id < 0 ? defaultValue : id;
	}

	public bool IsValidSpriteId(int id) { return id >= 0 && id < spriteDefinitions.Count; }

	private static tk2dSpriteCollectionData _blank;
	/// <summary>The shared blank collection that sprites set up without one use.</summary>
	internal static tk2dSpriteCollectionData Blank
	{
		get
		{
			if (_blank == null)
			{
				var go = new GameObject("tk2dBlankSpriteCollection");
				DontDestroyOnLoad(go);
				_blank = go.AddComponent<tk2dSpriteCollectionData>();
			}
			return _blank;
		}
	}
}

[RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	[SerializeField] protected tk2dSpriteCollectionData collection;
	[SerializeField] protected int _spriteId;
	[SerializeField] protected Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection != null ? collection : tk2dSpriteCollectionData.Blank; }
		set { collection = value; Build(); }
	}

	public int spriteId { get { return _spriteId; } set { SetSprite(value); } }
	public Color color { get { return _color; } set { _color = value; UpdateColors(); } }
	public Vector3 scale { get { return _scale; } set { _scale = value; Build(); } }

	public tk2dSpriteDefinition CurrentSprite
	{
		get { var c = Collection; return c.IsValidSpriteId(_spriteId) ? c.spriteDefinitions[_spriteId] : null; }
	}

	protected virtual void Awake() { Build(); }

	public void SetSprite(int newSpriteId)
	{
		if (!Collection.IsValidSpriteId(newSpriteId))
		{
			Debug.LogError("SetSprite: sprite id " + newSpriteId + " is not in collection " + Collection.name);
			return;
		}
		_spriteId = newSpriteId;
		Build();
	}

	/// <summary>An unknown name logs an error and keeps the current sprite.</summary>
	public bool SetSprite(string spriteName)
	{
		int id = Collection.GetSpriteIdByName(spriteName, -1);
		if (id < 0)
		{
			Debug.LogError("SetSprite: sprite '" + spriteName + "' is not in collection " + Collection.name);
			return false;
		}
		SetSprite(id);
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		SetSprite(newSpriteId);
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		return SetSprite(spriteName);
	}

	public void ForceUpdateColors() { UpdateColors(); }

	/// <summary>Local bounds: the sprite's size times scale.</summary>
	public virtual Bounds GetBounds()
	{
		var def = CurrentSprite;
		Bounds b = def != null ? def.GetBounds() : new Bounds();
		return new Bounds(Vector3.Scale(b.center, _scale), Vector3.Scale(b.size, Abs(_scale)));
	}

	public Bounds GetUntrimmedBounds()
	{
		var def = CurrentSprite;
		Bounds b = def != null ? def.GetUntrimmedBounds() : new Bounds();
		return new Bounds(Vector3.Scale(b.center, _scale), Vector3.Scale(b.size, Abs(_scale)));
	}

	/// <summary>Rebuilds the mesh (a quad over GetBounds, in the sprite's colour), from which the renderer takes its bounds.</summary>
	public virtual void Build() { BuildQuad(GetBounds(), _color); }

	protected void UpdateColors()
	{
		var filter = GetComponent<MeshFilter>();
		if (filter != null && filter.sharedMesh != null) filter.sharedMesh.colors = new[] { _color, _color, _color, _color };
	}

	internal void BuildQuad(Bounds b, Color c) { BuildQuad(this, b, c); }

	internal static void BuildQuad(Component owner, Bounds b, Color c)
	{
		var filter = owner.GetComponent<MeshFilter>();
		if (filter == null) filter = owner.gameObject.AddComponent<MeshFilter>();
		if (owner.GetComponent<MeshRenderer>() == null) owner.gameObject.AddComponent<MeshRenderer>();
		// A new mesh each time, so a clone never shares its original's.
		var mesh = new Mesh();
		Vector3 min = b.min, max = b.max;
		mesh.vertices = new[] { min, new Vector3(max.x, min.y, min.z), new Vector3(min.x, max.y, min.z), max };
		mesh.colors = new[] { c, c, c, c };
		mesh.triangles = new[] { 0, 3, 1, 2, 3, 0 };
		filter.sharedMesh = mesh;
	}

	internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

	/// <summary>Where the anchor point puts a box of the given size, as its centre offset.</summary>
	internal static Vector3 AnchorOffset(int anchorIndex, Vector2 size)
	{
		// anchorIndex: column 0..2 left to right, row 0..2 bottom to top (tk2d's Anchor order).
		int col = anchorIndex % 3, row = anchorIndex / 3;
		return new Vector3((1 - col) * size.x / 2f, (1 - row) * size.y / 2f, 0f);
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dAnimatedSprite : tk2dSprite { }

/// <summary>A nine-sliced sprite: its size is dimensions (in pixels) times scale, placed by its anchor.</summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);
	[SerializeField] Anchor _anchor = Anchor.LowerLeft;
	public float borderTop = 0.2f, borderBottom = 0.2f, borderLeft = 0.2f, borderRight = 0.2f;

	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; Build(); } }
	public Anchor anchor { get { return _anchor; } set { _anchor = value; Build(); } }

	public void SetBorder(float left, float bottom, float right, float top)
	{
		borderLeft = left; borderBottom = bottom; borderRight = right; borderTop = top;
		Build();
	}

	public override Bounds GetBounds()
	{
		Vector2 size = new Vector2(_dimensions.x * Mathf.Abs(_scale.x), _dimensions.y * Mathf.Abs(_scale.y));
		return new Bounds(AnchorOffset((int)_anchor, size), new Vector3(size.x, size.y, 0f));
	}
}

/// <summary>Plays sprite animation time forward; UpdateAnimation is what LateUpdate does each frame.</summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	public bool Paused { get; private set; }
	public float ClipTimeSeconds { get; private set; }

	public void Pause() { Paused = true; }
	public void Resume() { Paused = false; }

	public virtual void LateUpdate() { UpdateAnimation(Time.deltaTime); }

	public void UpdateAnimation(float deltaTime)
	{
		if (!Paused) ClipTimeSeconds += deltaTime;
	}
}
