namespace DorviLor {
using System;
using UnityEngine;

/// <summary>
/// Reponsável por concentrar o comportamento dos events de um Button.
/// </summary>
public abstract class ButtonBase : MonoBehaviour, IButton {
    #region Visible vars
    /// <summary>
    /// Area clicável pode conter um BoxCollider.
    /// </summary>
    public ButtonHitArea hitArea;

    /// <summary>
    /// Habilita os events relacionados ao <see cref="onLongTap">onLongTap</see>.
    /// </summary>
    public bool enabledLongTap;

    public AudioClip soundClick;
    public AudioClip soundLockedClick;
    public AudioClip soundRollOver;
    public AudioClip soundRollOut;

    public bool IsAnAnimatedButton = true;
    #endregion

    #region Functional vars
    /// <summary>
    /// Shared by every button: the first Awake finds the config and all others reuse it.
    /// </summary>
    private static DefaultButtonConfig _defaultConfig;
    /// <summary>
    /// Starts false, so a button ignores taps until something sets interactivityEnabled.
    /// </summary>
    private bool _interactivityEnabled;
    private bool _buttonEnabled = true;
    private bool _locked;

    /// <summary>
    /// Função que torna possível verificar se a area clicada do Button pode ou não ser de fato Clicada.
    /// </summary>
    public Func<Vector2, Camera, bool> CanPressDelegate;

    /// <summary>
    /// Provê o evento para quando o Button recebeu um Click.
    /// </summary>
    public Action onTap;

    /// <summary>
    /// Provê o evento para quando o Button recebeu um DoubleClick, útil para funções que precisam muito fácil programação na Mobile.
    /// </summary>
    public Action onDoubleTap;

    /// <summary>
    /// Provê o evento para quando o Button tem o evento LongTap iniciado e repassando os parametros <see cref="onLongTapEnd">onLongTapEnd</see>.
    /// </summary>
    public Action onLongTap;

    /// <summary>
    /// Provê o evento para quando o Button tem o evento LongTap finalizado.
    /// </summary>
    public Action onLongTapEnd;
    public Action onRollOver;
    public Action onRollOut;

    /// <summary>
    /// Provê o evento para quando o Button está Locked e recebeu um onTap <seealso cref="onTap">onTap</seealso>.
    /// </summary>
    public Action onTapLocked;

    /// <summary>
    /// Provê o evento para quando o Button está Blocked e recebeu um onDoubleTap <seealso cref="onDoubleTap">onDoubleTap</seealso>.
    /// </summary>
    public Action onDoubleTapLocked;

    /// <summary>
    /// Provê o evento para quando o Button está Blocked e recebeu um onLongTap <seealso cref="onLongTap">onLongTap</seealso>.
    /// </summary>
    public Action onLongTapLocked;

    internal ISection section;
    internal AudioManager _audioManager;
    internal ButtonsManager _buttonsManager;
    #endregion

    #region Abstract
    protected abstract void EnabledChange(bool enabled);
    protected abstract void UpdateLockedState();
    public abstract void ChangeState(ButtonStates state);
    #endregion

    #region Properties
    internal bool interactivityEnabled {
        get { return _interactivityEnabled; }
        set {
            // Every change recomputes the combined enabled state and reports it to the subclass.
            _interactivityEnabled = value;
            EnabledChange(absoluteEnabled);
        }
    }

    protected virtual bool absoluteEnabled {
        // All three flags must hold; _buttonsManager must be set before this is read, or it
        // throws.
        get { return interactivityEnabled && buttonEnabled && _buttonsManager.canListenEvents; }
    }

    /// <summary>
    /// Informa se o Button está habilitado.
    /// </summary>
    public virtual bool buttonEnabled {
        get { return _buttonEnabled; }
        set {
            _buttonEnabled = value;
            EnabledChange(absoluteEnabled);
        }
    }

    /// <summary>
    /// Informa se o Button está Locked.
    /// </summary>
    public virtual bool locked {
        get { return _locked; }
        set {
            // UpdateLockedState runs only on a real change.
            if (value == _locked) return;
            _locked = value;
            UpdateLockedState();
        }
    }

    /// <summary>
    /// Obtém uma cópia da referencia interna de AudioManager.
    /// </summary>
    protected AudioManager audioManager { get { return _audioManager; } }

    /// <summary>
    /// Obtém a cópia da referencia interna do DefaultButtonConfig.
    /// </summary>
    protected DefaultButtonConfig defaultConfig { get { return _defaultConfig; } }
    #endregion

    #region Unity Calls
    protected virtual void Awake() {
        // The collider comes first so a click area exists even if the config lookup below throws.
        TryCreateCollider();
        TryFillWithDefaultConfig();
    }
    #endregion

