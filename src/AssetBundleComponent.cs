using UnityEngine;
using DorviLor;

public class AssetBundleComponent : RalvoNo.AbstractComponentFromPrefab<AssetBundleComponentData>
{
    private GameObject _image;
    private Texture2D _mainTexture;
    private Texture2D _alphaTexture;

    /// <summary>
    /// Path do prefab carregado e utilizado pelo componente.
    /// </summary>
    public override string PrefabPath
    {
        get { return "Prefabs/Components/AssetBundleComponent"; }
    }

    private DorviLor.BundlesManager bundlesManager;
    /// <summary>
    /// Configura o componente de acordo com as definições contidas em <code>data</code>.
    /// </summary>
    public override void ApplyProperties()
    {
        // Outside play mode the global bundle manager is not available, so a local one is made,
        // and the loader object it creates in the scene is removed again.
        if (Application.isPlaying)
            bundlesManager = ModelLocator.instance.bundlesManager;
        else
        {
            bundlesManager = new DorviLor.BundlesManager(DorviLor.AssetsStorage.Priority.ResourcesBundles);
            DestroyImmediate(GameObject.Find("LoadersContainer").gameObject);
        }
        // Enum values are pixel sizes; scale is 3.03 per 512 pixels, so _128 gives 0.7575.
        _image.transform.localScale = new Vector2((int)Data.Width * 3.03f / 512, (int)Data.Height * 3.03f / 512);
        _mainTexture = bundlesManager.storage.GetObject<Texture2D>(Data.ImageId, Data.Path);
        _alphaTexture = bundlesManager.storage.GetObject<Texture2D>(Data.ImageIdAlpha, Data.Path);

        // In the editor the shared material is changed so no new instance leaks into the scene; at
        // runtime material gives a per-object copy.
        if (!Application.isPlaying)
        {
            _image.renderer.sharedMaterial.SetTexture("_MainTex", _mainTexture);
            _image.renderer.sharedMaterial.SetTexture("_Mask", _alphaTexture);
        }
        else
        {
            _image.renderer.material.SetTexture("_MainTex", _mainTexture);
            _image.renderer.material.SetTexture("_Mask", _alphaTexture);
        }
    }

    public void SetAssetBundleImage(string path, string imageId, string imageIdAlpha)
    {
        SetAssetBundleImage(path, imageId, imageIdAlpha, Data.Width, Data.Height);
    }

    /// <summary>
    /// Data is overwritten before being applied, so the new image comes from the stored data and
    /// outlasts later ApplyProperties calls.
    /// </summary>
    public void SetAssetBundleImage(string path, string imageId, string imageIdAlpha, AssetBundleComponentData.PowerOf2Size powerOfSizeWidth, AssetBundleComponentData.PowerOf2Size powerOfSizeHeight)
    {
        Data.Path = path;
        Data.ImageId = imageId;
        Data.ImageIdAlpha = imageIdAlpha;
        Data.Width = powerOfSizeWidth;
        Data.Height = powerOfSizeHeight;
        ApplyProperties();
    }

    /// <summary>
    /// Ação executada ao alterar o componente no Editor de Cenas.
    /// </summary>
    public override void ShowInEditor()
    {
    }

    /// <summary>
    /// Salva as referências dos objetos instanciados pela classe para uso durante a execução do jogo.
    /// </summary>
    public override void SaveObjectsReferences()
    {
        _image = ComponentGameObject.transform.Find("Image").gameObject;
    }
}
