namespace DorviLor {
using System;
using System.Collections;
using UnityEngine;
using Commons;

/// <summary>
/// Gerenciador de Musiquinhas para funcionar em conjunto com o <see cref="MusicSetting">MusicSetting</see>. Para cada Scene ou cada agrupamento de músicas pode-se utilizar um MusicPlayer.
/// </summary>
public class MusicPlayer : ChannelsManager {
    private FullTimer _fadeIn;
    private FullTimer _fadeOut;
    /// <summary>
    /// Entidade gerente de Timers que separa o Core dos controles por Scene e ItemBundle.
    /// </summary>
    public TimersManager timersManager;
    private MusicSetting.Data _current;
    private AudioSource _currentSound;
    private float _currentVolume;
    private AudioSource _lastSound;
    private float _lastVolume;

    /// <summary>
    /// Setup, neste caso obtém as configurações de Timer.
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        // Timers come from timersManager, which must be set before Initialize or this throws.
        _fadeIn = CreateTimer(UpdateFadeIn, null);
        _fadeOut = CreateTimer(UpdateFadeOut, EndFadeOut);
    }

    private FullTimer CreateTimer(Action updating, Action ended) {
        var t = timersManager.CreateFullTimer(ended);
        t.onRunning = updating;
        return t;
    }

    /// <summary>
    /// Troca o som que está sendo tocado através da <see cref="MusicSetting">MusicSetting</see>.
    /// </summary>
    /// <param name="music">Configuração de som.</param>
    public void ChangeMusic(MusicSetting music) {
        var isSame = IsSameMusic(music);
        // The previous music is stopped only when the new setting differs and asks for it;
        // otherwise both can play at once.
        if (!isSame && _current != null && music.stopPrevious) {
            TryStopCurrent();
        }
        _current = music.CreateData();
        // The same intro and loop keeps the current playback and only changes its volume.
        if(isSame) {
            if(_currentSound != null) {
                _currentSound.volume = music.volume;
            }
            _currentVolume = music.volume;
            return;
        }
        if (_current.intro != null) {
            StartCoroutine("PlayMusicWithIntro");
        } else if (_current.loop != null) {
            _currentSound = PlayClip(_current.loop, true, _current.volume);
        }
        // With an intro, _currentSound is set inside the coroutine's first step, so the fade-in
        // depends on that step having run before this check.
        if (_currentSound != null && _current.doFadeIn) {
            PlayFadeIn(_current.fadeInDuration, _current.volume);
        }
    }

    private bool IsSameMusic(MusicSetting music) {
        return (_current != null && _current.loop == music.loop && _current.intro == music.intro);
    }

    private IEnumerator PlayMusicWithIntro() {
        var aux = PlayClip(_current.intro, false, _current.volume);
        _currentSound = aux;
        AudioClip nextSection = _current.loop;
        // The loop takes over the intro's channel once the intro length has passed, keeping
        // whatever volume the fade has reached.
        yield return new WaitForSeconds(_current.intro.length);
        if(nextSection != null)
            PlayClip(aux, nextSection, true, aux.volume);
    }

    private void TryStopCurrent() {
        StopCoroutine("PlayMusicWithIntro");
        if (_currentSound == null) return;

        // Only one fade-out runs at a time; an older fading sound is cut off before the new one
        // takes its place.
        if (_current.doFadeOut) {
            if (_lastSound != null) _lastSound.Stop();
            _lastSound = _currentSound;
            PlayPrevFadeOut(_current.fadeOutDuration, _lastSound.volume);
        } else {
            _currentSound.Stop();
        }
        _currentSound = null;
    }

    /// <summary>
    /// Stop na musica atual respeitando o fade out caso esteja habilitado.
    /// </summary>
    public void Stop() {
        Stop(false);
    }

    /// <summary>
    /// Stop na musica atual, respeitando caso tenha outra informação de delay perdida.
    /// </summary>
    /// <param name="immediately">Condição para parar imediatamente, sem aplicar o Fade Out.</param>
    public void Stop(bool immediately) {
        if (immediately) {
            if(_currentSound != null)
                _currentSound.Stop();
            if(_lastSound != null)
                _lastSound.Stop();
            // An immediate stop also cancels a pending intro-to-loop switch.
            StopCoroutine("PlayMusicWithIntro");
            _fadeIn.Stop();
            _fadeOut.Stop();

            _currentSound = null;
            _lastSound = null;
        } else {
            TryStopCurrent();
        }
        
        _current = null;
    }

    private void PlayFadeIn(TimeSpan duration, float volume) {
        _currentVolume = Mathf.Clamp01(volume);
        _fadeIn.Start(duration);
    }

    private void PlayPrevFadeOut(TimeSpan duration, float volume) {
        _lastVolume = Mathf.Clamp01(volume);
        _fadeOut.Start(duration);
    }

    private void EndFadeOut() {
        _lastSound.Stop();
        _lastSound = null;
    }

    private void UpdateFadeOut() {
        // timeRatio is multiplied directly here and as (1 - timeRatio) in the fade-in, so the two
        // timers run their ratios in opposite directions.
        _lastSound.volume = _lastVolume * _fadeOut.timeRatio;
    }

    private void UpdateFadeIn() {
        // If the sound has gone, the fade-in timer is stopped instead of updating a null source.
        if(_currentSound != null)
            _currentSound.volume = _currentVolume * (1 - _fadeIn.timeRatio);
        else
            _fadeIn.Stop();
    }
}
}
