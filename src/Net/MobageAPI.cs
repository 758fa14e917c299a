/*
 * Reports how long ago the instance was created and holds static helpers for login requests. One
 * helper tags a request with the device type. The other two wrap an Action<Exception> as a service
 * result handler or an error handler, where a null exception means success.
 */
using System;
using UnityEngine;

namespace Net
{	
	public class MobageAPI : AbstractAPI
	{
		private DateTime _mobageLastTokenUpdateTime;
		
		public MobageAPI() : base()
		{
			this._mobageLastTokenUpdateTime = DateTime.Now;
		}
		
		public TimeSpan MobageLastTokenUpdateTime
		{
			get
			{
				// Time elapsed since construction; for example, 90 s later it reads 00:01:30.
				return TimeSpan.FromTicks(DateTime.Now.Ticks - this._mobageLastTokenUpdateTime.Ticks);
			}
		}

        public void AuthorizeMobageToken(string token, Action<Exception> callback) { }

        public void ReauthorizeMobageToken(Action<Exception> callback) { }
		
		private void GetMobageToken(Action<string, Exception> callback) { }
		
		public static void AddDeviceTo(ObjectVar objectVar) {
            // Sets "a" for Android, "i" for iPhone and "n" for the Windows or OS X editor. Any
            // other platform throws before anything is set.
            if (Application.platform == RuntimePlatform.Android) { 
                objectVar.set("d", "a");
            } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                objectVar.set("d", "i");
            } else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
                objectVar.set("d", "n");
            } else {
                throw new Exception("Login only works in mobile or editor.");
            }
        }
        
		private static RemoteService.HandleServiceResult AuthorizeResultHandler(Action<Exception> callback) {
			return (SharedObject obj, object @params) => {
				// Saves the current user info, then reports success with a null exception.
				ModelService.getInstance().SavePersistentUserData(ModelLocator.instance.UserInfo);
				callback(null);
			};
		}
		
		private static AbstractRequest.HandleServiceError ErrorHandler(Action<Exception> callback) {
			return (AbstractRequest request, Exception exception, object @params) => {
				callback(exception);
			};
		}
	}
}
