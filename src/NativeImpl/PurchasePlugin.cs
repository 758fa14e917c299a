/*
 * Runs one Google Play purchase as a chain of billing events. Purchase starts billing; the
 * supported event queries the inventory for the product; a coroutine consumes every already-owned
 * purchase one by one; only then is the product bought and immediately consumed. Each step
 * subscribes a success and failure pair, and whichever handler fires unsubscribes both. Every
 * ending unbinds the billing service and calls the stored result once, with a SharedObject on
 * success or an Exception otherwise. Product id, payload, result and the consume callback live in
 * single fields, so only one purchase may be in progress at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Net;
using Prime31;
using Native;
using Commons;
using UnityEngine;

namespace NativeImpl
{
    public sealed class PurchasePlugin :
        IPurchasePlugin
    {
        PurchaseResult _result;
        string _productId;

        /// <summary>
        /// Ids of every purchase the inventory reported as owned. The list is filled before those
        /// purchases are consumed and is sent along with a successful result.
        /// </summary>
        List<string> _purchasedProductsIDs;
        string _payload;

        void IPurchasePlugin.Purchase(string productId, string[] allProductIds, string payload, PurchaseResult result)
        {
            _result = result;
            _productId = productId;
            _payload = payload;

            GoogleIAB.enableLogging(false);

            // The handlers are attached before init, so the billing answer that init leads to has
            // a listener waiting.
            GoogleIABManager.billingSupportedEvent += OnBillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;

            GoogleIAB.init(ConfigFactory.Instance.GetGameConfig.GetGoogleABKey());
        }

        void OnBillingSupportedEvent()
        {
            Debug.Log("PurchasePlugin.OnBillingSupportedEvent");

            GoogleIABManager.billingSupportedEvent -= OnBillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;

            GoogleIAB.setAutoVerifySignatures(false);

            GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
            GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
            // Queries the inventory for the requested product id only.
            GoogleIAB.queryInventory(new string[] { _productId });
        }

        void OnQueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            Debug.Log("PurchasePlugin.OnQueryInventorySucceededEvent");

            GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;
            GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;

            // Rebuilt on each successful query, so ids from an earlier purchase attempt do not
            // carry over.
            _purchasedProductsIDs = new List<string>();
            foreach (var p in purchases)
            {
                _purchasedProductsIDs.Add(p.productId);
            }

            Debug.Log("Inventory found purchases: [" + string.Join(", ", _purchasedProductsIDs.ToArray()) + "]");

            MonoBehaviourUtils.ExecuteCoroutine(ConsumeOldProductsAndContinue(purchases, skus));
        }

        /// <summary>
        /// Consumes owned purchases one at a time: each pass consumes purchases[0] and waits until
        /// its callback clears working before checking the list again. The callback removes the
        /// entry whether consumption succeeded or failed, so a failed consume does not stall the
        /// loop. For example, owned [a, b] consumes a, then b, then moves on to the SKU check.
        /// </summary>
        IEnumerator ConsumeOldProductsAndContinue(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            while (purchases != null && purchases.Count > 0)
            {
                var pId = purchases[0].productId;

                var working = true;

                ConsumeAndBackImpl(pId, (exception) =>
                {
                    Debug.LogError("Old not consumed (and purchased) product has been consumed: [" + pId + "], result: [" + exception + "]");
                    purchases.RemoveAt(0);
                    working = false;
                });

                yield return MonoBehaviourUtils.ExecuteCoroutine(MonoBehaviourUtils.WaitForCondition(() => { return !working; }, 1f / 60f));
            }

            // The product is bought only if the query returned a SKU whose id equals the requested
            // one exactly. Otherwise the flow ends with a not-available error.
            foreach (var sku in skus)
            {
                if (sku.productId.Equals(_productId))
                {
                    GoogleIABManager.purchaseSucceededEvent += OnPurchaseProduct;
                    GoogleIABManager.purchaseFailedEvent += OnPurchaseFailedEvent;
                    GoogleIAB.purchaseProduct(_productId, _payload);
                    yield break;
                }
            }

            //We don't need when consuming is finished or purchasing
            GoogleIAB.unbindService();
            _result(_productId, null, new Exception("OnQueryInventorySucceededEvent: Product [" + _productId + "] is not available."));
        }

        void OnPurchaseProduct(GooglePurchase purchase)
        {
            Debug.Log("PurchasePlugin.OnPurchaseProduct");

            GoogleIABManager.purchaseSucceededEvent -= OnPurchaseProduct;
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailedEvent;

            // The new purchase is consumed right away. Only when consumption succeeds does the
            // caller receive the purchase data; a consume failure reaches the caller as the
            // exception.
            ConsumeAndBackImpl(_productId, (exception) =>
            {
                //No matter what, we don't need any more
                GoogleIAB.unbindService();

                if (exception == null)
                {
                    Debug.Log("PurchasePlugin.OnConsumePurchaseSucceededEvent");
                    // Keys are used as they stand: sd carries the purchase's original JSON, st its
                    // signature, and pp the JSON list of ids that were owned before this purchase.
                    var so = new SharedObject();
                    so.ObjectVar.set("svc", "apsas");
                    so.ObjectVar.set("sd", purchase.originalJson);
                    so.ObjectVar.set("st", purchase.signature);
                    so.ObjectVar.set("pp", ((IList)_purchasedProductsIDs).toJson());

                    _result(_productId, so, null);
                }
                else
                {
                    _result(_productId, null, exception);
                }
            });
        }

        /// <summary>
        /// Like the other failure handlers, this one unsubscribes the pair it belongs to, unbinds
        /// the service, and reports an Exception whose message names the failed step.
        /// </summary>
        void OnBillingNotSupportedEvent(string error)
        {
            Debug.LogError("PurchasePlugin.OnBillingNotSupportedEvent: [" + error + "]");

            GoogleIABManager.billingSupportedEvent -= OnBillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;

            //We don't need when consuming is finished or purchasing
            GoogleIAB.unbindService();
            _result(_productId, null, new Exception("OnBillingNotSupportedEvent: [" + error + "]"));
        }

        void OnQueryInventoryFailedEvent(string error)
        {
            Debug.LogError("PurchasePlugin.OnQueryInventoryFailedEvent: [" + error + "]");

            GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;
            GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;

            //We don't need when consuming is finished or purchasing
            GoogleIAB.unbindService();
            _result(_productId, null, new Exception("OnQueryInventoryFailedEvent: [" + error + "]"));
        }

        void OnPurchaseFailedEvent(string error, int responseCode)
        {
            Debug.LogError("PurchasePlugin.OnPurchaseFailedEvent: [" + error + "]");

            GoogleIABManager.purchaseSucceededEvent -= OnPurchaseProduct;
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailedEvent;

            //We don't need when consuming is finished or purchasing
            GoogleIAB.unbindService();
            _result(_productId, null, new Exception("OnPurchaseFailedEvent: [" + error + "], response code [" + responseCode + "]"));
        }

        /// <summary>
        /// Single slot for the pending consume callback. A second ConsumeAndBackImpl before the
        /// first answer arrives replaces the earlier callback.
        /// </summary>
        Action<Exception> _consumeLastCallback;

        /// <summary>
        /// Subscribes the consume success and failure handlers for exactly one answer. Either
        /// handler unsubscribes the pair, calls the stored callback with null or with an Exception
        /// built from the error, and then clears it.
        /// </summary>
        void ConsumeAndBackImpl(string productId, Action<Exception> resultOfConsume)
        {
            _consumeLastCallback = resultOfConsume;

            GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeImplAndBackOkEvent;
            GoogleIABManager.consumePurchaseFailedEvent += OnConsumeImplAndBackFailedEvent;
            GoogleIAB.consumeProduct(productId);
        }

        void OnConsumeImplAndBackOkEvent(GooglePurchase purchase)
        {
            Debug.Log("PurchasePlugin.OnConsumeImplAndBackOkEvent");

            GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumeImplAndBackOkEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= OnConsumeImplAndBackFailedEvent;

            _consumeLastCallback(null);
            // Clearing happens after the callback returns, so the callback must not start another
            // consume itself: that new callback would be erased here.
            _consumeLastCallback = null;
        }

        void OnConsumeImplAndBackFailedEvent(string error)
        {
            Debug.LogError("PurchasePlugin.OnConsumeImplAndBackFailedEvent: [" + error + "]");
            GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumeImplAndBackOkEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= OnConsumeImplAndBackFailedEvent;

            _consumeLastCallback(new Exception(error));
            _consumeLastCallback = null;
        }
    }
}
