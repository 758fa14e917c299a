/*
 * Implements the game's Facebook interface on top of the Facebook Unity SDK, covering login, app
 * invites and requests, canvas payments and a check for the installed Facebook app. Login, invite,
 * request and purchase each wrap their work in a delegate and pass it to CheckInit, which runs
 * FB.Init once and afterwards invokes delegates directly. The single-friend overloads wrap the ID
 * in a list and forward to the list overloads. SDK callbacks are logged, and ParseResult turns
 * their JSON text into the friend IDs that actually received an invite or request before results
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using P31.ResponseCodes;
using UnityEngine;
using Commons;
using Facebook;
using Native;
using Newtonsoft.Json;
using DorviLor;

namespace NativeImpl
{
	public sealed class FacebookPlugin : IFacebookPlugin
	{
		/// <summary>
		/// Set on the first CheckInit call before FB.Init completes, so every later call skips
		/// initialization and runs its delegate immediately.
		/// </summary>
		private bool initialized;
		
		void IFacebookPlugin.CheckHasFacebookApplicationInstalled(Action<bool> result)
		{
			// Asks the native commons layer whether the Facebook app package was previously
			// installed and passes its answer to result.
			NativeFactory.Instance.Commons.CheckAppPreviouslyInstalled("com.facebook.katana", result);
		}
		
		void IFacebookPlugin.Login(string fakeFBid, string fakeFBAuthToken, LoginResult resultCallBack, bool reautorizeWithPublishPermissions)
		{
			InitDelegate onFBInitialized = delegate ()
			{
				// A user who is already logged in gets the current ID and token at once with no
				// dialog; otherwise the SDK login dialog opens.
				if (FB.IsLoggedIn)
				{
					resultCallBack.Invoke(FB.UserId, FB.AccessToken, null);
				}
				else
				{
					// The permission list is a comma-separated string holding email, plus
					// publish_actions when reauthorization is requested.
					string premission = "email";
					if(reautorizeWithPublishPermissions)
						premission += ",publish_actions";
					
					try
					{
						FB.Login(premission, delegate(FBResult result)
						{
							this.Log(result); //Need to call this any time onComplete is called to keep sdk stats working
							LoginCallBack(resultCallBack, result);
						});
					}
					catch (Exception e)
					{
						// A synchronous exception from FB.Login goes to the same callback with a
						// null ID and token.
						resultCallBack.Invoke(null, null, e);
					}
				}
			};
			
			CheckInit(onFBInitialized);
		}

		void IFacebookPlugin.SendInvite(string friendFbID, string message, SendInviteResult inviteResult)
		{
			List<string> friendFbIDs = new List<string>(1);
			friendFbIDs.Add (friendFbID);

			((IFacebookPlugin)this).SendInvite(friendFbIDs, message, inviteResult);
		}

		void IFacebookPlugin.SendInvite(List<string> friendFbIDs, string message, SendInviteResult inviteResult)
		{
			InitDelegate requestProductsInitDelegate = delegate()
			{
				SendInviteImpl(friendFbIDs, message, inviteResult);
			};
			
			CheckInit(requestProductsInitDelegate);
		}

		void IFacebookPlugin.SendRequest(string title, string message, string data, string friendFbID, SendRequestResult result)
		{
			List<string> friendFbIDs = new List<string>(1);
			friendFbIDs.Add (friendFbID);
			
			((IFacebookPlugin)this).SendRequest(title, message, data, friendFbIDs, result);
		}

		void IFacebookPlugin.SendRequest(string title, string message, string data, List<string> friendFbIDs, SendRequestResult result)
		{
			InitDelegate requestProductsInitDelegate = delegate()
			{
				SendRequestImpl(title, message, data, friendFbIDs, result);
			};
			
			CheckInit(requestProductsInitDelegate);
		}

		private void LoginCallBack(LoginResult resultCallBack, FBResult result)
		{
			Exception fbException = null;
			if (!String.IsNullOrEmpty (result.Error)) 
				fbException = new Exception(result.Error);
			
			
			// This check runs second, so when login did not complete its exception replaces any
			// SDK error; the ID and token are passed on in every case, even next to an exception.
			if(!FB.IsLoggedIn)
				fbException = new Exception("User cancel login!");
			
			resultCallBack.Invoke (FB.UserId, FB.AccessToken, fbException);
		}

		#region itemPurchase communication
		
		
		/// <summary>
		/// Opens the canvas pay dialog for one unit of the product URL with the given payload, and
		/// PurchaseResult turns the outcome into receipt text or an exception.
		/// </summary>
		public void Purchase(string productURL, string payload, Action<string, Exception> result)
		{
			InitDelegate showProductModalInitDelegate = delegate()
			{
				FacebookDelegate payCallback = delegate(FBResult fbResult)
				{
					PurchaseResult(productURL, fbResult, result);
				};
				FB.Canvas.Pay(productURL, "purchaseitem", 1, null, null, payload, null, null, payCallback);
			};
			
			CheckInit(showProductModalInitDelegate);
		}
		
		/// <summary>
		/// An SDK error yields an exception with its message, a response containing the cancel
		/// error code yields an exception carrying the raw text, and anything else counts as
		/// success with the raw response text as the first argument.
		/// </summary>
		private void PurchaseResult(string productURL, FBResult fbResult, Action<string, Exception> result)
		{
			if (!String.IsNullOrEmpty (fbResult.Error)) 
			{
				Debug.Log ("Purchase of product [" + productURL + "] failed with message [" + fbResult.Error + "]");
				result.Invoke (null, new Exception(fbResult.Error));
				return;
			}
			
			//format expected { error_code: N, error_message: "some message" }
			//See test failed cases here https://developers.facebook.com/docs/credits/currenices#testing
			if(fbResult.Text.Contains("{\"error_code\":1383010,"))
			{		
				//user canceled payment
				Debug.Log ("Purchase of product [" + productURL + "] failed with message [{\"error_code\":1383010] because the user canceled the purchase.");
				result.Invoke (null, new Exception(fbResult.Text));//just passing the text, since this is not a native exception or error
			}
			else 
			{
				result.Invoke (fbResult.Text, null);
			}
		}
		#endregion
		
		#region Invite and Request Dialogs

		/// <summary>
		/// Sends an app request with empty JSON data and no title, and lists over 50 IDs throw
		/// before any request is made.
		/// </summary>
		private void SendInviteImpl(List<string> friendFbIDs, string message, SendInviteResult inviteResult)
		{
			//This requires more data, follow the faceboook manual
			//https://developers.facebook.com/docs/gaming/assets/unity.pdf?_fb_noscript=1

			if(friendFbIDs.Count > 50)
				throw new Exception("Cannot invite more than 50 friends.");

			bool firstCallback = true;
			string[] fbid = friendFbIDs.ToArray();
			List<string> friendFbIDsInviteSent = new List<string>(50);

			string data = "{}";

			FB.AppRequest(
				message: message,
				to: fbid,
				filters: null,
				excludeIds: null,
				maxRecipients: null,
				data: data,
				title: "",
				callback: delegate(FBResult result)
			{
				this.Log(result);
				
				friendFbIDsInviteSent.AddRange(ParseResult(result));
				// The callback may fire more than once, and the first call reports only when the
				// list is empty, nothing was parsed, or every ID was sent, so a partial first
				// result is kept and merged with the next one. For 3 IDs where the first callback
				// parses 2, nothing is reported; when the second parses 1, the list of 3 is
				// reported.
				if (friendFbIDs.Count == 0 || friendFbIDsInviteSent.Count == 0 || !firstCallback || friendFbIDsInviteSent.Count == friendFbIDs.Count)
				{	
					inviteResult.Invoke(friendFbIDsInviteSent);
				}

				firstCallback = false;
			});
		}

		private void SendRequestImpl(string title, string message, string data, List<string> friendFbIDs, SendRequestResult requestResult)
		{
			
			//https://developers.facebook.com/docs/unity/reference/current/FB.AppRequest/
			
			if(friendFbIDs.Count > 50)
				throw new Exception("Cannot send request to more than 50 friends.");

			// Missing request data becomes braces around RandomUtils.Instance.FastString(40), so
			// each request carries a data payload.
			if(String.IsNullOrEmpty(data))
				data = "{"+RandomUtils.Instance.FastString(40)+"}";

			bool firstCallback = true;
			string[] fbid = friendFbIDs.ToArray();
			List<string> friendFbIDsRequestSent = new List<string>(50);
			
			FB.AppRequest(
				message: message,
				to: fbid,
				filters: null,
				excludeIds: null,
				maxRecipients: null,
				data: data,
				title: title,
				callback: delegate(FBResult result)
				{
					this.Log(result);
				
					friendFbIDsRequestSent.AddRange(ParseResult(result));
					// Same reporting rule as SendInviteImpl, so a partial first result waits for a
					// following callback.
					if (friendFbIDs.Count == 0 || friendFbIDsRequestSent.Count == 0 || !firstCallback || friendFbIDsRequestSent.Count == friendFbIDs.Count)
					{	
						requestResult.Invoke(friendFbIDsRequestSent);
					}
					firstCallback = false;
				});
			
		}
		#endregion
		
		#region Generic
		/// <summary>
		/// When already initialized the delegate runs synchronously inside the caller; otherwise it
		/// runs when FB.Init completes, with OnHideUnity as the hide handler.
		/// </summary>
		private void CheckInit(InitDelegate onInitCompletedCallBack)
		{
			if (!initialized)
			{
				initialized = true;
				FB.Init(onInitCompletedCallBack, OnHideUnity, null);
			}
			else
			{
				onInitCompletedCallBack.Invoke();
			}
		}
		
		#endregion
		
		/// <summary>
		/// Returns an empty list on any non-blank error. Otherwise it skips tokens until one whose
		/// value is "to", steps onto the array start, and collects token values until an empty one
		/// such as the array end, so {"to":["1","2"]} yields 1 and 2.
		/// </summary>
		private List<string> ParseResult(FBResult result)
		{
			List<string> fbFriendIDs = new List<string>();
			
			if (result.Error != null && result.Error.Trim().Length > 0)
				return fbFriendIDs;
			
			JsonTextReader reader = new JsonTextReader (new StringReader (result.Text));
			while (reader.Read ()) 
			{
				string value = Convert.ToString (reader.Value);
				
				if(value == "to")
					break;
			}
			
			reader.Read();//assumes result, {

			//read fb id array of users invited or requested
			while (reader.Read ()) 
			{
				string fbID = Convert.ToString (reader.Value);

				if(string.IsNullOrEmpty(fbID))
					break;
				
				fbFriendIDs.Add(fbID);
			}
			return fbFriendIDs;
		}
		
		/// <summary>
		/// Pauses game time while the SDK covers the game and restores normal speed when the game
		/// is shown again.
		/// </summary>
		private void OnHideUnity(bool isGameShown)
		{
			if (isGameShown)
			{
				Time.timeScale = 1;//Normal
			}
			else
			{
				Time.timeScale = 0; //Pause
			}
		}
		
		/// <summary>
		/// Logs the error when there is one, otherwise the response text.
		/// </summary>
		private void Log(FBResult result)
		{
			Debug.Log ("Facebook Log ");
			string trace = "FB result callback: ";
			if (string.IsNullOrEmpty (result.Error))
				trace += result.Text;
			else
				trace += result.Error;
			
			Debug.Log (trace);
		}
		
	}
	
}
