namespace DorviLor {
using System;
using UnityEngine;
using Net;

/// <summary>
/// Downloads the AssetBundle of one <see cref="AssetPiece"/> through ServiceManager, so a failure
/// reaches the generic "no connection" popup and RequestData.Retry downloads it again.
/// </summary>
public class AssetBundleDownloader : AbstractRequest {
    /// <summary>
    /// Seconds without progress before the download counts as timed out.
    /// </summary>
    private const int DOWNLOAD_TIME_OUT = 30;

    private Action<AssetBundle, AssetPiece> _onLoaded;
    private float _lastProgress;
    private bool _loaded;

    /// <summary>
    /// From 0 to 1; stays at 1 once the bundle has been handed to the caller.
    /// </summary>
    public float progress {
        get { return _loaded ? 1f : (ServiceRequest == null ? 0f : ServiceRequest.Progress); }
    }

    public void Call(Action<AssetBundle, AssetPiece> onLoaded, HandleServiceError onError, AssetPiece piece) {
        _onLoaded = onLoaded;
        requestDataObject = new RequestData(this, piece.Url, null, 0, OnDownloaded, onError, piece);
        TryCallService();
    }

    protected override void TryCallService() {
        try {
            _lastProgress = 0;
            // The timeout is extended while the download keeps moving, so a large bundle on a slow
            // connection is not cut.
            ServiceRequest = ServiceManager.Instance.Call(() => new WWW(requestDataObject.Url), DOWNLOAD_TIME_OUT, () => {
                float current = ServiceRequest.Progress;
                bool moved = current > _lastProgress;
                _lastProgress = current;
                return moved;
            }, ServiceCallFinished);
        } catch (Exception e) {
            StartCoroutine(HandleProblems(e));
        }
    }

    protected override bool ResponseHasProblems(WWW www) {
        return base.ResponseHasProblems(www) || www.assetBundle == null;
    }

    private void OnDownloaded(WWW www, object internalParams) {
        _loaded = true;
        _onLoaded(www.assetBundle, (AssetPiece)internalParams);
    }
}
}
