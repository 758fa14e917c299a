/*
 * Fetches Facebook profile pictures in two steps. First it requests the picture JSON with
 * redirect=false and cuts the image URL out of the text by string search. Then it downloads that
 * URL as a texture. Each result callback receives the Facebook id together with the texture, or
 * null when the picture cannot be obtained. FacebookPictureService uses https, skips default
 * silhouette pictures and reports errors through the callback. FacebookService uses http, passes
 * null error handlers, and also posts Open Graph actions with a WWWForm.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Bean;
using Commons;
using IxvoDex;

namespace Net
{
    /// <summary>
    /// The type string is appended raw after "type=", so extra query parameters can ride along,
    /// e.g. SQUARE_SMALL yields type=square&amp;width=50&amp;height=50.
    /// </summary>
    public class FbImageSize
    {
        public readonly string type;

        public FbImageSize(string t)
        {
            type = t;
        }
    }

    public class FacebookPictureService : AbstractAPI
    {
        /// <summary>
        /// Passed as the last argument to both web requests of FacebookPictureService.
        /// </summary>
        private const int RETRIES = 1;
        private const string URL_KEY = "\"url\":";

        public FacebookPictureService() { }

        public static readonly FbImageSize LARGE = new FbImageSize("large");
        public static readonly FbImageSize SMALL = new FbImageSize("small");
        public static readonly FbImageSize SQUARE_SMALL = new FbImageSize("square&width=50&height=50");
        public static readonly FbImageSize SQUARE_LARGE = new FbImageSize("square&width=128&height=128");

        public void GetFacebookPicture(string facebookId, FbImageSize imageSize, Action<string, Texture2D> resultCallback)
        {
            StringBuilder URLRequestPicture = new StringBuilder(100);
            URLRequestPicture.Append("https://graph.facebook.com/");
            URLRequestPicture.Append(facebookId);
            URLRequestPicture.Append("/picture?redirect=false&type=");
            URLRequestPicture.Append(imageSize.type);

            WebResourceService.ResultHandlerText handleUrlResult =
                (string text, object internalParams) =>
                {
                    string resultJSON = text;
                    // No URL or a silhouette picture skips the download and reports null.
                    if (hasPhoto(resultJSON, URL_KEY))
                    {
                        string urlResult = resultJSON.Substring(resultJSON.IndexOf(URL_KEY) + URL_KEY.Length);
                        int start = urlResult.IndexOf("\"https");
                        if (start >= 0)
                        {
                            urlResult = urlResult.Substring(start + 1, urlResult.IndexOf('"', 2) - start - 1);
                            urlResult = urlResult.Replace("\\", string.Empty);
                            GetFacebookImageImpl(urlResult, facebookId, resultCallback);
                            return;
                        }
                    }
                    resultCallback(facebookId, null);
                    return;
                };

            AbstractRequest.HandleServiceError resultErrorHandler = 
                (AbstractRequest originalRequest, Exception exception, object internalParams) =>
            {
                // Failure of the JSON request also ends with a null texture, so the callback is
                // invoked on every outcome.
                Debug.LogError("An error ocurred getting Facebook user info [" + exception + "]");
                resultCallback(facebookId, null);
            };

            ServiceProvider.Instance.getWebResourceService().CallForText(
                    URLRequestPicture.ToString(), handleUrlResult, resultErrorHandler, null, RETRIES);
        }

        private void GetFacebookImageImpl(string url, string facebookId, Action<string, Texture2D> resultCallback)
        {
            var resultHandlerUrlTexture2D = new WebResourceService.ResultHandlerTexture2D(
                (Texture2D texture, object internalParams) =>
                {
                    resultCallback(facebookId, texture);
                }
            );

            AbstractRequest.HandleServiceError resultErrorHandler = 
                (AbstractRequest originalRequest, Exception exception, object internalParams) =>
            {
                Debug.LogError("An error ocurred getting Facebook user picture [" + exception + "]");
                resultCallback(facebookId, null);
            };

            ServiceProvider.Instance.getWebResourceService().CallForTexture2D(
                    url, resultHandlerUrlTexture2D, resultErrorHandler, null, RETRIES);
        }

        /// <summary>
        /// True when the JSON has a url and either has no is_silhouette key or its value starts
        /// with "false". TrimStart with an empty array strips leading whitespace.
        /// </summary>
        private static bool hasPhoto(string resultJSON, string URL_KEY)
        {
            if (resultJSON == null || resultJSON.IndexOf(URL_KEY) == -1)
            {
                return false;
            }
            string silhouetteKey = "\"is_silhouette\":";
            int silhouetteIndex = resultJSON.IndexOf(silhouetteKey);
            if (silhouetteIndex == -1)
            {
                return true;
            }
            return resultJSON.Substring(silhouetteIndex + silhouetteKey.Length).TrimStart(new char[0]).Substring(0, 5) == "false";
        }
    }

    /// <summary>
    /// Same two-step picture fetch with http and no silhouette check, plus a fire-and-forget Open
    /// Graph post.
    /// </summary>
    public class FacebookService : AbstractAPI
    {
        private const string URL_KEY = "\"url\":";

        public FacebookService() : base() { }

        public static readonly FbImageSize LARGE = new FbImageSize("large");
        public static readonly FbImageSize SMALL = new FbImageSize("small");

        public void NewsFeedPost(string openGraphAction, Dictionary<string, string> fields)
        {
            UserData user = ModelService.getInstance().GetCurrentUser();

            // Returns silently when the current user lacks a Facebook id or token; fields must be
            // non-null because it is enumerated without a check.
            if (user.FacebookId == null
                || user.FacebookToken == null
                || user.FacebookId.Trim().Length == 0
                || user.FacebookToken.Trim().Length == 0)
            {
                return;
            }

            WWWForm parameters = new WWWForm();
            parameters.AddField("access_token", user.FacebookToken);
            foreach (var pair in fields)
            {
                parameters.AddField(pair.Key, pair.Value);
            }

            string url = "https://graph.facebook.com/me/" + openGraphAction;
            try
            {
                // The request object is not kept, so its response is never read; the catch only
                // covers exceptions thrown while creating it.
                new WWW(url, parameters);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void GetFacebookPicture(string facebookId, FbImageSize imageSize, Action<string, Texture2D> resultCallback)
        {
            StringBuilder URLRequestPicture = new StringBuilder(100);
            URLRequestPicture.Append("http://graph.facebook.com/");
            URLRequestPicture.Append(facebookId);
            URLRequestPicture.Append("/picture?redirect=false&type=");
            URLRequestPicture.Append(imageSize.type);

            var resultHandlerUrl = new WebResourceService.ResultHandlerText(
                (string resultJSON, object internalParams) =>
                {
                    if (resultJSON != null && resultJSON.IndexOf(URL_KEY) >= 0)
                    {
                        string urlResult = resultJSON.Substring(resultJSON.IndexOf(URL_KEY) + URL_KEY.Length);
                        // Matching "\"http" accepts both http and https picture URLs.
                        int start = urlResult.IndexOf("\"http");
                        if (start >= 0)
                        {
                            urlResult = urlResult.Substring(start + 1, urlResult.IndexOf('"', 1) - start - 1);
                            urlResult = urlResult.Replace("\\", string.Empty);
                            GetFacebookImageImpl(urlResult, facebookId, resultCallback);
                        }
                        else
                        {
                            resultCallback(facebookId, null);
                        }
                    }
                    else
                    {
                        resultCallback(facebookId, null);
                    }
                }
            );

            // Silhouette pictures are not filtered here, so a default picture is still downloaded
            // and returned.
            ServiceProvider.Instance.getWebResourceService().CallForText(URLRequestPicture.ToString(), resultHandlerUrl, null);
        }

        private void GetFacebookImageImpl(string url, string facebookId, Action<string, Texture2D> resultCallback)
        {
            var resultHandlerUrlTexture2D = new WebResourceService.ResultHandlerTexture2D(
                (Texture2D texture, object internalParams) =>
                {
                    resultCallback(facebookId, texture);
                }
            );
			ServiceProvider.Instance.getWebResourceService().CallForTexture2D(url, resultHandlerUrlTexture2D, null);
        }
    }
}
