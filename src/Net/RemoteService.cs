/*
 * Sends a game service request to the configured GAE base URL and routes its binary response back
 * to the caller. Call writes credentials and device details into the parameters, records a
 * RequestData wired to InternalHandler and an error wrapper, then runs the pre-processors before
 * TryCallService serializes the parameters into a form and queues it on ServiceManager. The
 * response is deserialized, passed through the post-processors, and only then through
 * ResultHandlerProcessor to the caller's handler. The offline flag, device identifiers and
 * processor lists are static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using Bean;
using Commons;
using UnityEngine;

namespace Net
{
    public class RemoteService : AbstractRequest
    {
        private const int DEFAULT_TIME_OUT = 11;

        public delegate void HandleServiceResult(SharedObject resultObj, System.Object internalParams);

        public static string DeviceRegistrationId;
        
        public static string AndroidDeviceId;

        private ResultHandlerProcessor _resutHandlerProcessor = null;

        private int _timeOut = DEFAULT_TIME_OUT;

        private bool _allowDataVersionUpdate = true;

        /// <summary>
        /// Holds global hooks run around every request; each pre-processor or post-processor must
        /// call the Action it receives, because the next step waits for all of them.
        /// </summary>
        public static class Processor
        {
            private static List<Action<RemoteService, Action>> _preProcessors = new List<Action<RemoteService, Action>>();
            
            private static List<Action<RemoteService, SharedObject, Action>> _postProcessors = new List<Action<RemoteService, SharedObject, Action>>();

            private static bool _processing;

            public static void AddPreProcessor(Action<RemoteService, Action> processor)
            {
                _preProcessors.Add(processor);
            }

            public static void AddPostProcessor(Action<RemoteService, SharedObject, Action> processor)
            {
                _postProcessors.Add(processor);
            }

            public static void InvokePreProcessors(RemoteService service, Action callback)
            {
                InvokeProcessor(_preProcessors, delegate (Action<RemoteService, Action> preProcessor, Action processorFinished)
                {
                    preProcessor(service, processorFinished);
                }, callback);
            }

            public static void InvokePostProcessors(RemoteService service, SharedObject sharedObject, Action callback)
            {
                InvokeProcessor(_postProcessors, delegate (Action<RemoteService, SharedObject, Action> postProcessor, Action processorFinished)
                {
                    postProcessor(service, sharedObject, processorFinished);
                }, callback);
            }

            private static void InvokeProcessor<T>(List<T> processors, Action<T, Action> process, Action callback)
            {
                // The _processing flag is shared by both lists: while any batch is still waiting,
                // another invocation skips its processors and runs its callback at once, and an
                // empty list does the same.
                if (_processing || processors.Count == 0)
                {
                    callback();

                    return;
                }

                _processing = true;

                int finishedCount = 0;

                // With two processors the counter reaches 1, then 2, which equals Count, so the
                // flag is cleared and the callback runs; until every processor in the batch has
                // reported, the flag stays set.
                Action processorFinished = delegate
                {
                    if (++finishedCount == processors.Count)
                    {
                        _processing = false;

                        callback();
                    }
                };

                foreach (T processor in processors)
                {
                    process(processor, processorFinished);
                }
            }
        }

        static RemoteService()
        {
            // Registered once, when the type is first used, so every response of every instance
            // passes through the data version check.
            Processor.AddPostProcessor(CheckNeedToUpdateDataVersion);
        }

        /// <summary>
        /// Returns this so the setting can be chained before Call; when false,
        /// CheckNeedToUpdateDataVersion strips 'usrdvi' from the response and skips the update.
        /// </summary>
        public RemoteService AllowDataVersionUpdate(bool allow)
        {
            _allowDataVersionUpdate = allow;

            return this;
        }

        public void Call(SharedObject serviceParams, string serviceId, HandleServiceResult resultHandler, HandleServiceError errorHandler)
        {
            // The shorter overloads fill in no internal params, remote auth and inventory
            // processing on, an 11-second timeout and no retries.
            Call(serviceParams, serviceId, resultHandler, errorHandler, null, true, true, DEFAULT_TIME_OUT);
        }

        public void Call(SharedObject serviceParams, string serviceId, HandleServiceResult resultHandler, HandleServiceError errorHandler, System.Object internalParams)
        {
            Call(serviceParams, serviceId, resultHandler, errorHandler, internalParams, true, true, DEFAULT_TIME_OUT);
        }

        public void Call(SharedObject serviceParams, string serviceId, HandleServiceResult resultHandler, HandleServiceError errorHandler, System.Object internalParams,
                         bool remoteAuth, bool processInventory)
        {
            Call(serviceParams, serviceId, resultHandler, errorHandler, internalParams, remoteAuth, processInventory, DEFAULT_TIME_OUT);
        }

        public void Call(SharedObject serviceParams, string serviceId, HandleServiceResult resultHandler, HandleServiceError errorHandler, System.Object internalParams,
                         bool remoteAuth, bool processInventory, int timeOut)
        {
            Call(serviceParams, serviceId, resultHandler, errorHandler, internalParams, remoteAuth, processInventory, timeOut, 0);
        }

        public void Call(SharedObject serviceParams, string serviceId, HandleServiceResult resultHandler, HandleServiceError errorHandler, System.Object internalParams, bool remoteAuth, bool processInventory, int timeOut, int maxRetries)
        {
            Commons.IConfig config = Commons.ConfigFactory.Instance.GetGameConfig;

            if (serviceParams == null)
            {
                serviceParams = new SharedObject();
            }

            // Replaced on every Call and read when a response arrives, so one instance carries one
            // call at a time; ServiceProvider hands out a new component per service.
            _resutHandlerProcessor = new ResultHandlerProcessor(resultHandler, processInventory);

            System.Text.StringBuilder url = new System.Text.StringBuilder(70);
            // With serviceId 'shop' the URL is the GAE URL followed by '/game/shop'.
            url.Append(config.GetGaeUrl()).Append("/game/").Append(serviceId);

            HandleServiceError internalErrorHandler = delegate(AbstractRequest originalRequest, Exception exception, System.Object _internalParams)
            {
                if (!ModelService.OfflineModeOn)
                {
                    // The match is case-insensitive; a message containing '500' or 'host not
                    // found' switches offline mode on, and the caller's handler is invoked in
                    // every case.
                    if (exception.Message.ToLower().Contains("500") || exception.Message.ToLower().Contains("host not found"))
                    {
                        ModelService.OfflineModeOn = true;
                    }
                }

                errorHandler(originalRequest, exception, _internalParams);
            };

            workOnInventory(serviceParams.ObjectVar, processInventory, remoteAuth, config);

            requestDataObject = new RequestData(this, url.ToString(), serviceParams, maxRetries,
              new HandleServiceInternalResult(this.InternalHandler), internalErrorHandler, internalParams);

            // Stored before the pre-processors run because TryCallService reads it when it queues
            // the request.
            _timeOut = timeOut;

            Processor.InvokePreProcessors(this, delegate
            {
                TryCallService();
            });
        }

        protected class ResultHandlerProcessor
        {
            private HandleServiceResult _resultHandler;

            private bool _processInventory;

            public ResultHandlerProcessor(HandleServiceResult resultHandler, bool processInventory)
            {
                _resultHandler = resultHandler;
                _processInventory = processInventory;
            }

            public void Handler(SharedObject resultObj, System.Object internalParams)
            {
                if (ModelService.OfflineModeOn)
                {
                    ModelService.OfflineModeOn = false;
                }

                // The inventory is updated only for calls made with processInventory and a
                // response whose 'usrib' flag is true; the device identifiers are kept until such
                // a response arrives.
                if (_processInventory && resultObj.ObjectVar.getBooleanNullIsFalse("usrib"))
                {
                    ModelService.getInstance().GetCurrentUser().UpdateInventory(resultObj);

                    // only use device registratin ID once
                    RemoteService.DeviceRegistrationId = null;
                    RemoteService.AndroidDeviceId = null;
                }

                _resultHandler(resultObj, internalParams);
            }
        }

        protected virtual void InternalHandler(WWW www, System.Object internalPar)
        {
            byte[] content = www.bytes;

            // Post-processors may change this object, for example by removing 'usrdvi', before the
            // caller's handler sees it.
            SharedObject so = SharedObject.deserialize(content);

            Processor.InvokePostProcessors(this, so, delegate
            {
                _resutHandlerProcessor.Handler(so, internalPar);
            });
        }

        protected override void TryCallService()
        {
            try
            {
                Bean.UserData userData = ModelService.getInstance().GetCurrentUser();

                if (userData != null)
                {
                    userData.AddDataForEveryRequest(requestDataObject.ServiceParams);
                }

                WWWForm form = new WWWForm();

                form.AddBinaryData("d", requestDataObject.ServiceParams.serialize());

                // The WWW is built inside a delegate, so ServiceManager creates it only once a
                // slot is free, and the timeout counts from then.
                ServiceRequest = ServiceManager.Instance.Call(() => { return new WWW(requestDataObject.Url, form); }, _timeOut, ServiceCallFinished);
            }
            catch (System.Exception e)
            {
                // Any exception while preparing or queuing the request is handed to the
                // HandleProblems coroutine, started by name.
                StartCoroutine("HandleProblems", e);
            }
        }

        protected override bool ResponseHasProblems(WWW www)
        {
            if (base.ResponseHasProblems(www))
            {
                return true;
            }
            
            // After the base checks, a non-empty body whose first byte is 0x2A is also treated as
            // a failed response; an empty body passes this check.
            return www.bytes.Length > 0 && www.bytes[0] == 0x2A;
        }

        private void workOnInventory(ObjectVar objectVar, bool processInventory, bool remoteAuth, Commons.IConfig gameConfig)
        {
            if (remoteAuth)
            {
                // With remoteAuth the current user must exist, since its Id and Token are read
                // without a null check.
                Bean.UserData userData = ModelService.getInstance().GetCurrentUser();

                objectVar.set("u", userData.Id);
                objectVar.set("t", userData.Token);
            }

            // get various device information to send to the remote service

            if (DeviceRegistrationId != null)
            {
                objectVar.set("_mat", DeviceRegistrationId);
            }

            if (AndroidDeviceId != null)
            {
                objectVar.set("_andid", AndroidDeviceId);
            }

            // '_mad' gets 'a', 'i' or 'w' for Android, iOS and the web players; on any other
            // platform it is not set.
            if (Application.platform == RuntimePlatform.Android)
            {
                objectVar.set("_mad", "a");
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                objectVar.set("_mad", "i");
            }
            else if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
            {
                objectVar.set("_mad", "w");
            }

            objectVar.set("_osv", SystemInfo.operatingSystem);

            objectVar.set("_gmv", gameConfig.GetGameVersion());

            if (processInventory)
            {
                // A zero result means nothing is sent; any other value is written as an int? under
                // '_usradd'.
                int characterId = OfflineAdditionalData.Get();

                if (characterId != 0)
                {
                    objectVar.set("_usradd", (int?)characterId);
                }
            }
        }

        private static void CheckNeedToUpdateDataVersion(RemoteService remoteService, SharedObject sharedObject, Action callback)
        {
            if (remoteService._allowDataVersionUpdate == false)
            {
                // When updates are disallowed the 'usrdvi' entry is dropped from the response, and
                // the branch below always takes the else path.
                sharedObject.ObjectVar.varsMap.Remove("usrdvi");
            }

            if(remoteService._allowDataVersionUpdate && sharedObject.ObjectVar.getBooleanNullIsFalse("udver"))
            {
                // The callback, which releases the result handler, is passed on and runs only
                // after ModelService's update path finishes.
                ModelService.getInstance().UpdateDataVersion(sharedObject, callback);
            }
            else
            {
                callback();
            }
        }
    }
}
