/*
 * Base for the remote API classes: they pass these methods to the remote service as success and
 * failure handlers, with the caller's callback carried in internalParams and invoked from there.
 */
using System;
using Net;
using Bean;
using SmoothMoves;

namespace Net {
    public class AbstractAPI {
        
        public AbstractAPI() {
        }

        /// <summary>
        /// Genericas
        /// </summary>
        protected void GenericNetworkProblemsHandler(AbstractRequest originalRequest, Exception exception, object internalParams) {
            // Failure handling is delegated to whatever handler the game config supplies.
            Commons.ConfigFactory.Instance.GetGameConfig.GetGenericNetworkProblemsHandler().Invoke(originalRequest, exception, internalParams);
        }

        protected void GenericEmptyNetworkProblemsHandler(AbstractRequest originalRequest, Exception exception, object internalParams) {
            UnityEngine.Debug.LogError("GenericEmptyNetworkProblemsHandler: exception [" + exception + "].");
        }

        public void RetryRemoteService(AbstractRequest originalRequest) {
            originalRequest.InternalRequestData.Retry();
        }

        protected void GenericEmptyResponse(SharedObject sharedObject, object internalParams) {
            // internalParams must be an Action or null; any other type makes the cast throw.
            if (internalParams != null) {
                ((Action)internalParams).Invoke();
            }
        }
    }
}
