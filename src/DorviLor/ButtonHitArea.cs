namespace DorviLor {
using UnityEngine;

/// <summary>
/// Área clicável de um Button.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class ButtonHitArea : MonoBehaviour {
    /// <summary>
    /// Referência para o Button onde o <see cref="ButtonHitArea">ButtonHitArea</see> está contido.
    /// </summary>
    public ButtonBase button;
}
}
