/*
 * Base classes for components that a ComponentHolder builds on a child object. AbstractComponent
 * declares the build steps the holder calls. It also offers lookups beneath a GameObject that look
 * past holders to the components they built. The generic subclass binds a data component of type
 * TData taken from a holder, and the prefab variant builds its content by instantiating the prefab
 * at PrefabPath.
 */
using UnityEngine;

namespace RalvoNo {
	public abstract class AbstractComponent : MonoBehaviour, IComponent {
		public virtual void Destroy() { 
			// This removes the children of this object, not the object itself, so Build can start
			// over.
			ComponentHelper.Destroy(gameObject); 
		}
		
		public abstract void Build();
		public abstract void ApplyProperties();
		public abstract void ShowInEditor();
		public abstract void SaveObjectsReferences();
		public MonoBehaviour MonoBehaviour() { return this; }
		public abstract void SetSerializedData(ComponentHolder componentHolder);
	
		public ComponentHolder CloneComponentHolder() {
			var go = gameObject;
			var goCloned = new GameObject(go.name);
			// The object is kept inactive until ComponentClassName is set, so any Awake on the
			// holder runs with the name already in place.
			goCloned.SetActive(false);
			var componentHolder = goCloned.AddComponent<ComponentHolder>();
			componentHolder.ComponentClassName = go.name;
			componentHolder.SetSourceComponentHolderForDataSetting(componentHolder);
			goCloned.SetActive(true);
			return componentHolder;
		}
		
    	public static T FindInChildren<T>(GameObject parentGameObject) where T : MonoBehaviour {
			T result = null;
			
			GameObjectUtils.GameObjectAction goA = delegate(GameObject go) {
				// Objects carrying a ComponentHolder are skipped, so only plain components match;
				// returning true reports the match to the traversal.
				ComponentHolder componentHolder = go.GetComponent<ComponentHolder>();
				if (componentHolder == null) {
					T t = go.GetComponent<T>();
		                if (t != null) {
		                	result = t;
		                	return true;
					}
				}
				return false;
			};
			
	    	GameObjectUtils.ForEachGameObjectChildDoRecursively(parentGameObject, goA);
			return result;
		}	
		
    	public static T Find<T>(string path, GameObject parentGameObject) where T : MonoBehaviour {
			var t = parentGameObject.transform.Find(path);
			if (t == null) {
				Debug.Log("Could not find child GameObject on path [" + path + "]. Parent GameObject was [" + parentGameObject + "]");
				return null;
			}
			var componentHolder = t.GetComponent<ComponentHolder>();
			// A holder's component lives on a child object the holder created, so the search moves
			// into its children.
			return (componentHolder == null ? t.GetComponent<T>() : (T)componentHolder.GetComponentInChildren(typeof(T)));
		}
	}
	
	public abstract class AbstractComponent<TData> : AbstractComponent, IComponent, IComponent<TData> where TData : AbstractComponentData {
		public TData Data { get { return _data; } }
		public GameObject ComponentGameObject { get; set; }
		public virtual string PrefabPath { get { return null; } }

		public T Find<T>(string path) where T : MonoBehaviour {
			return Find<T>(path, ComponentGameObject);
		}
		
		public override void SetSerializedData(ComponentHolder componentHolder) {
			// Reads TData from the holder's object, adding one when it is absent.
			_data = ComponentHelper.SetSerializedData<TData>(componentHolder);
		}
		
		private TData _data;
	}
	
	public abstract class AbstractComponentFromPrefab<TData> : AbstractComponent<TData> where TData : AbstractComponentData {
		public override void Build() {
			ComponentGameObject = ComponentHelper.Build(gameObject, PrefabPath);
		}
	}
}
