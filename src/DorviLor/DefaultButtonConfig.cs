namespace DorviLor {
using UnityEngine;

/// <summary>
/// Configuração padrão para os Buttons.
/// </summary>
public class DefaultButtonConfig : MonoBehaviour {
    /// <summary>
    /// Som do click.
    /// </summary>
    public AudioClip soundClick;
    /// <summary>
    /// Som do locked.
    /// </summary>
    public AudioClip soundLockedClick;
    /// <summary>
    /// Som do rollover.
    /// </summary>
    public AudioClip soundRollOver;
    /// <summary>
    /// Som do rollout.
    /// </summary>
    public AudioClip soundRollOut;
}
}
