using UnityEngine;

namespace RalvoNo {
	/// <summary>
	/// Classe <c>NewSectionModel</c>
	/// </summary>
	public abstract class NewSectionModel : Section, IComponent {

		/// <summary>
		/// Recebe o MonoBehaviour que guarda o <c>componentData</c> do <c>DorviLor</c>
		/// </summary> 
		public abstract void SetSerializedData(ComponentHolder componentHolder);

		/// <summary>
		/// Método que instancia os componentes.              
		/// </summary>
		public abstract void Build();

		/// <summary>
		/// Método que de fato executa as ações do <c>DorviLor</c>
		/// </summary>
		public abstract void ApplyProperties();

		/// <summary>
		/// Destrói o gameobject da seção
		/// </summary>
		public virtual void Destroy() {
			ComponentHelper.Destroy(gameObject);
		}

		/// <summary>
		/// Método que mostra os componentes na editor.              
		/// </summary>
		public abstract void ShowInEditor();
		
		/// <summary>
		/// Método que busca e guarda os objetos do prefab
		/// </summary>
		public abstract void SaveObjectsReferences();

		/// <summary>
		/// Retorna a instancia monoBehavior da classe
		/// </summary>
		/// <returns>Instancia MonoBehavior da classe</returns>
		public MonoBehaviour MonoBehaviour() {
			return this;
		}

	}

	/// <summary>
	/// Classe genérica <c>NewSectionModel </c>
	/// </summary>
	public abstract class NewSectionModel<TData> : NewSectionModel, IComponent<TData> where TData : AbstractComponentData {

		/// <summary>
		/// Set only by SetSerializedData; null before it is called.
		/// </summary>
		private TData _data;

		public TData Data {
			get {
				return _data;
			}
		}

		public GameObject ComponentGameObject { get; set; }

		public virtual string PrefabPath { get { return null; } }

		public override void SetSerializedData(ComponentHolder componentHolder) {
			this._data = ComponentHelper.SetSerializedData<TData>(componentHolder);
		}

		public override void Build() {
			this.ComponentGameObject = ComponentHelper.Build(this.gameObject, this.PrefabPath);
		}

		public T Find<T>(string path) where T : MonoBehaviour {

			var gameObject = this.gameObject;

			// In the editor, lookups go to the built prefab copy instead of this object.
			if (!Application.isPlaying) {
				gameObject = this.ComponentGameObject;
			}

			return AbstractComponent.Find<T>(path, gameObject);
		}
	}


}
