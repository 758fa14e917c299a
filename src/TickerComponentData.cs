/*
 * Settings that SetTexts fills for TickerComponent. Texts stays null until SetTexts runs.
 */
using System.Collections.Generic;

public class TickerComponentData : RalvoNo.AbstractComponentData
{
	#region Public fields

	public List<string> Texts;
	public float Velocity = 10;
	public float LabelsSize = 1;
	public bool UpperCase = true;
	public Fonts Font = Fonts.Aller;

	#endregion
}
