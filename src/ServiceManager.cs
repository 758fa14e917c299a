/*
 * Queues WWW requests as coroutines and runs at most one at a time, polling every 0.05 seconds.
 * Call returns the ServiceRequest at once; InvokeImpl waits for the slot, runs Execute until the
 * WWW is done or timed out, then calls the finished delegate and only afterwards disposes the WWW,
 * so the response must be read inside that delegate.
 */
using System;
using System.Collections;
using UnityEngine;

public class ServiceManager
{
    public static readonly ServiceManager Instance = new ServiceManager();

    public ServiceRequest Call(Func<WWW> getWWWDelegate, float secondsForTimeout, Action finishedDelegate)
    {
        // This overload never extends a timeout.
        return Call(getWWWDelegate, secondsForTimeout, () => false, finishedDelegate);
    }

    public ServiceRequest Call(Func<WWW> getWWWDelegate, float secondsForTimeout, Func<bool> continueOnTimeoutDelegate, Action finishedDelegate)
    {
        ServiceRequest serviceRequest = new ServiceRequest(getWWWDelegate, secondsForTimeout);

        MonoBehaviourUtils.ExecuteCoroutine(InvokeImpl(serviceRequest, continueOnTimeoutDelegate, finishedDelegate));

        return serviceRequest;
    }

    private IEnumerator InvokeImpl(ServiceRequest serviceRequest, Func<bool> continueOnTimeoutDelegate, Action finishedDelegate)
    {
        // With MAX_CONCURRENT_SERVICES at 1, a second request polls here until the first has
        // finished.
        while (_concurrentServices == MAX_CONCURRENT_SERVICES)
        {
            yield return new WaitForSeconds(TIME_BETWEEN_CHECKS);
        }

        _concurrentServices++;

        yield return MonoBehaviourUtils.ExecuteCoroutine(serviceRequest.Execute(continueOnTimeoutDelegate));

        _concurrentServices--;

        // Runs for timed-out requests too; callers tell them apart with IsTimeouted.
        finishedDelegate();

        serviceRequest.Dispose();
    }

    public class ServiceRequest
    {
        private readonly Func<WWW> _getWwwDelegate;
        private readonly float _secondsForTimeout;

        private bool _isTimeouted;

        private WWW _www;

        public ServiceRequest(Func<WWW> getWwwDelegate, float secondsForTimeout)
        {
            _getWwwDelegate = getWwwDelegate;
            _secondsForTimeout = secondsForTimeout;
        }

        public WWW WWW
        {
            get
            {
                return _www;
            }
        }

        public float Progress
        {
            get
            {
                return _www == null ? 0 : _www.progress;
            }
        }

        public bool IsDone
        {
            get
            {
                return _www != null && _www.isDone;
            }
        }

        public bool IsTimeouted
        {
            get
            {
                return _isTimeouted;
            }
        }

        public void Dispose()
        {
            if (_www != null)
            {
                _www.Dispose();
                _www = null;
            }
        }

        public IEnumerator Execute(Func<bool> continueOnTimeoutDelegate)
        {
            // The WWW is created here, not in the constructor, so queued requests start no
            // download and Progress reads 0 until then.
            _www = _getWwwDelegate();

            var timeStampForTimeout = Time.realtimeSinceStartup;

            while (!_isTimeouted && !IsDone)
            {
                yield return new WaitForSeconds(TIME_BETWEEN_CHECKS);

                // With an 11-second timeout, the first check more than 11 seconds after start sets
                // the flag; if continueOnTimeoutDelegate returns true, the flag is cleared and a
                // new 11-second window begins.
                _isTimeouted = Time.realtimeSinceStartup - timeStampForTimeout > _secondsForTimeout;

                if (_isTimeouted && continueOnTimeoutDelegate())
                {
                    _isTimeouted = false;

                    timeStampForTimeout = Time.realtimeSinceStartup;
                }
            }
        }
    }

    //////////////////////
    // Setting members
    //////////////////////

    private ServiceManager()
    { }

    private const int MAX_CONCURRENT_SERVICES = 1;

    private const float TIME_BETWEEN_CHECKS = 0.05f;

    private int _concurrentServices;
}
