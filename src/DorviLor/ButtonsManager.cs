/*
 * Routes input events to registered buttons. The constructor subscribes a handler to each input
 * event, and each handler forwards the event only while listening is on and the button is
 * registered. Touch start and end become PRESSED and NORMAL state changes, while taps, double
 * taps, long taps and roll-overs call the matching button method.
 */
namespace DorviLor {
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// Entidade de gerencimanto dos Buttons e seus events, faz a ponte com o <see cref="InputManager">InputManager</see>.
/// </summary>
public class ButtonsManager {
    private IUIInput _input;
    private Collection<IButton> _buttons;

    public ButtonsManager(IUIInput input) {
        _input = input;
        _buttons = new Collection<IButton>();
        // Listening starts enabled, and the handlers are attached right away; this class never
        // unsubscribes them.
        canListenEvents = true;
        AddListeners();
    }

    /// <summary>
    /// When this is false, every handler drops events for all buttons, and ButtonBase also reads it
    /// to decide whether it is enabled.
    /// </summary>
    public bool canListenEvents {
        get; set;
    }

    #region Listeners
    private void AddListeners() {
        _input.OnTouchStart += OnTouchStart;
        _input.OnTouchEnd += OnTouchEnd;
        _input.OnTap += OnTap;
        _input.OnLongTap += OnLongTap;
        _input.OnLongTapEnd += OnLongTapEnd;
        _input.OnDoubleTap += OnDoubleTap;
        _input.OnRollOver += OnRollOver;
    }

    private void OnTap(IButton button, Vector2 position, Camera rayCamera) {
        if (canListenEvents && IsRegister(button))
            button.Tap(position, rayCamera);
    }

    private void OnDoubleTap(IButton button, Vector2 position, Camera rayCamera) {
        if (canListenEvents && IsRegister(button))
            button.DoubleTap(position, rayCamera);
    }

    private void OnLongTapEnd(IButton button, Vector2 position, Camera rayCamera) {
        if (canListenEvents && IsRegister(button))
            button.LongTapEnd(position, rayCamera);
    }

    private void OnRollOver(IButton button, Vector2 position, Camera rayCamera) {
        if (canListenEvents && IsRegister(button))
            button.RollOver(position, rayCamera);
    }

    private void OnLongTap(IButton button, Vector2 position, Camera rayCamera) {
        if (canListenEvents && IsRegister(button))
            button.LongTap(position, rayCamera);
    }

    private void OnTouchStart(IButton button) {
        if (canListenEvents && IsRegister(button))
            button.ChangeState(ButtonStates.PRESSED);
    }

    private void OnTouchEnd(IButton button) {
        if (canListenEvents && IsRegister(button))
            button.ChangeState(ButtonStates.NORMAL);
    }
    #endregion

    #region Register
    /// <summary>
    /// Membership is checked first so a button is never added twice; deregistering an unknown
    /// button does nothing.
    /// </summary>
    public void RegisterButton(IButton button) {
        if (!IsRegister(button))
            _buttons.Add(button);
    }

    public void DeregisterButton(IButton button) {
        if (IsRegister(button))
            _buttons.Remove(button);
    }

    private bool IsRegister(IButton button) {
        // Linear search through the collection, using the button's own equality.
        return _buttons.Contains(button);
    }
    #endregion
}
}
