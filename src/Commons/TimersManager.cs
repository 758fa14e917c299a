/*
 * A Unity component that owns a doubly linked list of timers and advances them every frame. They
 * are driven from Update, or from FixedUpdate when useFixedTime is set, and only one of the two
 * runs them. CreateTimer, CreateFullTimer and Wait append timers to the end of the list, and a
 * timer's Dispose calls Remove to unlink itself. Pause halts every timer at once without changing
 * each timer's own pause state.
 */
using System;

namespace Commons
{
	using UnityEngine;

	public class TimersManager : MonoBehaviour
    {
        public TimersManager() { }

        public bool useFixedTime = false;

        private TimeSpan _elapsed;
        private SimpleTimer _first, _last;
        private bool _isPause;

        private void Awake()
        {
            _isPause = false;
        }

        // Update is called once per frame
        private void Update()
        {
			if (useFixedTime) return;
         	RunUpdate(Time.deltaTime);
        }

 		private void FixedUpdate()
        {
			if (!useFixedTime) return;
			RunUpdate(Time.fixedDeltaTime);
        }
 		
        protected void RunUpdate(float deltaTime)
        {
			if (_isPause)
                return;

            _elapsed = TimeSpan.FromSeconds(deltaTime);
			
            var first = _first;
            SimpleTimer next;

            while (first != null)
            {
                first.Update( _elapsed );
                // The next link is read after Update but before Dispose, because Dispose clears
                // the timer's links. A timer appended during this pass is reached and updated in
                // the same pass.
                next = first.next;

                if (first.destroy)
                    first.Dispose();

                first = next;
            }
        }
 
		
        public void Pause()
        {
            _isPause = true;
        }

        public void Resume()
        {
            _isPause = false;
        }

        public void Wait(TimeSpan duration, Action onEnded)
        {
            // Creates an auto-disposing timer that fires once. RunUpdate then disposes it right
            // after the update that ended it.
            var timer = CreateTimer(onEnded, true);
            timer.Start(duration);
        }



        public SimpleTimer CreateTimer()
        {
            return CreateTimer(null);
        }


        public SimpleTimer CreateTimer(Action onEnded)
        {
            return CreateTimer(onEnded, false);
        }


        private SimpleTimer CreateTimer(Action onEnded, bool autoDispose)
        {
            var timer = new SimpleTimer(this)
            {
                onEnded = onEnded,
                autoDispose = autoDispose
            };

            AddTimer(timer);
            return timer;
        }


        public FullTimer CreateFullTimer()
        {
            return CreateFullTimer(null);
        }


        public FullTimer CreateFullTimer(Action onEnded)
        {
            var timer = new FullTimer(this)
            {
                onEnded = onEnded,
                autoDispose = false
            };

            AddTimer(timer);
            return timer;
        }
        
        

        protected void AddTimer(SimpleTimer timer)
        {
            if (_first == null)
            {
                _first = timer;
                _last = timer;
            }
            else
            {
                _last.next = timer;
                timer.prev = _last;
                _last = timer;
            }
        }


        public void Clear()
        {
            // Each Dispose unlinks the head, so _first advances until the list is empty.
            while (_first != null)
                _first.Dispose();
        }


        internal void Remove(SimpleTimer timer)
        {
            if (timer == _first)
                _first = timer.next;
            if (timer == _last)
                _last = timer.prev;

            if (timer.hasPrev)
                timer.prev.next = timer.next;
            if (timer.hasNext)
                timer.next.prev = timer.prev;
        }
    }
}
