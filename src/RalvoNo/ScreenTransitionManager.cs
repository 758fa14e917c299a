/*
 * Plays the in and out clips on the required Animation component and calls back once a transition
 * has finished. A play method stores the caller's callback. When FadeInEnded or FadeOutEnded is
 * called, a timer from the shared app timer manager starts for 0.1 seconds. The timer then runs
 * CallOnEnded, which invokes the stored callback. Awake needs ModelLocator to be ready so it can
 * create that timer.
 */
using System;
using UnityEngine;
using Object = System.Object;

namespace RalvoNo {
    [RequireComponent( typeof( Animation ) )]
    public class ScreenTransitionManager : MonoBehaviour {
        public string fadeInName = "screenIn";
        public string fadeOutName = "screenOut";
        public bool strict = true;

        private Action _onEnded;
        private Commons.SimpleTimer _timer;

        public bool isAnimating {
            get { return animation.isPlaying; }
        }

        public void Awake() {
            _timer = ModelLocator.instance.appTimerManager.CreateTimer( CallOnEnded );

            HasAnim( fadeInName );
            HasAnim( fadeOutName );
        }

        private void HasAnim( String _name ) {
            // When strict is false, a missing clip name passes this check without error.
            if( animation[_name] == null && strict == true ) {
                throw new Exception( "There is not animation with name [" + _name + "]" );
            }
        }

        public void PlayFadeIn( Action onEnded ) {
            PlayAnimation( fadeInName, onEnded );
        }

        public void PlayFadeOut( Action onEnded ) {
            PlayAnimation( fadeOutName, onEnded );
        }

        protected void PlayAnimation( String _name, Action onEnded ) {
            // The running clip is stopped and _onEnded is overwritten, so an interrupted
            // transition's callback is dropped and only the latest caller is notified.
            animation.Stop();
            _onEnded = onEnded;
            animation.Play( _name );
        }

        public void FadeInEnded() {
            TryWait();
        }

        public void FadeOutEnded() {
            TryWait();
        }

        private void TryWait() {
            // OnDestroy disposes the timer, so end calls that arrive afterwards are ignored
            // instead of restarting a disposed timer.
            if( _timer.isDisposed == false ) {
                _timer.Start( TimeSpan.FromSeconds( 0.1f ) );
            }
        }

        private void CallOnEnded() {
            if( _onEnded != null ) {
                _onEnded();
            }
        }

        public void OnDestroy() {
            _timer.Dispose();
        }
    }
}
