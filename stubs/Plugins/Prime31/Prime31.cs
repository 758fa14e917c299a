// Stand-in for Prime31's Google in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo, MiniJsonExtensions): every purchase answers unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Prime31
{
	public static class MiniJsonExtensions
	{
		private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string toJson(this IList obj) { return JsonSerializer.Serialize<object>(obj, Options); }
		public static string toJson(this IDictionary obj) { return JsonSerializer.Serialize<object>(obj, Options); }
	}
}

public class GooglePurchase
{
	public string packageName { get; set; }
	public string orderId { get; set; }
	public string productId { get; set; }
	public string developerPayload { get; set; }
	public long purchaseTime { get; set; }
	public string purchaseToken { get; set; }
	public string signature { get; set; }
	public string originalJson { get; set; }

	public override string ToString() { return originalJson; }
}

public class GoogleSkuInfo
{
	public string productId { get; set; }
}

/// <summary>The plug-in's events; GoogleIAB raises them from the call that asks.</summary>
public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void BillingNotSupported(string e) { if (billingNotSupportedEvent != null) billingNotSupportedEvent(e); }
	internal static void InventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
	internal static void InventoryFailed(string e) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(e); }
	internal static void PurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
	internal static void PurchaseFailed(string e, int code) { if (purchaseFailedEvent != null) purchaseFailedEvent(e, code); }
	internal static void ConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
	internal static void ConsumeFailed(string e) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(e); }
}

/// <summary>
/// The store knows every product it is asked about, but no one can pay: purchaseProduct answers
/// purchaseFailedEvent("User canceled", 1) unless a test has called SetNextPurchaseSucceedsForTest. A
/// product bought that way is owned (queryInventory lists it) until consumeProduct consumes it.
/// </summary>
public static class GoogleIAB
{
	public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;

	private static bool _bound, _nextPurchaseSucceeds;
	private static readonly Dictionary<string, GooglePurchase> _owned = new Dictionary<string, GooglePurchase>();

	public static bool loggingEnabled { get; private set; }
	public static bool autoVerifySignatures { get; private set; }
	public static string publicKey { get; private set; }

	/// <summary>Test-only: the next purchaseProduct succeeds (once) instead of being cancelled.</summary>
	public static void SetNextPurchaseSucceedsForTest() { _nextPurchaseSucceeds = true; }

	/// <summary>Test-only: forgets owned products and a pending test purchase.</summary>
	public static void ResetForTest()
	{
		_nextPurchaseSucceeds = false;
		_owned.Clear();
		_bound = false;
	}

	/// <summary>
	/// Logging and signature checking are only recorded here; this stub logs nothing and checks no
	/// signature.
	/// </summary>
	public static void enableLogging(bool shouldEnable) { loggingEnabled = shouldEnable; }
	public static void setAutoVerifySignatures(bool shouldVerify) { autoVerifySignatures = shouldVerify; }

	/// <summary>
	/// Reports billing as supported at once, from inside this call and for any key, whereas the
	/// plug-in binds to Google Play's billing service and raises billingSupportedEvent or
	/// billingNotSupportedEvent later.
	/// </summary>
	public static void init(string publicKey)
	{
		GoogleIAB.publicKey = publicKey;
		_bound = true;
		GoogleIABManager.BillingSupported();
	}

	public static void unbindService() { _bound = false; }

	public static void queryInventory(string[] skus)
	{
		if (!_bound) { GoogleIABManager.InventoryFailed("Billing service is not bound"); return; }
		var skuInfos = new List<GoogleSkuInfo>();
		// Every sku asked about is taken as a known product and comes back with only its
		// productId, without the title, price and description that Google Play supplies.
		foreach (var sku in skus)
			skuInfos.Add(new GoogleSkuInfo { productId = sku });
		GoogleIABManager.InventorySucceeded(new List<GooglePurchase>(_owned.Values), skuInfos);
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (!_bound) { GoogleIABManager.PurchaseFailed("Billing service is not bound", 3); return; }
		if (!_nextPurchaseSucceeds)
		{
			GoogleIABManager.PurchaseFailed("User canceled", BILLING_RESPONSE_RESULT_USER_CANCELED);
			return;
		}
		_nextPurchaseSucceeds = false;
		// Order id, token and an empty signature are made up here rather than returned by Google
		// Play.
		var purchase = new GooglePurchase {
			packageName = "test", orderId = "test." + Guid.NewGuid().ToString("N"), productId = sku,
			developerPayload = developerPayload, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
			purchaseToken = Guid.NewGuid().ToString("N"), signature = ""
		};
		purchase.originalJson = JsonSerializer.Serialize(new Dictionary<string, object> {
			{ "orderId", purchase.orderId }, { "packageName", purchase.packageName }, { "productId", sku },
			{ "purchaseTime", purchase.purchaseTime }, { "purchaseState", 0 },
			{ "developerPayload", developerPayload }, { "purchaseToken", purchase.purchaseToken } });
		_owned[sku] = purchase;
		GoogleIABManager.PurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase;
		if (_bound && _owned.TryGetValue(sku, out purchase))
		{
			_owned.Remove(sku);
			GoogleIABManager.ConsumeSucceeded(purchase);
		}
		else GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
	}
}
