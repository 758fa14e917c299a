/*
 * A countdown timer owned by a TimersManager, which links it into a doubly linked list and passes
 * it frame time through Update. Start sets the duration and either a number of fires or endless
 * looping. Each Update subtracts the elapsed time, and TestEnd fires onEnded whenever the time
 * reaches zero. Disposing during an update only marks the timer, and the manager disposes it after
 * the update returns.
 */
using System;
using UnityEngine;

namespace Commons
{
    public class SimpleTimer : IDisposable
    {
        internal SimpleTimer(TimersManager manager)
        {
            _manager = manager;
        }

        internal SimpleTimer next, prev;

        protected TimeSpan _time, _maxTime;
        private TimersManager _manager;

        private bool _isPaused, _isRunning;

        private bool _loop;
        /// <summary>
        /// _callbackTimes is the requested number of fires. _tick is the number still left, and
        /// Reset restores it.
        /// </summary>
        private int _callbackTimes;
        private int _tick;

        private bool _isUpdating;
        private bool _destroy;

        private static readonly TimeSpan ZERO = TimeSpan.Zero;


        internal bool autoDispose;
        public Action onEnded;

        internal bool hasNext
        {
            get
            {
                return next != null;
            }
        }


        internal bool hasPrev
        {
            get
            {
                return prev != null;
            }
        }


        public bool isPlaying
        {
            get
            {
                return _isRunning && !_isPaused;
            }
        }


        public bool isDisposed
        {
            get
            {
                return _manager == null;
            }
        }


        internal bool destroy
        {
            get
            {
                return _destroy;
            }
        }

        public void Start(TimeSpan duration)
        {
            Start(duration, 1);
        }


        public void Start(TimeSpan duration, int callbackTimes)
        {
            Start(duration, callbackTimes, false);
        }


        public void Start(TimeSpan duration, bool loop)
        {
            Start(duration, 0, loop);
        }


        private void Start(TimeSpan duration, int callbackTimes, bool loop)
        {
            _maxTime = duration;
            _loop = loop;
            _callbackTimes = callbackTimes;

            // A non-looping timer with no fires would never end, so a count of zero or less is
            // refused. Start(duration, true) passes a count of 0, which passes only because loop
            // is set.
            if (!_loop && _callbackTimes <= 0)
                throw new ArgumentException("Si el timer no loopea el callbackTime no puede ser menor a 1!");

            Reset();
        }


        public void Reset()
        {
            _time = _maxTime;
            _tick = _callbackTimes;
            _isPaused = false;
            _isRunning = true;
            _destroy = false;
        }


        public void Pause()
        {
            _isPaused = true;
        }


        public void Resume()
        {
            _isPaused = false;
        }


        public void Stop()
        {
            _isRunning = false;
            _time = ZERO;
        }


        internal void Update(TimeSpan elapsed)
        {
            if (_isPaused || !_isRunning)
                return;

            _isUpdating = true;

            Updating(elapsed);

            _isUpdating = false;
        }


        protected virtual void Updating(TimeSpan elapsed)
        {
            _time -= elapsed;
            TestEnd();
        }


        protected void TestEnd()
        {
            // Example: Start(2s, 3) fires onEnded three times. After the third fire _tick is 0,
            // the timer stops and, if autoDispose is set, it is marked for the manager to dispose.
            // Resetting to _maxTime drops any overshoot below zero.
            if (_time <= ZERO)
            {
                if (!_loop)
                {
                    _tick--;
                    if (_tick <= 0)
                    {
                        Stop();
                        _destroy = autoDispose;
                    }
                }

                if (onEnded != null)
                    onEnded();

                if (_loop || _tick > 0)
                    _time = _maxTime;
            }
        }


        public void Dispose()
        {
            // Unlinking now would break the manager's walk of the list in the middle of an update.
            // So the timer is only flagged, and RunUpdate disposes it once Update returns.
            if (_isUpdating)
            {
                _destroy = true;
                return;
            }

            if (_manager != null)
                _manager.Remove(this);

            _manager = null;
            onEnded = null;
            next = prev = null;
        }

        
        public TimeSpan ElapsedTime()
        {
            // The time counts down from the duration, so the elapsed time is what it has lost.
            return _maxTime - _time;
        }
    }
}
