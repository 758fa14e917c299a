using System;
using System.Collections;
using UnityEngine;

namespace Net
{
    /// <summary>
    /// Base of every service call. A subclass fills requestDataObject and sends it in
    /// TryCallService through ServiceManager with ServiceCallFinished as the finished delegate.
    /// A failure is retried up to the request's maxRetries, then handed to its error handler; the
    /// service stays alive so RequestData.Retry can send it again. A success destroys the service's
    /// GameObject after the result handler has run.
    /// </summary>
    public abstract class AbstractRequest : MonoBehaviour
    {
        /// <summary>
        /// Seconds waited before an automatic retry.
        /// </summary>
        private const float RETRY_DELAY = 1f;

        /// <summary>
        /// Key of the blob store cache: one record whose fields map each URL to its bytes in
        /// base64. LocalModelService removes it on logout.
        /// </summary>
        private const string LOCAL_CACHE_KEY = "c_bscache";

        public delegate void HandleServiceError(AbstractRequest originalRequest, Exception exception, object internalParams);

        public delegate void HandleServiceInternalResult(WWW www, object internalParams);

        public class RequestData
        {
            public readonly AbstractRequest Service;
            public readonly string Url;
            public readonly SharedObject ServiceParams;
            public readonly int MaxRetries;
            public readonly HandleServiceInternalResult ResultHandler;
            public readonly HandleServiceError ErrorHandler;
            public readonly object InternalParams;
            public readonly object AdditionalObject;

            public RequestData(AbstractRequest service, string url, SharedObject serviceParams, int maxRetries, HandleServiceInternalResult resultHandler,
                               HandleServiceError errorHandler, object internalParams, object additionalObject = null)
            {
                Service = service;
                Url = url;
                ServiceParams = serviceParams;
                MaxRetries = maxRetries;
                ResultHandler = resultHandler;
                ErrorHandler = errorHandler;
                InternalParams = internalParams;
                AdditionalObject = additionalObject;
            }

            /// <summary>
            /// Automatic and manual retries both count, and the count is never reset.
            /// </summary>
            public int RetriesCount { get; private set; }

            public void Retry()
            {
                RetriesCount++;
                Service.TryCallService();
            }
        }

        protected RequestData requestDataObject;

        public RequestData InternalRequestData
        {
            get { return requestDataObject; }
        }

        protected ServiceManager.ServiceRequest ServiceRequest { get; set; }

        protected abstract void TryCallService();

        protected virtual bool ResponseHasProblems(WWW www)
        {
            return !string.IsNullOrEmpty(www.error);
        }

        /// <summary>
        /// Runs before ServiceManager disposes the WWW, so the handlers can still read it. A
        /// transport error keeps www.error as the exception message (RemoteService looks for "500"
        /// and "host not found" in it).
        /// </summary>
        protected void ServiceCallFinished()
        {
            WWW www = ServiceRequest.WWW;
            Exception problem = null;

            if (ServiceRequest.IsTimeouted)
            {
                problem = new TimeoutException("The request timed out");
            }
            else if (ResponseHasProblems(www))
            {
                problem = new Exception(string.IsNullOrEmpty(www.error) ? "The server answered with an error reply" : www.error);
            }

            if (problem != null)
            {
                StartCoroutine("HandleProblems", problem);
                return;
            }

            requestDataObject.ResultHandler(www, requestDataObject.InternalParams);

            Destroy(gameObject);
        }

        protected IEnumerator HandleProblems(Exception e)
        {
            if (requestDataObject.RetriesCount < requestDataObject.MaxRetries)
            {
                yield return new WaitForSeconds(RETRY_DELAY);

                requestDataObject.Retry();
            }
            else
            {
                requestDataObject.ErrorHandler(this, e, requestDataObject.InternalParams);
            }
        }

        protected byte[] tryGetFromLocalCache(string url)
        {
            SharedObject cache = Memory.Database<SharedObject>.Instance.Get(LOCAL_CACHE_KEY, false);
            string data = cache == null ? null : cache.ObjectVar.getString(url);

            return data == null ? null : Convert.FromBase64String(data);
        }

        protected void writeToLocalCache(WWW www)
        {
            SharedObject cache = Memory.Database<SharedObject>.Instance.Get(LOCAL_CACHE_KEY, false) ?? new SharedObject();

            cache.ObjectVar.set(requestDataObject.Url, Convert.ToBase64String(www.bytes));
            Memory.Database<SharedObject>.Instance.Put(LOCAL_CACHE_KEY, cache, false);
        }
    }
}
