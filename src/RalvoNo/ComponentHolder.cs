/*
 * Holds a component's class name and builds that component on a child GameObject of the same name.
 * Build creates the child and component once, clears and rebuilds the component's content, then
 * has it save references and apply properties. In the editor nested holders are built from here,
 * while at play time each holder builds from its own Awake. The component reads its data from this
 * holder or from a source holder set beforehand.
 */
using UnityEngine;
using IxvoDex.Tests;

namespace RalvoNo {
	public class ComponentHolder : MonoBehaviour {
		
		// the class of component that need to be managed
		public string ComponentClassName;
		
		// the go that contains component
		GameObject _childGameObject;
		private ComponentHolder _sourceComponentHolderForDataSetting;
		
		public bool IsRootGameObject { get { return transform.parent == null; } }
		public bool IsBuilded { get { return _childGameObject != null; } }
		
		void Awake() {
			if (Application.isPlaying)
				Build();
		}
		
		public void Build() {
			var component = TryToCreateComponentGameObject();

			// Clearing first makes Build repeatable, because earlier content is removed before it
			// is built again.
			component.Destroy();
			component.Build();
			
			// In Editor, the sub components should be builded on their awakes
			if (!Application.isPlaying)
				GameObjectUtils.ForEachChildDoRecursively<ComponentHolder>(gameObject, delegate(ComponentHolder componentHolder) { componentHolder.Build(); });

			// References are saved only after building, nested holders included, so they point at
			// the final objects.
			component.SaveObjectsReferences();
			component.ApplyProperties();
		}
		
		public static ComponentHolder CreateComponentAt<T>(GameObject parentGameObject) where T : IComponent {
			// needed to avoid Start&Awake called before the finish of scrip declaration when AddComponent
			parentGameObject.SetActive(false);
			var componentHolder = parentGameObject.AddComponent<ComponentHolder>();
			componentHolder.ComponentClassName = ReflectionUtils.GetNameOfClass<T>();
			parentGameObject.SetActive(true);
			return componentHolder;
		}
		
		public IComponent GetComponentInstance() {
			// The component is looked up by its class name string, and the result is null before
			// the child exists.
			return (_childGameObject == null ? null : (IComponent)_childGameObject.GetComponent(ComponentClassName));
		}
		
		public T GetComponentInstance<T>() {
			return (T)GetComponentInstance();
		}
		
		public void SaveChanges() {
		}
	
		public void SetSourceComponentHolderForDataSetting(ComponentHolder sourceComponentHolderForDataSetting) {
			_sourceComponentHolderForDataSetting = sourceComponentHolderForDataSetting;
		}
		
		public void ShowComponentInEditor() {
			if (_childGameObject != null) {
				var abstractComponent = _childGameObject.GetComponentInChildren<AbstractComponent>();
				if (abstractComponent != null)
					abstractComponent.ShowInEditor();
			}
		}
		
		private IComponent TryToCreateComponentGameObject() {
			if (_childGameObject == null) {
				_childGameObject = new GameObject();
				_childGameObject.name = ComponentClassName;
				_childGameObject.transform.parent = gameObject.transform;
				_childGameObject.transform.localPosition = Vector3.zero;
			}
			
			IComponent component = GetComponentInstance();
			if (component == null) {
				component = (IComponent)_childGameObject.AddComponent(ComponentClassName);
				// Data comes from the source holder when one is set and from this holder
				// otherwise; it is bound only when the component is first added.
				component.SetSerializedData(_sourceComponentHolderForDataSetting == null ? this : _sourceComponentHolderForDataSetting);
			}
			return component;
		}
	}
}
