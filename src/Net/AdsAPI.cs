/*
 * Requests a DoubleClick ad slot as text and pulls the first image URL out of the returned markup.
 * It then downloads that image as a texture. GetDoubleClickTexture returns an AdTexture at once,
 * and the handle is filled in later. The handle first tracks the text request's progress, then the
 * image request's. When the image arrives or any step fails, the handle calls TextureArrived,
 * which stores the texture (null on failure) and raises onTexture2DArrived.
 */
using System;
using System.Text;

using UnityEngine;

using Bean;
using MELSAREL;
using Util;

namespace Net
{
    public class AdsAPI : AbstractAPI
    {
        /**
		 * A Texture2D
		 */
        public class AdTexture
        {
            /// <summary>
            /// AdTexture is a handle for one pending ad download; _serviceRequest is the running
            /// image request and _texture2D the texture handed over by TextureArrived.
            /// </summary>
            private string _adUnit;
            private ServiceManager.ServiceRequest _serviceRequest;
            private Texture2D _texture2D;

            private event Action<AdTexture> _onTexture2DArrived;

            internal AdTexture(string adUnit)
            {
                _adUnit = adUnit;
            }

            public event Action<AdTexture> onTexture2DArrived
            {
                add { _onTexture2DArrived += value; }
                remove { _onTexture2DArrived -= value; }
            }

            public string adUnit 
            {
                get { return _adUnit; }
            }

            /// <summary>
            /// Reports 1 once a texture is stored, else the progress of the attached request, or 0
            /// before any request is attached.
            /// </summary>
            public float progress 
            {
                get 
                {
                    if (_texture2D != null)
                    {
                        return 1f;
                    }
                    return _serviceRequest == null ? 0f : _serviceRequest.Progress;
                }
            }

            /// <summary>
            /// While an attached request is done, its WWW texture is returned even before
            /// TextureArrived runs; afterwards the stored texture is used.
            /// </summary>
            public Texture2D texture2D
            {
                get 
                {
                    if (_serviceRequest != null && _serviceRequest.IsDone)
                    {
                        return _serviceRequest.WWW.texture;
                    }
                    return _texture2D;
                }
            }

            public bool hasTexture2D
            {
                get { return texture2D != null; }
            }

            internal ServiceManager.ServiceRequest ServiceRequest
            {
                set { _serviceRequest = value; }
            }

            /// <summary>
            /// Also used as the failure path with a null texture, so subscribers must handle
            /// texture2D being null. Clearing the request makes the getters fall back to the stored
            /// texture.
            /// </summary>
            internal void TextureArrived(Texture2D texture, object internalParams)
            {
                _texture2D = texture;
                _serviceRequest = null;
                if (_onTexture2DArrived != null)
                {
                    _onTexture2DArrived(this);
                }
            }
        }

        public AdsAPI() : base() {}

        public static AdTexture GetDoubleClickTexture(string adUnit, int width, int height)
        {
            AdTexture adTexture = new AdTexture(adUnit);

            AbstractRequest.HandleServiceError errorHandler =
                (AbstractRequest originalRequest, Exception exception, object internalParams) =>
            {
                Debug.LogError("Cannot download TextCode from DoubleClick's url. The reason is [" + exception.Message + "]");
                adTexture.TextureArrived(null, null);
            };

            WebResourceService.ResultHandlerText resultHandlerText = 
                (string text, object internalParams) =>
            {
                string[] splittedText = text.Split(new string[]{"cimg src\\x3d\\x22"}, StringSplitOptions.None);
				if (splittedText.Length > 1) {
					splittedText = splittedText[1].ToString().Split(new string[]{"\\x22"}, StringSplitOptions.None);
					if (splittedText.Length > 1)
                    {
                        // Requests the Texture itself
						adTexture.ServiceRequest = ServiceProvider.Instance.getWebResourceService().CallForTexture2D(
                            splittedText[0].ToString(),
                            new WebResourceService.ResultHandlerTexture2D(adTexture.TextureArrived),
                            errorHandler,
                            null,
                            15
                        );
						// Returning here leaves the handle waiting for the image request, which
						// reports through TextureArrived or errorHandler.
						return;
					}
				}
                // Reached when either marker is missing; the handle is completed with a null
                // texture.
                Debug.LogError("Cannot parse url from DoubleClick TextCode [" + text + "]");
                adTexture.TextureArrived(null, null);
                return;
            };

            string url = BuildDoubleClickURL(adUnit, width, height);

            ServiceProvider.Instance.getWebResourceService().CallForText(url, resultHandlerText, errorHandler, null, 15);

            return adTexture;
        }

        /// <summary>
        /// Uses only the last two '/'-separated segments. For example, "/1234/site/unit" splits
        /// into ["", "1234", "site", "unit"], giving "site" and "unit". A value with fewer than two
        /// segments makes the index throw.
        /// </summary>
        private static string BuildDoubleClickURL(string networkCodeAndAdUnit, int width, int height)
        {
            var split = networkCodeAndAdUnit.Split('/');
            int qtyParts = split.Length;
            var adUnit1 = split[qtyParts - 2];
            var adUnit2 = split[qtyParts - 1];
            StringBuilder doubleClickURLBuilder = new StringBuilder();

            doubleClickURLBuilder.Append("https://securepubads.g.doubleclick.net/gampad/ads?gdfp_req=1&output=json_html&callback=window.parent.googletag.impl.pubads.setAdContentsBySlotForAsync&impl=fifs&enc_prev_ius=%2F0%2F1&iu_parts=");

            doubleClickURLBuilder.Append(adUnit1);
            // %2C is the URL-encoded comma that joins the two ad unit parts.
            doubleClickURLBuilder.Append("%2C");
            doubleClickURLBuilder.Append(adUnit2);

            doubleClickURLBuilder.Append("&prev_iu_szs=");
            // The slot size goes in as WIDTHxHEIGHT; the screen size parameters that follow are
            // fixed at 1360x768.
            doubleClickURLBuilder.Append(width);
            doubleClickURLBuilder.Append("x");
            doubleClickURLBuilder.Append(height);
            doubleClickURLBuilder.Append("&u_h=768&u_w=1360");
            return doubleClickURLBuilder.ToString();
        }
    }
}
