namespace DorviLor {
using System;
using UnityEngine;

/// <summary>
/// Agrupa uma música com Sections e Loop, tocando a music em 2 partes, na primeira sem loop e com o loop. Possui outras funcionalidades como Fade in e Fade out.
/// </summary>
public class MusicSetting : MonoBehaviour {
    public bool doFadeIn;
    public AudioClip intro, loop;
    /// <summary>
    /// Set to false to let the new music start while the previous one keeps playing.
    /// </summary>
    public bool stopPrevious = true;
    public float volume = 1;
    public bool doFadeOut = true;
    public float fadeInDurationSec = 1;
    public float fadeOutDurationSec = 1;

    internal Data CreateData() {
        return new Data {
            stopPrevious = this.stopPrevious,
            volume = this.volume,
            doFadeIn = this.doFadeIn,
            doFadeOut = this.doFadeOut,
            fadeInDuration = TimeSpan.FromSeconds(fadeInDurationSec),
            fadeOutDuration = TimeSpan.FromSeconds(fadeOutDurationSec),
            intro = this.intro,
            loop = this.loop
        };
    }

    /// <summary>
    /// A snapshot taken at ChangeMusic; later edits to the setting do not reach music already
    /// playing.
    /// </summary>
    internal class Data {
        public bool doFadeIn;
        public TimeSpan fadeInDuration;
        public TimeSpan fadeOutDuration;
        public AudioClip intro;
        public AudioClip loop;
        public bool stopPrevious = true;
        public float volume = 1;
        public bool doFadeOut = true;
    }
}
}
