/*
 * Runs queued IStep objects one at a time. Star starts the first step, and each step's completion
 * callback disposes it and starts the next one, optionally after a timer wait. The end callback
 * fires once the queue is empty. Dispose disposes the running and pending steps and nulls the
 * queue, so any completion or timer callback that arrives later returns without doing anything.
 */
using System;
using System.Collections.Generic;
using Commons;

public class StepSequencer : IDisposable {
    private Commons.TimersManager _timerManager;
    private IStep _currentStep;
    private LinkedList<IStep> _steps;
    private bool _waitBetweenStep;
    private TimeSpan _timeBetween;

    private System.Action _onEnded;

    /// <summary>
    /// Without waiting, no timer manager is needed, because the wait path reads it only when
    /// waitBetweenStep is true.
    /// </summary>
    public StepSequencer(System.Action onEnded) : this(onEnded, false, null, System.TimeSpan.Zero) {
    }

    public StepSequencer(System.Action onEnded, bool waitBetweenStep, TimersManager timerManager, TimeSpan timeBetween) {
        _steps = new LinkedList<IStep>();
        _waitBetweenStep = waitBetweenStep;
        _timerManager = timerManager;
        _timeBetween = timeBetween;

        _onEnded = onEnded;
    }

    /// <summary>
    /// With nothing queued, this fires the end callback at once.
    /// </summary>
    public void Star() {
        TryGoNext();
    }

    private void TryGoNext() {
        if (_steps == null) {
            return;
        }

        if (_steps.Count > 0) {
            _currentStep = _steps.First.Value;
            // The step leaves the queue before it starts. A step that completes synchronously
            // therefore re-enters TryGoNext with the following step already at the head.
            _steps.RemoveFirst();
            _currentStep.Start(OnStepEnded);
        } else {
            End();
        }
    }

    private void End() {
        if (_onEnded != null) {
            _onEnded();
        }
    }

    private void OnStepEnded() {
        if (_steps == null) {
            return;
        }

        _currentStep.Dispose();
        _currentStep = null;

        if (_waitBetweenStep) {
            _timerManager.Wait(_timeBetween, TryGoNext);
        } else {
            TryGoNext();
        }
    }

    public void AddStep(IStep step) {
        _steps.AddLast(step);
    }

    public void Dispose() {
        if(_currentStep != null)
            _currentStep.Dispose();
        while(_steps != null && _steps.Count > 0) {
            _steps.First.Value.Dispose();
            _steps.RemoveFirst();
        }
        _currentStep = null;
        _steps = null;
        _timerManager = null;
        _onEnded = null;
    }
}

public interface IStep : System.IDisposable {
    void Start(System.Action onStepEnded);
}
