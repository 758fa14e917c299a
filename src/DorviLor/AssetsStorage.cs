/*
 * Looks up a named asset either in the loaded asset bundles or in Unity's Resources folder. The
 * two sources are tried in the order set by the priority given at construction. The bundle lookup
 * first scans each piece's catalog and only then asks the bundle itself, and a hit raises that
 * piece's usage count. Every public GetObject overload ends up in the four-argument version, which
 * throws when strict is true and neither source finds the asset.
 */
namespace DorviLor {
using UnityEngine;


public sealed class AssetsStorage {
    private readonly Priority _priority;

    internal AssetsStorage(Priority priority) {
        _priority = priority;
    }

    internal void UnloadAsset(AssetPiece assetPiece) {
        // The bundle is unloaded only when a single client uses it, and Unload(true) also destroys
        // the objects already loaded from it.
        if(!assetPiece.AssetBundleInstanceIsUsedByOnlyOneClient) return;
        assetPiece.AssetBundle.Unload(true);
    }

    private Type SearchInResources<Type>(string name, string path) {
        // A null or empty path makes the name alone the Resources path; for example, name "Hero"
        // with path "Chars" loads "Chars/Hero".
        path = (path != null && path != "") ? (path + "/" + name) : name;
        var o = Resources.Load(path, typeof(Type));
        if(o != null) return (Type)(object)o;
        return default(Type);
    }

    private Type SearchInBundles<Type>(string name) {
        var list = ModelLocator.instance.Assets.GetAll();
        foreach(var assetPiece in list) {
            var contains = false;
            foreach(var assetName in assetPiece.Catalog) {
                if(assetName.Equals(name)) {
                    contains = true;
                    break;
                }
            }
            if(!contains) continue;
            // A name that is in the catalog but missing from the bundle throws instead of moving
            // on, so later pieces are not tried.
            if(assetPiece.AssetBundle.Contains(name)) {
                assetPiece.IncreaseAssetBundleInstancesUsed(name);
                return (Type)(object)assetPiece.AssetBundle.Load(name, typeof(Type));
            } else {
                throw new System.Exception("Invalid catalog info for asset with url: [" + assetPiece.Url + "], trying to find name: [" + name + "]");
            }
        }
        return default(Type);
    }

    public Type GetObject<Type>(string name) {
        return GetObject<Type>(name, true);
    }

    public Type GetObject<Type>(string name, bool strict) {
        return GetObject<Type>(name, null, strict);
    }

    public Type GetObject<Type>(string name, string path) {
        return GetObject<Type>(name, path, true);
    }

    public Type GetObject<Type>(string name, string path, bool strict) {
        var answer = default(Type);
        switch(_priority) {
            case Priority.BundlesResources:
                answer = SearchInBundles<Type>(name);
                // A null result falls through to the other source; a non-null result returns at
                // once.
                if(answer != null) return answer;
                answer = SearchInResources<Type>(name, path);
                if(answer != null) return answer;
                break;
            case Priority.ResourcesBundles:
                answer = SearchInResources<Type>(name, path);
                if(answer != null) return answer;
                answer = SearchInBundles<Type>(name);
                if(answer != null) return answer;
                break;
        }
        // Non-strict callers get default(Type) instead of an exception when neither source has the
        // asset.
        if(strict)
            throw new System.Exception("There is no Object with name \"" + name + "\" in the AssetBundles loaded or Resources!");
        return default(Type);
    }

    public enum Priority {
        BundlesResources,
        ResourcesBundles
    }
}
}
