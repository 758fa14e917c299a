namespace DorviLor {
using System.Collections.Generic;
using UnityEngine;
using Net;

/// <summary>
/// One row of the asset bundle catalogue, tagged "asu" in the game data. Fields of the row:
/// "_i" id, "p" platform ("a" or "i", see Device), "u" the bundle's URL and "c" the names of the
/// assets inside it, separated by commas. The downloaded bundle belongs to the URL it came from,
/// so a row whose URL changes is downloaded again.
/// </summary>
public class AssetPiece : WithIdObjectVar {
    private string _downloadedUrl;
    private int _instancesUsed;

    public string Url {
        get { return getString("u"); }
    }

    public IEnumerable<string> Catalog {
        get { return GetStringList("c", ','); }
    }

    public AssetBundle AssetBundle { get; private set; }

    public bool WasDownloaded {
        get { return _downloadedUrl != null && _downloadedUrl == Url; }
    }

    /// <summary>
    /// A bundle from an earlier URL is unloaded, keeping the objects already taken from it.
    /// </summary>
    public void MarkAsDownloaded(AssetBundle assetBundle) {
        if (AssetBundle != null && AssetBundle != assetBundle) AssetBundle.Unload(false);
        AssetBundle = assetBundle;
        _downloadedUrl = Url;
    }

    /// <summary>
    /// Counts each asset taken from the bundle as one client of it.
    /// </summary>
    public void IncreaseAssetBundleInstancesUsed(string name) {
        _instancesUsed++;
    }

    public bool AssetBundleInstanceIsUsedByOnlyOneClient {
        get { return _instancesUsed == 1; }
    }

    public static List<AssetPiece> GetAllNotDownloadedAssets() {
        return ModelLocator.instance.Assets.GetAll().FindAll(assetPiece => !assetPiece.WasDownloaded);
    }

    public static bool AreAllAssetsBundlesAlreadyDownloaded() {
        return GetAllNotDownloadedAssets().Count == 0;
    }
}
}
