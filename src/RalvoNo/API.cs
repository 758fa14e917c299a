/*
 * Contracts for prefab-based UI components: typed data bound to a GameObject, lookup of
 * MonoBehaviours by path, and lifecycle calls for building, destroying and editor display.
 */
using DorviLor;
using UnityEngine;

namespace RalvoNo
{
    /// <summary>
    /// Extends the non-generic interface, so any component can be held as IComponent for lifecycle
    /// calls.
    /// </summary>
    public interface IComponent<TData> : IComponent where TData : AbstractComponentData
    {
        TData Data { get; }
        GameObject ComponentGameObject { get; set; }
        string PrefabPath { get; }

        T Find<T>(string path) where T : MonoBehaviour;
    }

    public interface IComponent
    {
        void ApplyProperties();
        void SaveObjectsReferences();
        void Build();
        void Destroy();
        void ShowInEditor();
        void SetSerializedData(ComponentHolder componentHolder);

        MonoBehaviour MonoBehaviour();
    }

    public interface IUIInteractiveComponent
    {
        void SetInteractivity(bool enabled);
    }

    public enum ScrollOrientation
    {
        Vertical,
        Horizontal
    }

    public interface TextField
    {
        void SetText(string text);

        GameObject GetGameObject();
    }
}
