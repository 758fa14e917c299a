/*
 * Fits a tk2dCamera to the device screen. On Start, when the camera has resolution overrides, the
 * first override's scale is set to the largest uniform scale at which the native resolution fits
 * on screen. The leftover screen space on each axis is then stored both in native units and as a
 * fraction of the native size. getScaleFactor computes the same fit scale on its own, but returns
 * 1 while the screen lies between the native resolution and fullArea.
 */
using UnityEngine;

namespace DorviLor
{
    [RequireComponent(typeof(tk2dCamera))]
    public class CameraResizer : MonoBehaviour
    {
        public Vector2 fullArea;

        private tk2dCamera _camera;

        private Vector2 _extraResolution;
        public Vector2 extraResolution
        {
            get { return _extraResolution; }
        }

        private Vector2 _extraResolutionRatio;
        public Vector2 extraResolutionRatio
        {
            get { return _extraResolutionRatio; }
        }

        void Start()
        {
            _camera = gameObject.GetComponent<tk2dCamera>();
            if (_camera.resolutionOverride.Length > 0)
            {
                tk2dCameraResolutionOverride camOverride = _camera.resolutionOverride[0];
                camOverride.scale = GetScale(_camera);

                // Example: native 960x640 on a 1136x640 screen gives scale 1, extra 176 by 0, and
                // a ratio of about 0.18 by 0.
                _extraResolution.x = Screen.width / camOverride.scale - _camera.nativeResolutionWidth;
                _extraResolution.y = Screen.height / camOverride.scale - _camera.nativeResolutionHeight;
                _extraResolutionRatio.x = _extraResolution.x / _camera.nativeResolutionWidth;
                _extraResolutionRatio.y = _extraResolution.y / _camera.nativeResolutionHeight;

            }
        }

        private float GetScale(tk2dCamera cam)
        {
            return Mathf.Min(Screen.width / (float)cam.nativeResolutionWidth, Screen.height / (float)cam.nativeResolutionHeight);
        }

        public float getScaleFactor()
        {
            tk2dCamera cam = GetComponent<tk2dCamera>();
            if (Screen.width < cam.nativeResolutionWidth || Screen.height < cam.nativeResolutionHeight || Screen.width > fullArea.x || Screen.height > fullArea.y)
                return Mathf.Min(Screen.width / (float)cam.nativeResolutionWidth, Screen.height / (float)cam.nativeResolutionHeight);
            else
                return 1;
        }
    }
}
