using System;
using Commons;
using Native;
using UnityEngine;

namespace Net
{
    public class PurchaseAPI : AbstractAPI
    {
        public PurchaseAPI()
            : base()
        {
        }

        // input is an serviceoperation parameter object provided by each caller
        // 		should include 
        // svc
        // play
        // cstr
        public static void Purchase(string productId, 
                                    string[] allProductIds,
                                    SharedObject input,
                                    Native.PurchaseResult purchaseResult)
        {
            // This is the last thing we will do, and it will be executed by both Android and IOS market.
            Native.PurchaseResult purchaseResultCallback = (theProductId, sharedObject, problems) => {
                if (problems != null)
                {
                    // Failures report productId, not the id the market returned.
                    purchaseResult(productId, null, problems);

                    return;
                }
                
                Debug.Log("Native market purchase succeeded.");
                
                // Caller fields such as "svc" are merged into the market result, because
                // PaymentsAsignService reads the service name from them.
                sharedObject.mergeWith(input);
                
                PaymentsAsignService(productId, sharedObject, purchaseResult);//this call has to be the last one
            };
            
            // Android and IOS markets will callback to here.
            Action<string> paymentsPrepareCallback = (payload) => {
                if (payload == null)
                {
                    purchaseResult(productId, null, new Exception("PurchaseAPI: Payload is null for Product [" + productId + "]."));
                    return;
                }
                
                Native.PurchaseResult marketCallback = (theProductId, sharedObject, problems) => {
                    if(problems != null)
                    {
                        Debug.LogError("Native market purchase failed with [" + problems + "]. Trying again one more time...");

                        // Retry service call to create transaction on market (google or itunes).
                        NativeFactory.Instance.Purchase.Purchase(productId, allProductIds, payload, purchaseResultCallback);
                        return;
                    }
                    
                    purchaseResultCallback(productId, sharedObject, problems);
                };
                
                // Call service to create transaction on market (google or itunes).
                Debug.Log("Trying to do a native market purchase...");

                NativeFactory.Instance.Purchase.Purchase(productId, allProductIds, payload, marketCallback);
            };

            // Creates a transaction on our server and generates a payload.
            PaymentsPrepareService(paymentsPrepareCallback);
        }

        // onComplete = function(payload)
        private static void PaymentsPrepareService(Action<string> paymentsPayloadCallback)
        {
            RemoteService.HandleServiceResult handleResult = (resultObj, internalParams) => {
                paymentsPayloadCallback(resultObj.ObjectVar.getString("p"));
            };
            
            AbstractRequest.HandleServiceError handleError = (originalRequest, exception, internalParams) => {
                // A null payload tells Purchase that prepare failed. The generic handler runs as
                // well.
                paymentsPayloadCallback(null);
                
                ConfigFactory.Instance.GetGameConfig.GetGenericNetworkProblemsHandler()(originalRequest, exception, internalParams);
            };
            
            ServiceProvider.Instance.getRemoteService().Call(
                    new SharedObject(),
                    "payps",
                    handleResult,
                    handleError);
        }

        // final atemp to execute sales, the callback will be executed whether in error or
        //	after sales result is given.
        // the result itself is processed by the upper layer
        // ERROR HANDLING: In case of errors the result.error is informed
        private static void PaymentsAsignService(string productId, SharedObject sharedObject, Native.PurchaseResult result)
        {
            RemoteService.HandleServiceResult handleResult = (resultObj, internalParams) => {
                result(productId, resultObj, null);
            };
            
            AbstractRequest.HandleServiceError handleError = (originalRequest, exception, internalParams) => {
                // The caller gets the failure before the generic network handler runs.
                result(productId, null, exception);
                
                ConfigFactory.Instance.GetGameConfig.GetGenericNetworkProblemsHandler()(originalRequest, exception, internalParams);
            };

            // "svc" comes from the caller's input. Without it the service name is null.
            string svc = (string)sharedObject.ObjectVar.getString("svc");
            sharedObject.ObjectVar.set("pid", productId);
            
            ServiceProvider.Instance.getRemoteService().Call(sharedObject, svc, handleResult, handleError);
        }
    }
}
