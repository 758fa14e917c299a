/*
 * Declares plugin contracts for Facebook login, payments, invites and requests, Twitter posting,
 * metrics logging and store purchases. Results are not returned. Callers pass a delegate instead,
 * and for login and purchases a failure shows up in its Exception argument.
 */
using System;
using System.Collections.Generic;
using Net;
using Native;

namespace Native
{
    public delegate void LoginResult( string fbId, string fbAuthToken, Exception problems );
    public interface IFacebookPlugin
	{
        /// <summary>
        /// The login callback reports the Facebook id, the auth token and an Exception for failure.
        /// The final flag is named for reautorizing with publish permissions.
        /// </summary>
        void Login( string fakeFBid, string fakeFBAuthToken, LoginResult result, bool reautorizeWithPublishPermissions );
        void Purchase( string productURL, string payload, Action<string, Exception> result );
        void SendInvite( string friendFbID, string message,  SendInviteResult result );
        void SendInvite( List<string> friendFbIDs, string message, SendInviteResult result );
        void SendRequest( string title, string message, string data, string friendFbID, SendRequestResult result );
        void SendRequest( string title, string message, string data, List<string> friendFbIDs, SendRequestResult result );
        void CheckHasFacebookApplicationInstalled( Action<bool> result );
    }

    public interface ITwitterPlugin
	{
        void Post( string message );
    }

    public interface IMetricsPlugin
    {
        void StartSession();
        void EndSession();
        void LogEvent( string eventName );
        void LogEvent( string eventName, Dictionary<string,string> eventParams );				
	}

    public interface IPurchasePlugin
    {
        void Purchase( string productId, string [] allProductIds, string payload, PurchaseResult result );
    }
	
	/// <summary>
	/// Invite and request callbacks receive a list of friend ids rather than a single success flag.
	/// </summary>
	public delegate void SendInviteResult( List<string> friendFbIDsInviteSent );
	public delegate void SendRequestResult( List<string> friendFbIDsRequestSent );

	public delegate void PurchaseResult( string productId, SharedObject output, Exception problems );
	
	public enum ReportCategory
	{
		PurchasingIssue,
		ConnectionIssue,
		Comments,
		OtherIssue
	}
}
