/*
 * Replaces real remote calls with responses registered per service path. Tests register either a
 * result or an exception under a path. TryCallService turns the request URL into that path, finds
 * the registered mock and runs its callback on the calling service. A result callback stores the
 * result and runs InternalHandler, which reads the base class's private result processor by
 * reflection and hands the result to it. An exception callback goes straight to the request's
 * error handler.
 */
using System.Collections.Generic;
using System;
using Commons;
using Net;
using UnityEngine;

namespace IxvoDex.Tests
{
    /// <summary>
    /// Used to emulate a GAE call for tests.
    /// This class is designed to mock the RESPONSE of a service call (the action that was done in GAE). - DO NOT USE FOR REQUEST CHECKING.
    /// </summary>
    public class RemoteServiceMock : RemoteService
    {
        /// <summary>
        /// Static, so registrations outlive any instance; Dictionary.Add throws on a service id
        /// registered twice.
        /// </summary>
        private static Dictionary<string, RemoteServiceMock> _mockImplementations = new Dictionary<string, RemoteServiceMock>(10);

        private Action<RemoteServiceMock> _callback;

        private SharedObject _result;

        public static void RegisterMockImplementation(string serviceId, SharedObject result)
        {
            _mockImplementations.Add(serviceId, new RemoteServiceMock(result));
        }

        public static void RegisterMockImplementation(string serviceId, Exception exception)
        {
            _mockImplementations.Add(serviceId, new RemoteServiceMock(exception));
        }
        
        public RemoteServiceMock(SharedObject result)
        {
            // The result is stored on the calling service, because InternalHandler reads _result
            // from the instance it runs on.
            _callback = service => 
				{
					service._result = result;
					service.InternalHandler(null, service.InternalRequestData.InternalParams);
				};
        }

        public RemoteServiceMock(Exception exception)
        {
            _callback = service => service.InternalRequestData.ErrorHandler(service, exception, service.InternalRequestData.InternalParams);
        }

        // Only avoid warning
        private RemoteServiceMock() {}

        protected override void InternalHandler(WWW www, object internalParams)
        {
            var processor = ReflectionUtils.GetField<RemoteService, global::Net.RemoteService.ResultHandlerProcessor>(this, "_resutHandlerProcessor", true); 

            bool processInventory = ReflectionUtils.GetField<global::Net.RemoteService.ResultHandlerProcessor, bool>(processor, "_processInventory", true);


            if(processInventory)
            {
                _result.ObjectVar.set("usrib", (bool?)true);
            }

            processor.Handler(_result, internalParams);
        }

        protected override void TryCallService()
        {
            // A Url made of the GAE url followed by "/game/shop/buy" becomes "shop/buy", the key
            // expected at registration.
            string servicePath = InternalRequestData.Url.Replace(ConfigFactory.Instance.GetGameConfig.GetGaeUrl() + "/game/", string.Empty);

            RemoteServiceMock mock;
            if(!_mockImplementations.TryGetValue(servicePath, out mock))
            {
                string msg = "Mock implementation of service [" + InternalRequestData.Url + "] doesn't exists!";
                Debug.LogError(msg);
                Debug.Break();
                // An unregistered path is logged, pauses the editor and then throws.
                throw new Exception(msg);
            }

            mock._callback(this);
        }
    }
}
