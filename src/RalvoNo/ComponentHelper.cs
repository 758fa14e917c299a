/*
 * Static helpers for building components: clearing children, fetching or adding a data component,
 * and instantiating a prefab as a child that takes on the parent's layer.
 */
using UnityEngine;

namespace RalvoNo {
	public static class ComponentHelper {
		public static void Destroy(GameObject go) {
			GameObjectUtils.DestroyAllChildren(go);
		}
		
		public static TData SetSerializedData<TData>(ComponentHolder componentHolder) where TData : AbstractComponentData {
			var dataType = typeof(TData);
			var data = (TData)componentHolder.gameObject.GetComponent(dataType);
			// The data component is added only when none is present, so repeated calls reuse the
			// same instance.
			if(data == null)
				data = (TData)componentHolder.gameObject.AddComponent(dataType);
			return data;
		}
		
		public static GameObject Build(GameObject currentGo, string prefabPath) {
			var childGo = InstantiatePrefab(prefabPath, currentGo);
			// currentGo must have a parent, and that parent's layer is applied to every descendant
			// of currentGo, the new prefab included.
			int parentLayer = currentGo.transform.parent.gameObject.layer;
			
			// Changing layer  
			GameObjectUtils.GameObjectAction goA = delegate(GameObject go) {
				go.layer = parentLayer;
				// Returning false keeps the traversal going over all children.
				return false;
			};
			
			GameObjectUtils.ForEachGameObjectChildDoRecursively(currentGo, goA);
			return childGo;
		}

		private static GameObject InstantiatePrefab(string prefabPath, GameObject go) {
			var childGo = (GameObject)GameObject.Instantiate(Resources.Load(prefabPath));
			childGo.transform.parent = go.transform;
			childGo.transform.localPosition = Vector3.zero;
			// The instance sits at the local origin and takes the name of the object it is placed
			// under.
			childGo.name = go.name;
			return childGo;
		}
	}
}
