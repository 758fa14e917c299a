/*
 * Base for tiles that show a picture on picLayer. ChangePic loads through textureManager when one
 * is assigned, otherwise through the locator's overload without a texture manager. The visibility
 * helpers toggle the active state of the GameObject.
 */
using DorviLor;
using UnityEngine;

public abstract class TileBase<StateData> : ScreenBase<StateData>
{
    public TextureManager textureManager;
    public GameObject picLayer;

    protected TileBase() : base() { }

    protected ModelLocator loc { get { return ModelLocator.instance; } }

    public abstract void Clear();

    protected void SetObjectVisibility(MeshRenderer renderer, bool visible)
    {
        SetObjectVisibility(renderer.gameObject, visible);
    }

    protected void SetObjectVisibility(tk2dSprite sprite, bool visible)
    {
        SetObjectVisibility(sprite.gameObject, visible);
    }

    protected void SetObjectVisibility(GameObject obj, bool visible)
    {
        obj.SetActive(visible);
    }

    protected void ChangePic(string imageId)
    {
        // Passes a null path through to the locator.
        ChangePic(imageId, null);
    }

    protected void ChangePic(string imageId, string path)
    {
        if (textureManager != null)
            loc.ChangePicture(textureManager, picLayer, imageId, path);
        else
            loc.ChangePicture(picLayer, imageId, path);
    }
}
