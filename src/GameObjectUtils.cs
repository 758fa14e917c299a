/*
 * Static helpers for Unity object hierarchies. They destroy children, merge the bounds of an
 * object with those of its children, place positions against bounds edges, search and visit the
 * transform tree depth first, copy layers, and work on single vector components. Most recursive
 * helpers go through child transforms in index order and handle each child before moving to the
 * next sibling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectUtils {

	public static void DestroyAllChildren(GameObject gameObject) {
		// The loop only ends because each child is detached from its parent. Destroy in play mode
		// is deferred, so a child that stayed attached would keep childCount unchanged and the
		// loop would never end.
		while(gameObject.transform.childCount > 0) {
			Transform transf = gameObject.transform.GetChild(0);
			if (transf != null) {
				transf.parent = null;
				Destroy(transf.gameObject);
			}
		}
	}

	public static void Destroy(GameObject gameObject) {
		if (gameObject != null) {
			// Object.Destroy is deferred and meant for play mode. Outside play mode,
			// DestroyImmediate removes the object at once.
			if (Application.isPlaying) {
				UnityEngine.Object.Destroy(gameObject);
			} else {
	        	UnityEngine.Object.DestroyImmediate(gameObject);
			}
		}
	}

	public static Bounds GetBoundsRecursively(this GameObject gameObject) {
		return GetBounds(gameObject, true, true);
	}

	/// <summary>
	/// Starts from the object's own bounds and grows them with each child's merged bounds. When
	/// sizeIgnoreDeactivate is true, inactive children are skipped. Otherwise they are included,
	/// though their own contribution is only a zero-size box at their position.
	/// </summary>
	public static Bounds GetBounds(this GameObject gameObject, bool sizeIgnoreDeactivate, bool sizeRecursive) {
		Bounds bounds = GetBounds(gameObject);
		for(int i=0; i<gameObject.transform.childCount; i++) {
			Transform child = gameObject.transform.GetChild(i);
			if (child.gameObject.activeSelf || !sizeIgnoreDeactivate) {
				bounds.Encapsulate(GetBounds(child.gameObject, sizeIgnoreDeactivate, sizeRecursive));
			}
		}
		return bounds;
	}

    /// <summary>
    /// A collider's bounds win over a renderer's. An inactive or empty object still yields a
    /// zero-size box at its position, so Encapsulate always pulls that point into the total.
    /// </summary>
    private static Bounds GetBounds(GameObject gameObject) {
		if (gameObject.activeSelf == false) {
			return new Bounds(gameObject.transform.position, Vector3.zero);
		}
        if (gameObject.collider != null) {
            return gameObject.collider.bounds;
        }
        else if (gameObject.renderer != null) {
            return gameObject.renderer.bounds;
        }
        return new Bounds(gameObject.transform.position, Vector3.zero);
    }

	public static Vector3 GetPositionAccordToAnchor(this GameObject gameObject, TextAnchor anchor, Vector3 currentPosition) {
        return GetPositionAccordToAnchor(GetBoundsRecursively(gameObject), anchor, currentPosition);
	}

    /// <summary>
    /// Left anchors take the bounds' max x and right anchors take min x. Upper anchors take max y
    /// and lower anchors take min y. Center anchors keep the current x, and z is always kept. For
    /// example, UpperLeft with bounds max (4,2) and current z 1 gives (4,2,1). MiddleCenter and any
    /// other unlisted anchor return currentPosition unchanged.
    /// </summary>
    public static Vector3 GetPositionAccordToAnchor(Bounds bounds, TextAnchor anchor, Vector3 currentPosition) {
		switch(anchor) {
		case TextAnchor.UpperCenter:
			return new Vector3(currentPosition.x, bounds.max.y, currentPosition.z);
		case TextAnchor.UpperLeft:
			return new Vector3(bounds.max.x, bounds.max.y, currentPosition.z);
		case TextAnchor.UpperRight:
			return new Vector3(bounds.min.x, bounds.max.y, currentPosition.z);
		case TextAnchor.MiddleLeft:
			return new Vector3(bounds.max.x, currentPosition.y, currentPosition.z);
		case TextAnchor.MiddleRight:
			return new Vector3(bounds.min.x, currentPosition.y, currentPosition.z);
		case TextAnchor.LowerCenter:
			return new Vector3(currentPosition.x, bounds.min.y, currentPosition.z);
		case TextAnchor.LowerLeft:
			return new Vector3(bounds.max.x, bounds.min.y, currentPosition.z);
		case TextAnchor.LowerRight:
			return new Vector3(bounds.min.x, bounds.min.y, currentPosition.z);
		default:
			return currentPosition;
		}
	}

	public static GameObject InstantiateObjFromBundle(string name, string path) {
		if (ModelLocator.instance == null) {
			throw new NotImplementedException("Model Locator's Instance doesn't exist yet!");
		}
		return GameObject.Instantiate(ModelLocator.instance.bundlesManager.storage.GetObject<GameObject>(name, path)) as GameObject;
	}

	/// <summary>
	/// Checks each child's name before searching its descendants, and returns the first match in
	/// depth-first order. The starting transform itself is never compared.
	/// </summary>
	public static Transform FindInChildren(Transform transform, string id) {				
		foreach(Transform child in transform) {
			if (child.name == id) {
				return child;
			}
			Transform result = FindInChildren(child, id);
			if (result != null) {
				return result;
			}
		}
		return null;
	}

	/// <summary>
	/// Appends to the caller's list without clearing it. The object's own particle system comes
	/// before those of its descendants.
	/// </summary>
	public static void FindParticles(GameObject gameObj, List<ParticleSystem> list, bool recursive)
	{
		if(gameObj.particleSystem != null)
			list.Add(gameObj.particleSystem);
				
		if(!recursive)
			return;

		foreach(Transform child in gameObj.transform)
			FindParticles(child.gameObject, list, recursive);
	}


	public delegate bool GameObjectAction(GameObject _go);

	/// <summary>
	/// A goAction result of true means stop. With abortLoop the whole walk ends and returns true.
	/// Without it, only that child's subtree is skipped, its siblings are still visited, and the
	/// result is false.
	/// </summary>
	public static bool ForEachGameObjectChildDoRecursively(GameObject parentGameObject, GameObjectAction goAction) {
		return ForEachGameObjectChildDoRecursively(parentGameObject, goAction, true);
	}

	public static bool ForEachGameObjectChildDoRecursively(GameObject parentGameObject, GameObjectAction goAction, bool abortLoop) {
		int max = parentGameObject.transform.childCount;
		for(int i=0; i<max; i++) {
			GameObject child = parentGameObject.transform.GetChild(i).gameObject;
			bool abort = goAction(child);
			if (abort) {
				if (abortLoop) {
					return true;
				}
			} else {
				if (ForEachGameObjectChildDoRecursively(child, goAction, abortLoop) && abortLoop) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Visits descendants only, never the starting object, and calls the action on each child that
	/// has a T component before going into that child's subtree.
	/// </summary>
	public static void ForEachChildDoRecursively<T>(this GameObject parentGameObject, Action<T> action) where T:Component {
		int max = parentGameObject.transform.childCount;
		for(int i=0; i<max; i++) {
			Transform child = parentGameObject.transform.GetChild(i);
			T chlidComponent = child.GetComponent(typeof(T)) as T;
			if (chlidComponent != null) {
				action(chlidComponent);
			}
			ForEachChildDoRecursively(child.gameObject, action);
		}
	}

	public static void MoveToLayerOf(GameObject gameObject, GameObject gameObjectWithTargetLayer) {
		MoveToLayerOf(gameObject, gameObjectWithTargetLayer, true);
	}

	/// <summary>
	/// Gives the object, and when recursively is true every descendant, the layer of the target
	/// object.
	/// </summary>
	public static void MoveToLayerOf(GameObject gameObject, GameObject gameObjectWithTargetLayer, bool recursively) {
		gameObject.layer = gameObjectWithTargetLayer.layer;
		if (recursively) {
			int max = gameObject.transform.childCount;
			for(int i=0; i<max; i++) {
				GameObject child = gameObject.transform.GetChild(i).gameObject;
				MoveToLayerOf(child, gameObjectWithTargetLayer, recursively);
			}
		}
	}
	
	public static float GetX(Vector3 vector) {
		return vector.x;
	}

	public static float GetY(Vector3 vector) {
		return vector.y;
	}

	public static float GetZ(Vector3 vector) {
		return vector.z;
	}

	/// <summary>
	/// Vector3 is a struct, so only the returned copy holds the new value, and the caller must
	/// assign it back.
	/// </summary>
	public static Vector3 SetX(this Vector3 vector, float value) {
    	vector.x = value;
    	return vector;
	}

	public static Vector3 SetY(Vector3 vector, float value) {
    	vector.y = value;
    	return vector;
	}

	public static Vector3 SetZ(Vector3 vector, float value) {
    	vector.z = value;
    	return vector;
	}

	public static Vector3 Multiply(Vector3 vector1, Vector3 vector2) {
		return new Vector3(vector1.x * vector2.x, vector1.y * vector2.y, vector1.z * vector2.z);
	}

	/// <summary>
	/// Division is per component, so a zero component in vector2 gives an infinite or NaN float
	/// rather than an exception.
	/// </summary>
	public static Vector3 Divide(Vector3 vector1, Vector3 vector2) {
		return new Vector3(vector1.x / vector2.x, vector1.y / vector2.y, vector1.z / vector2.z);
	}
}
