using UnityEngine;

public class GameConstants {
	/// <summary>
	/// Event names compared as strings; renaming breaks listeners.
	/// </summary>
	public const string ACTION_HITTING = "ACTION_HITTING"; //cuando acierta el ataque
	public const string EFFECT_HITTING = "EFFECT_HITTING"; //cuando el efecto del ataque acierta, hay que comprobarlo porque hay ataques que no tienen efecto
}
