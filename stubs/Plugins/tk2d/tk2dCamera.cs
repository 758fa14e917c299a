// Stand-in for 2D Toolkit's tk2dCamera, tk2dCameraSettings, tk2dCameraResolutionOverride and tk2dCameraAnchor: the camera keeps its native resolution and sets its Unity camera to one unit per native pixel; anchors follow their camera.
using System;
using UnityEngine;

[Serializable]
public class tk2dCameraResolutionOverride
{
	public string name = "Wildcard";
	public float scale = 1f;
}

[Serializable]
public class tk2dCameraSettings
{
	public enum ProjectionType { Orthographic, Perspective }
	public enum OrthographicOrigin { BottomLeft, Center }

	public ProjectionType projection = ProjectionType.Orthographic;
	/// <summary>The Unity camera stand-in looks at its centre, so Center is the origin it can show.</summary>
	public OrthographicOrigin orthographicOrigin = OrthographicOrigin.Center;
}

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth = 960, nativeResolutionHeight = 640;
	public tk2dCameraResolutionOverride[] resolutionOverride = { new tk2dCameraResolutionOverride() };
	/// <summary>The clipped region in world units: x, y of its lower-left corner, z width, w height.</summary>
	public Vector4 viewportRegion = new Vector4(0f, 0f, 100f, 100f);
	public bool viewportClippingEnabled;
	[SerializeField] tk2dCameraSettings cameraSettings = new tk2dCameraSettings();
	[SerializeField] tk2dCamera inheritSettings;

	/// <summary>A camera that inherits another's configuration shares its settings.</summary>
	public tk2dCameraSettings CameraSettings { get { return inheritSettings != null ? inheritSettings.CameraSettings : cameraSettings; } }
	public tk2dCamera InheritConfig { get { return inheritSettings; } set { inheritSettings = value; UpdateCameraMatrix(); } }

	public Camera UnityCamera
	{
		get
		{
			var cam = GetComponent<Camera>();
			return cam != null ? cam : gameObject.AddComponent<Camera>();
		}
	}

	/// <summary>The camera that maps screen points: the inherited one for a clipped camera.</summary>
	public Camera ScreenCamera { get { return viewportClippingEnabled && inheritSettings != null ? inheritSettings.UnityCamera : UnityCamera; } }

	void Awake() { UpdateCameraMatrix(); }
	void Start() { UpdateCameraMatrix(); }
	void LateUpdate() { UpdateCameraMatrix(); }

	/// <summary>Orthographic, one world unit per native pixel at the first override's scale.</summary>
	public void UpdateCameraMatrix()
	{
		if (CameraSettings.projection != tk2dCameraSettings.ProjectionType.Orthographic) return;
		var cam = UnityCamera;
		float scale = resolutionOverride != null && resolutionOverride.Length > 0 && resolutionOverride[0].scale > 0f ? resolutionOverride[0].scale : 1f;
		cam.orthographic = true;
		cam.orthographicSize = (Screen.height > 0 ? Screen.height : nativeResolutionHeight) / (2f * scale);
	}
}

/// <summary>Keeps its object at a point of its camera's screen (a corner, an edge middle or the centre) plus an offset in pixels.</summary>
public class tk2dCameraAnchor : MonoBehaviour
{
	[SerializeField] Camera _anchorCamera;
	[SerializeField] tk2dBaseSprite.Anchor _anchorPoint = tk2dBaseSprite.Anchor.UpperLeft;
	[SerializeField] Vector2 _offset;

	public Camera AnchorCamera { get { return _anchorCamera; } set { _anchorCamera = value; UpdateTransform(); } }
	public tk2dBaseSprite.Anchor AnchorPoint { get { return _anchorPoint; } set { _anchorPoint = value; UpdateTransform(); } }
	public Vector2 AnchorOffsetPixels { get { return _offset; } set { _offset = value; UpdateTransform(); } }

	void Start() { UpdateTransform(); }
	void Update() { UpdateTransform(); }

	public void UpdateTransform()
	{
		if (_anchorCamera == null) return;
		Rect pr = _anchorCamera.pixelRect;
		int col = (int)_anchorPoint % 3, row = (int)_anchorPoint / 3;
		Vector3 world = _anchorCamera.ScreenToWorldPoint(new Vector3(pr.x + pr.width * col / 2f + _offset.x, pr.y + pr.height * row / 2f + _offset.y, 0f));
		transform.position = new Vector3(world.x, world.y, transform.position.z);
	}
}