    #region Setup
    protected void TryFillWithDefaultConfig() {
        if (_defaultConfig == null) {
            _defaultConfig = FindObjectOfType(typeof (DefaultButtonConfig)) as DefaultButtonConfig;
            // A scene without a DefaultButtonConfig makes every button's Awake throw.
            if (_defaultConfig == null)
                throw new ApplicationException("There must be a GameObject with DefaultButtonConfig component!");
        }

        // Obtém os sounds do DefaultButtonConfig aqui, pois o config deste Buton pode ser substituido manualmente e ter qualquer coisa vazia.
        if (soundClick == null) soundClick = _defaultConfig.soundClick;
        if (soundLockedClick == null) soundLockedClick = _defaultConfig.soundLockedClick;
        if (soundRollOver == null) soundRollOver = _defaultConfig.soundRollOver;
        if (soundRollOut == null) soundRollOut = _defaultConfig.soundRollOut;
    }

    protected void TryCreateCollider() {
        // With a hit area assigned, that area's collider is used and none is added here.
        if (hitArea != null) return;
        if (gameObject.collider == null) gameObject.AddComponent<BoxCollider>();
        }
    #endregion

    #region Events
    public void Tap(Vector2 position, Camera rayCamera) {
        // Disabled buttons ignore taps completely, playing no sound and raising no event.
        if (!absoluteEnabled) return;
        if(locked) {
            TryPlaySound(soundLockedClick);
            DoTapLocked(position, rayCamera);
        } else if(CanPressDelegate == null || CanPressDelegate(position, rayCamera)) {
            TryPlaySound(soundClick);
            DoTap(position, rayCamera);
        }
    }

    protected virtual void DoTap(Vector2 position, Camera rayCamera) {
        if (onTap != null) onTap();
    }

    protected virtual void DoTapLocked(Vector2 position, Camera rayCamera) {
        if (onTapLocked != null) onTapLocked();
    }

    public void DoubleTap(Vector2 position, Camera rayCamera) {
        if (!absoluteEnabled) return;
        if(locked) {
            TryPlaySound(soundLockedClick);
            DoDoubleTapLocked(position, rayCamera);
        } else {
            TryPlaySound(soundClick);
            DoDoubleTap(position, rayCamera);
        }
    }

    protected virtual void DoDoubleTap(Vector2 position, Camera rayCamera) {
        if (onDoubleTap != null) onDoubleTap();
    }

    protected virtual void DoDoubleTapLocked(Vector2 position, Camera rayCamera) {
        if (onDoubleTapLocked != null) onDoubleTapLocked();
    }

    public void LongTap(Vector2 position, Camera rayCamera) {
        // Long taps need enabledLongTap besides the general enabled checks.
        if (!absoluteEnabled || !enabledLongTap) return;
        if(locked) {
            TryPlaySound(soundLockedClick);
            DoLongTapLocked(position, rayCamera);
        } else {
            TryPlaySound(soundClick);
            DoLongTap(position, rayCamera);
        }
    }

    protected virtual void DoLongTap(Vector2 position, Camera rayCamera) {
        if (onLongTap != null) onLongTap();
    }

    /// <summary>
    /// LongTapEnd and RollOver skip the enabled and locked checks and play no sound.
    /// </summary>
    public virtual void LongTapEnd(Vector2 position, Camera rayCamera) {
        if (onLongTapEnd != null) onLongTapEnd();
    }

    public virtual void RollOver(Vector2 position, Camera rayCamera) {
        if (onRollOver != null) onRollOver();
    }

    protected virtual void DoLongTapLocked(Vector2 position, Camera rayCamera) {
        if (onLongTapLocked != null) onLongTapLocked();
    }
    #endregion

    #region Mouse Events
    /// <summary>
    /// Mouse hover events are off on Android and iOS, and on locked or disabled buttons.
    /// </summary>
    protected virtual bool mouseActionEnabled {
        get { return absoluteEnabled &&
            !locked &&
            (Application.platform != RuntimePlatform.Android) &&
            (Application.platform != RuntimePlatform.IPhonePlayer); }
    }

    protected void OnMouseEnter() {
        if(mouseActionEnabled) {
            TryPlaySound(soundRollOver);
            RollOver();
        }
    }

    protected virtual void RollOver() {
        if (onRollOver != null) onRollOver();
    }

    protected void OnMouseExit() {
        if(mouseActionEnabled) {
            TryPlaySound(soundRollOut);
            RollOut();
        }
    }

    protected virtual void RollOut() {
        if (onRollOut != null) onRollOut();
    }
    #endregion

    #region Helpers
    protected void SetSectionInteractivity(bool enabled) {
        if (section != null) section.SetInteractivity(enabled);
        // This flag is shared by every button under that manager, so one button can switch off
        // input for all of them.
        if (_buttonsManager != null) _buttonsManager.canListenEvents = enabled;
    }

    private void TryPlaySound(AudioClip sound) {
        // _audioManager must be set before any sound plays; null clips are skipped.
        if(sound != null)
            _audioManager.Play(sound);
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
    #endregion
}
}
