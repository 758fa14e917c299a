/*
 * A countdown timer built on SimpleTimer. On every running update it calls a per-update callback
 * before the end check, and it reports the time left as a ratio from 1 down to 0.
 */
using System;
using UnityEngine;

namespace Commons
{
    public class FullTimer : SimpleTimer
    {
        internal FullTimer(TimersManager manager)
            : base(manager)
        {
            // This goes through the setter, which replaces null with the no-op, so Updating can
            // call onRunning without a null check.
            this.onRunning = null;
        }


        private Action _onRunning;

        public Action onRunning
        {
            get
            {
                return _onRunning;
            }
            set
            {

                if (value != null)
                    _onRunning = value;
                else
                    _onRunning = DoNothing;
            }
        }

        private void DoNothing()
        { }

        public float timeRatio
        {
            get
            {
                return Mathf.Clamp01( (float)_time.TotalMilliseconds / (float)_maxTime.TotalMilliseconds );
            }
        }


        protected override void Updating(TimeSpan elapsed)
        {
            _time -= elapsed;
            onRunning();
            TestEnd();
        }
    }
}
