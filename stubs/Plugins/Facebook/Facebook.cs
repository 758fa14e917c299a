// Stand-in for the Facebook Unity SDK (FB, FB.Canvas, FBResult and the Facebook delegates): a plain sign-in that answers through the callbacks.
using System.Collections.Generic;
using System.Text;
using Facebook;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate(FBResult result);
	public delegate void HideUnityDelegate(bool isUnityShown);
}

/// <summary>The answer the SDK hands to a FacebookDelegate: the response text, or an error.</summary>
public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

/// <summary>
/// Nobody can sign in to Facebook here: Login answers "cancelled" and leaves IsLoggedIn false, unless a
/// test has called SetTestUser first. Init calls back at once.
/// </summary>
public static class FB
{
	private static string _testUserId, _testToken;

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }
	public static string AccessToken { get; private set; }

	/// <summary>Test-only: the user that the next Login signs in (null signs nobody in).</summary>
	public static void SetTestUser(string userId, string accessToken)
	{
		_testUserId = userId;
		_testToken = accessToken;
	}

	/// <summary>Test-only: signs out and forgets the test user, as at start.</summary>
	public static void ResetForTest()
	{
		SetTestUser(null, null);
		Logout();
		IsInitialized = false;
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		IsInitialized = true;
		if (onInitComplete != null) onInitComplete();
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		if (_testUserId != null)
		{
			IsLoggedIn = true;
			UserId = _testUserId;
			AccessToken = _testToken;
			Answer(callback, new FBResult("{\"user_id\":\"" + UserId + "\",\"access_token\":\"" + AccessToken + "\"}"));
		}
		else Answer(callback, new FBResult("{\"cancelled\":true}", "User cancelled login: not signed in"));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		UserId = "";
		AccessToken = "";
	}

	/// <summary>Signed in, the request goes to the given recipients and the answer lists them under "to".</summary>
	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		if (!IsLoggedIn)
		{
			Answer(callback, new FBResult("", "App requests are not available: not signed in"));
			return;
		}
		var sb = new StringBuilder("{\"request\":\"").Append(System.Guid.NewGuid().ToString("N")).Append("\",\"to\":[");
		for (int i = 0; to != null && i < to.Length; i++)
			sb.Append(i > 0 ? "," : "").Append('"').Append(to[i]).Append('"');
		Answer(callback, new FBResult(sb.Append("]}").ToString()));
	}

	private static void Answer(FacebookDelegate callback, FBResult result)
	{
		if (callback != null) callback(result);
	}

	public static class Canvas
	{
		/// <summary>Facebook payments are not available here: every Pay answers with an error.</summary>
		public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null,
			int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null,
			FacebookDelegate callback = null)
		{
			Answer(callback, new FBResult("", IsLoggedIn ? "Payments are not available" : "Payments are not available: not signed in"));
		}
	}
}
