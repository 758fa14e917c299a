/*
 * Downloads raw bytes from a URL and delivers them through a byte, texture or text handler. Every
 * call first looks in the local cache and, on a hit, calls the handler at once and destroys its
 * own GameObject; otherwise it queues a WWW on ServiceManager with a 30-second timeout and, when
 * the call asked for caching, writes the response to the cache before handing the bytes on. Blob
 * store calls prefix the configured GAE URL and always cache.
 */
using System;
using System.Text;
using Bean;
using Commons;
using UnityEngine;

namespace Net
{
   public class WebResourceService : AbstractRequest
   {
      private const int BLOGSTORE_DOWNLOAD_TIMEOUT = 30;

      private ResultHandler _resultHandler;
		public static bool NO_CACHE = false;

      /// <summary>
      /// Deserialized the content of the remote shared object.
      /// </summary>
      /// <param name="remoteBytes">Raw bytes of the shared object.</param>
      /// <returns>Valid shared object instance with all values deserialized.</returns>
       public static SharedObject ParseSharedObject(byte[] remoteBytes)
      {
         return SharedObject.deserialize(remoteBytes);
      }


      public void CallForBlobStore(string blobUrl, ResultHandler resultHandler, HandleServiceError errorHandler)
      {
         CallForBlobStore(blobUrl, resultHandler, errorHandler, null, 0);
      }

      public void CallForBlobStore(string blobUrl, ResultHandler resultHandler, HandleServiceError errorHandler, object internalParams, int retries)
      {
         StringBuilder sb = new StringBuilder(100);
         sb.Append(ConfigFactory.Instance.GetGameConfig.GetGaeUrl()).Append(blobUrl);
         // The blob path is appended to the GAE base URL with no separator, so any slash must
         // already be in blobUrl.
         Call(sb.ToString(), resultHandler, errorHandler, internalParams, retries, true);
      }

      public ServiceManager.ServiceRequest CallForTexture2D(string url, ResultHandlerTexture2D resultHandler, object internalParams)
      {
         // Overloads without an error handler fall back to ErrorHandler, which forwards to the
         // game config's generic network-problems handler.
         return CallForTexture2D(url, resultHandler, ErrorHandler, internalParams, 0);
      }

      public ServiceManager.ServiceRequest CallForTexture2D(string url, ResultHandlerTexture2D resultHandler, HandleServiceError errorHandler, object internalParams)
      {
         return CallForTexture2D(url, resultHandler, errorHandler, internalParams, 0);
      }

      public ServiceManager.ServiceRequest CallForTexture2D(string url, ResultHandlerTexture2D resultHandler, HandleServiceError errorHandler, object internalParams, int retries)
      {
         ResultHandler handler = delegate(byte[] result, object ip)
         {
            if (result == null)
            {
               resultHandler(null, ip);

               return;
            }

         	// The 100x100 size is only a start; Texture2D.LoadImage replaces it with the decoded
         	// image's size. A null result reaches the caller as a null texture.
         	var texture = new Texture2D(100, 100);
            texture.LoadImage(result);
            resultHandler(texture, ip);
         };

         Call(url, handler, errorHandler, internalParams, retries, true);
			// ServiceRequest is only assigned when a download is queued; on a cache hit this call
			// does not set it.
			return ServiceRequest;
      }

      public void CallForText(string url, ResultHandlerText resultHandler, object internalParams)
      {
         CallForText(url, resultHandler, ErrorHandler, internalParams, 0);
      }

      public void CallForText(string url, ResultHandlerText resultHandler, HandleServiceError errorHandler, object internalParams)
      {
         CallForText(url, resultHandler, errorHandler, internalParams, 0);
      }

      public void CallForText(string url, ResultHandlerText resultHandler, HandleServiceError errorHandler, object internalParams, int retries)
      {
         ResultHandler handler = delegate(byte[] result, object ip)
         {
            if (result == null)
            {
               resultHandler(null, ip);
            }
            else
            {
               resultHandler(Encoding.UTF8.GetString(result), ip);
            }
         };

         // Text and plain byte calls pass NO_CACHE as the useCache flag, so they write to the
         // cache only while NO_CACHE is true.
         Call(url, handler, errorHandler, internalParams, retries, NO_CACHE);
      }

      public void Call(string url, ResultHandler resultHandler, object internalParams)
      {
         Call(url, resultHandler, ErrorHandler, internalParams, 0, NO_CACHE);
      }

      public void Call(string url, ResultHandler resultHandler, HandleServiceError errorHandler, object internalParams, int retries, bool useCache)
      {
         // Kept in a field because a cache hit in TryCallService calls it directly, without the
         // wrapper below.
         _resultHandler = resultHandler;

         HandleServiceInternalResult handler = delegate(WWW www, object internalPar)
         {
            if (useCache)
            {
               writeToLocalCache(www);
            }

            // The wrapper forwards the internalParams given to Call, not the value passed back by
            // the request.
            resultHandler(www.bytes, internalParams);
         };

         requestDataObject = new RequestData(this, url, null, retries, handler, errorHandler, internalParams);

         TryCallService();
      }

       protected override bool ResponseHasProblems(WWW www)
       {
           if (base.ResponseHasProblems(www))
           {
               return true;
           }

           // Same rule as RemoteService: after the base checks, a non-empty body starting with
           // byte 0x2A counts as a problem.
           return www.bytes.Length > 0 && www.bytes[0] == 0x2A;
       }

       protected override void TryCallService()
      {
         try
         {
            // The cache is read on every call, whatever useCache was, and a hit is delivered
            // synchronously before Call returns.
            byte[] cacheBytes = tryGetFromLocalCache(requestDataObject.Url);

            if (cacheBytes != null)
            {
            		_resultHandler(cacheBytes, requestDataObject.InternalParams);

                Destroy(gameObject);

                return;
            }

            ServiceRequest = ServiceManager.Instance.Call(() => { return new WWW(requestDataObject.Url); }, BLOGSTORE_DOWNLOAD_TIMEOUT, ServiceCallFinished);
         }
         catch (Exception e)
         {
            StartCoroutine(HandleProblems(e));
         }
      }

      private void ErrorHandler(AbstractRequest originalRequest, Exception exception, object internalParams)
      {
          ConfigFactory.Instance.GetGameConfig.GetGenericNetworkProblemsHandler()(originalRequest, exception, internalParams);
      }

      public delegate void ResultHandler(byte[] result, object internalParams);
      
      public delegate void ResultHandlerTexture2D(Texture2D texture, object internalParams);
      
      public delegate void ResultHandlerText(string texture, object internalParams);
   }
}
