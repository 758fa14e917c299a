namespace DorviLor {
using System;
using UnityEngine;

/// <summary>
/// Base para serviços relacionados a Audio. Provê uma quantidade fixa de channels que não e controlado por pilha, logo alguns sons não são executados caso a quantidade do canal seja atingida.
/// </summary>
[RequireComponent(typeof (AudioSource))]
public class ChannelsManager  : MonoBehaviour {
    protected AudioSource[] _channels;

    private bool _isMuted;

    /// <summary>
    /// Indica se o volume do player foi mutado.
    /// </summary>
    public bool isMuted {
        get { return _isMuted;}
    }

    /// <summary>
    /// Método de setup que obtém os channels do prefab.
    /// </summary>
    public virtual void Initialize() {
        // Channels are read once here, so AudioSources added later are never used.
        _channels = GetComponents<AudioSource>();

        // Forcing the flag to true makes SetMute(false) pass its equality check and unmute every
        // channel.
        _isMuted = true;
        SetMute(false);
    }

    /// <summary>
    /// Obtém um canal que esteja sem uso.
    /// </summary>
    protected AudioSource GetFreeChannel() {

        var loop = -1;
        while(++loop < _channels.Length) {
            if(!_channels[loop].isPlaying) {
                return _channels[loop];
            }
        }

        // In the editor running out of channels throws so it is noticed; on devices the sound is
        // skipped and null is returned.
        switch(Application.platform) {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsEditor:
                throw new Exception("Can't play sound. Limit of " + _channels.Length + " channels exceeded!");
            default:
                return null;
        }
    }
        
    /// <summary>
    /// Tenta tocar o som a partir de um canal disponível. Lançará uma exceção caso tenha excedido o limite de canais no editor.
    /// <para>Não está documentado por não ser para ser chamado diretamente neste componente base.</para>
    /// </summary>
    /// <returns>O Player de áudio correspondente ao canal utilizado. Caso não tenha sucesso será retornado <code>null</code>.</returns>
    protected AudioSource PlayClip(AudioClip sound, bool loop, float volume) {
        var channel = GetFreeChannel();
        // A null channel means no free channel, and callers get null back too.
        if(channel == null) return null;
        PlayClip(channel, sound, loop, volume);
        return channel;
    }

    /// <summary>
    /// Executar o som em um channel.
    /// <para>Não está documentado por não ser para ser chamado diretamente neste componente base.</para>
    /// </summary>
    /// <returns>Não possui retorno.</returns>
    protected void PlayClip(AudioSource channel, AudioClip sound, bool loop, float volume) {
        channel.clip = sound;
        channel.loop = loop;
        // Volume is clamped to the 0 to 1 range, e.g. 1.5 plays at 1.
        channel.volume = Mathf.Clamp01(volume);
        channel.Play();
    }

    /// <summary>
    /// Verifica se o som está em execução
    /// <para>Não está documentado por não ser para ser chamado diretamente neste componente base.</para>
    /// </summary>
    /// <param name="sound">Som.</param>
    /// <returns>Retorna <code>true</code> ou <code>false</code></returns>
    protected bool IsClipPlaying(AudioClip sound) {
        var loop = -1;
        while(++loop < _channels.Length) {
            var audio = _channels[loop];
            if(audio.clip == sound) {
               return audio.isPlaying;
            }
        }
        return false;
    }

    /// <summary>
    /// Mute nivel de volume do player de som.
    /// </summary>
    /// <param name="state">Valor <code>true</code> para mute e <code>false</code> para retornar o volume.</param>
    public void SetMute(bool state) {
        // Setting the current state again does nothing, which is why Initialize flips the flag
        // first.
        if(state == _isMuted) return;
        _isMuted = state;
        var loop = -1;
        while(++loop < _channels.Length)
            _channels[loop].mute = _isMuted;
    }

    /// <summary>
    /// Troca o valor do mute, ou seja, caso esteja mutado será desmutado e vice-versa.
    /// </summary>
    public void ToggleMute() {
        SetMute(!_isMuted);
    }
}
}
