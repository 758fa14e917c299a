/*
 * Sends HTTP POST requests through the shared request machinery. Call wraps the caller's callback
 * in an internal result handler, stores the URL, handlers, parameters and post fields in
 * requestDataObject, and then runs TryCallService. TryCallService builds a WWWForm from those
 * fields and passes a lazily created WWW to ServiceManager, with an 11-second timeout and
 * ServiceCallFinished as the completion step. When no custom error handler is given, errors go to
 * the game config's generic network-problems handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Net {
    public class HTTPPostService : AbstractRequest {

        private const int DEFAULT_TIME_OUT = 11; // in seconds

        public HTTPPostService () : base () {}

        public void Call(
            string url,
            System.Action<WWW, object> callback,
            Dictionary<string, string> postFields,
            object internalParams
        ) {
            // Without a custom handler, this overload uses ErrorHandler.
            Call(url, callback, postFields, internalParams, ErrorHandler);
        }

        /*
         * Call a specific URL
         */
        public void Call(
            string url,
            System.Action<WWW, object> callback,
            Dictionary<string, string> postFields,
            object internalParams,
            HandleServiceError customErrorHandler
        ) {
            HandleServiceInternalResult internalResultHandler = (www, internalPar) => {
                callback(www, internalPar);
            };

            // TryCallService later casts AdditionalObject back to a string dictionary to read the
            // post fields.
            this.requestDataObject = new RequestData(this, url, (SharedObject)null, 0, internalResultHandler, customErrorHandler, internalParams, postFields);
            TryCallService();
         }

        private void ErrorHandler(AbstractRequest originalRequest, Exception exception, object internalParams) {
            Commons.ConfigFactory.Instance.GetGameConfig.GetGenericNetworkProblemsHandler()(originalRequest, exception, internalParams);
        }

        protected override void TryCallService()
        {
            try {

                // create the form with the post parameters
                WWWForm form = new WWWForm();

                Dictionary<string, string> postParams = (Dictionary<string, string>)requestDataObject.AdditionalObject;
                if (postParams != null && postParams.Count > 0) {
                    foreach (KeyValuePair<string, string> valuePair in postParams) {
                       form.AddField(valuePair.Key, valuePair.Value);
                    }
                }
                else {
                    // A null or empty field set still sends one placeholder field, so the form
                    // always has content.
                    form.AddField("dummy", "true");
                }

                ServiceRequest = ServiceManager.Instance.Call(
                    () => new WWW(requestDataObject.Url, form), // function that returns WWW object. It's lazy, so the WWW instance will be created on demand
                    DEFAULT_TIME_OUT,
                    ServiceCallFinished
                );
            }
            catch (Exception ex) {
                // Exceptions raised while building the request go to the HandleProblems coroutine
                // instead of reaching the caller.
                base.StartCoroutine("HandleProblems", ex);
            }
        }
    }
}
