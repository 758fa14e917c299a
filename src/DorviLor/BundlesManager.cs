namespace DorviLor {
using System;
using UnityEngine;
using Commons;

/// <summary>
/// Gerencia o ciclo de vida dos AssetsBundles (Download, Load e Unload) e também permite o Get de objetos que estão nos AssetsBundles através do <see cref="AssetsStorage">AssetsStorage</see>.
/// </summary>
public class BundlesManager {
    private readonly GameObject _loadersContainer;
    private readonly GroupLoader _groupLoader;

    /// <summary>
    /// Providencia acesso para obter objetos que estão dentro dos AssetsBundles, mesma entidade criada no Model do MVC de UnityCat.
    /// </summary>
    public readonly AssetsStorage storage;

    /// <summary>
    /// Construtor que utiliza a prioridade para a forma de acesso aos objetos que estão dentro dos AssetsBundles. Ex: <code>AssetsStorage.Priority.BundlesResources</code> ou <code>AssetsStorage.Priority.ResourcesBundles</code>.
    /// </summary>
    public BundlesManager(AssetsStorage.Priority priority) {
        // The container holds the downloader objects and is marked so it survives scene changes,
        // keeping downloads alive across loads.
        _loadersContainer = new GameObject();
        _loadersContainer.name = "LoadersContainer";
        _loadersContainer.AddComponent<DontDestroyMe>();
        // Alterar a ordem de execução de storage e _groupLoader pode ocasionar bugs!
        storage = new AssetsStorage(priority);
        // GroupLoader keeps the storage reference it is given, so storage must be assigned before
        // this line.
        _groupLoader = new GroupLoader(storage, _loadersContainer);
    }

    /// <summary>
    /// Informa se os Bundles estão sendo baixados ou não.
    /// </summary>
    /// <value>Retorna <code>true</code> para baixando e <code>false</code> para parado.</value>
    public bool isDownloading {get {return _groupLoader.isLoading;}}

    /// <summary>
    /// Informa o progresso total do download dos bundles.
    /// </summary>
    /// <value>Retorna valor de valor de <code>0</code> até <code>1</code>.</value>
    public float downloadingProgressRatio {get {return _groupLoader.GetLoadingProgressRatio();}}

    /// <summary>
    /// Chama <see cref="GroupLoader.GetProgress()">GetProgress()</see> de <see cref="GroupLoader">GroupLoader</see>.
    /// </summary>
    public DownloadProgress GetProgress() {
        return _groupLoader.GetProgress();
    }

    /// <summary>
    /// Chama <see cref="GroupLoader.DownloadLoadAllNecessaryAssets(System.Action)">DownloadLoadAllNecessaryAssets()</see> de <see cref="GroupLoader">GroupLoader</see>.
    /// </summary>
    /// <param name="onEnded">Função que será chamada ao terminar.</param>
    public void DownloadLoadAllNecessaryAssets(Action onEnded) {
        _groupLoader.DownloadLoadAllNecessaryAssets(onEnded);
    }
		
	/// <summary>
	/// bundlesAmount and downloadingIndex count bundles in the current batch; currentProgress is
	/// the active download and totalProgress the batch ratio, both from 0 to 1.
	/// </summary>
	public struct DownloadProgress {
        public int bundlesAmount;
		public int downloadingIndex;
		public float currentProgress;
		public float totalProgress;

        public DownloadProgress(int bundlesAmount, int downloadingIndex, float currentProgress, float totalProgress) {
            this.bundlesAmount = bundlesAmount;
            this.downloadingIndex = downloadingIndex;
            this.currentProgress = currentProgress;
            this.totalProgress = totalProgress;
        }
    }
}
}
