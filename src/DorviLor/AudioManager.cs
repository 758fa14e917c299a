namespace DorviLor {
using UnityEngine;

/// <summary>
/// Gerenciador de Audio para tocar sons de acordo com uma quantidade de channels fixa e setadas no prefab.
/// </summary>
public class AudioManager : ChannelsManager {

     /// <summary>
     /// Toca um som.
     /// </summary>
     /// <param name="sound">Som a ser executado.</param>
     public void Play(AudioClip sound) {
         Play(sound, false);
     }
     /// <summary>
     /// Toca um som.
     /// </summary>
     /// <param name="sound">Som a ser executado.</param>
     /// <param name="volume">Volume do som <code>(float)</code> de 0 a 1.</param>
     public void Play(AudioClip sound, float volume) {
         Play(sound, false, volume);
     }

     /// <summary>
     /// Controla a execução em looping.
     /// </summary>
     /// <param name="sound">Som a ser executado.</param>
     /// <param name="loop">Informa se o som é para executar em loop ou não.</param>
     public void Play(AudioClip sound, bool loop) {
         Play(sound, loop, 1);
     }

     /// <summary>
     /// Controla a execução em looping.
     /// </summary>
     /// <param name="sound">Som a ser executado.</param>
     /// <param name="loop">Informa se o som é para executar em loop ou não.</param>
     /// <param name="volume">Volume do som <code>(float)</code> de 0 a 1.</param>
     public void Play(AudioClip sound, bool loop, float volume) {
         // The channel used is discarded here, so a looping sound started this way can only be
         // ended through Stop(clip) or StopAll.
         PlayClip(sound, loop, volume);
     }


     /// <summary>
     /// Para a execução de todos os sons.
     /// </summary>
     public void StopAll() {
         int loop = -1;
         while(++loop < _channels.Length) _channels[loop].Stop();
     }

     /// <summary>
     /// Para a execução do som informado.
     /// </summary>
     /// <param name="sound">Som.</param>
     public void Stop(AudioClip sound) {
         int loop = -1;
         while(++loop < _channels.Length) {
             var audio = _channels[loop];
             // Every channel holding this clip is stopped, not only the first one found.
             if(audio.clip == sound) {
                 if(audio.isPlaying) {
                     audio.Stop();
                 }
             }
         }
     }
     
     /// <summary>
     /// Checa se o som está em execução
     /// </summary>
     /// <param name="sound">Som.</param>
     public bool IsPlaying(AudioClip sound) {
         // Only the first channel holding the clip is checked, so a second copy playing elsewhere
         // can go unseen.
         return IsClipPlaying(sound);
     }
}
}
