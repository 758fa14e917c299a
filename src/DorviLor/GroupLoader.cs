namespace DorviLor {
using System;
using System.Collections.Generic;
using UnityEngine;
using Commons;
using Net;

/// <summary>
/// Baixa e carrega os AssetsBundles que for setado para serem baixados através de <see cref="AssetPiece.downloadedButNotUsed">AssetPiece.downloadedButNotUsed</see> e <see cref="AssetPiece.downloadedAndUsed">AssetPiece.downloadedAndUsed</see> do Model do MVC de UnityCat.
/// </summary>
internal class GroupLoader {
    private readonly GameObject _loadersContainer;
    private AssetsStorage _storage;
    private Action _onLoadEnded;
    private List<AssetPiece> _assetsToLoad;
    private AssetBundleDownloader _assetLoading;
    private int _currentIndex;
    private float _accumulativeProgress;

    public GroupLoader(AssetsStorage storage, GameObject loadersContainer) {
        _storage = storage;
        _loadersContainer = loadersContainer;
    }

    /// <summary>
    /// Informa se os bundles estão sendo baixados.
    /// </summary>
    /// <value>Retorna <code>true</code> para baixando e <code>false</code> para parado.</value>
    public bool isLoading {get {return _assetsToLoad != null;}}

    /// <summary>
    /// Informa o progresso total do download dos bundles.
    /// </summary>
    /// <value>Retorna valor de valor de <code>0</code> até <code>1</code>.</value>
    public float GetLoadingProgressRatio() {
        // Each bundle counts for one unit, e.g. two of four done plus 0.5 on the third gives (2 +
        // 0.5) / 4 = 0.625.
        return isLoading ? (_accumulativeProgress + _assetLoading.progress) / _assetsToLoad.Count : 0;
    }

    /// <summary>
    /// Informa o progresso total e também atual do download dos bundles.
    /// </summary>
    /// <value>Retorna valor do tipo <see cref="BundlesManager.DownloadProgress">BundlesManager.DownloadProgress</see>.</value>
    public BundlesManager.DownloadProgress GetProgress() {
        return (isLoading ? new BundlesManager.DownloadProgress(_assetsToLoad.Count, _currentIndex, _assetLoading.progress, GetLoadingProgressRatio()) : new BundlesManager.DownloadProgress(0, 0, 0, 0));
    }

    /// <summary>
    /// Baixa e carrega os AssetsBundles que for setado para serem baixados através de <see cref="AssetPiece.downloadedButNotUsed">AssetPiece.downloadedButNotUsed</see> e <see cref="AssetPiece.downloadedAndUsed">AssetPiece.downloadedAndUsed</see> do Model do MVC de UnityCat.
    /// </summary>
    /// <param name="onEnded">Função que será chamada ao terminar.</param>
    public void DownloadLoadAllNecessaryAssets(Action onEnded) {
        // Only one batch may run at once; a second call while loading throws instead of queueing.
        if(isLoading) throw new Exception("Unable to load another group while is charging one!");
        _onLoadEnded = onEnded;
        _assetsToLoad = AssetPiece.GetAllNotDownloadedAssets();
        if(_assetsToLoad.Count > 0) {
            StartLoad();
        } else {
            // An empty batch still ends through EndLoad, so onEnded runs synchronously in that
            // case.
            EndLoad();
        }
    }

    private void EndLoad() {
        // Clearing the list first makes isLoading false before the callback, so onEnded may start
        // a new batch.
        _assetsToLoad = null;
        _assetLoading = null;
        if(_onLoadEnded != null)
            _onLoadEnded();
    }

    private void StartLoad() {
        _currentIndex = 0;
        _accumulativeProgress = 0;
        TestLoadNextAsset();
    }

    private void TestLoadNextAsset() {
        if(_currentIndex < _assetsToLoad.Count) {
            var assetPiece = _assetsToLoad[_currentIndex];
            // Entries already downloaded are skipped without adding progress, so the ratio can
            // stay below 1 until EndLoad clears it.
            if(assetPiece.WasDownloaded) {
                _currentIndex ++;
                TestLoadNextAsset();
            } else {
                _assetLoading = CreateDownloader();
                _assetLoading.Call(OnAssetLoaded, LoadError, assetPiece);
            }
        } else {
            EndLoad();
        }
    }

    private void OnAssetLoaded(AssetBundle bundle, AssetPiece assetPiece) {
        assetPiece.MarkAsDownloaded(bundle);
        // The finished download's progress is added before the index moves on, so the ratio does
        // not drop back when the next downloader starts.
        _accumulativeProgress += _assetLoading.progress;
        _currentIndex ++;
        TestLoadNextAsset();
    }

    private void LoadError(AbstractRequest originalRequest, Exception exception, object internalParams) {
        // On error the index does not advance and no next download starts; the batch stays loading
        // until something else resumes it.
        ConfigFactory.Instance.GetGameConfig.GetGenericNetworkProblemsHandler()(originalRequest, exception, internalParams);
    }

    private AssetBundleDownloader CreateDownloader() {
        var go = new GameObject();
        go.transform.parent = _loadersContainer.transform;
        // A random suffix keeps each downloader object's name distinct under the container.
        go.name = "Service_" + RandomUtils.Instance.FastString(10);

        return go.AddComponent<AssetBundleDownloader>();
    }
}
}
