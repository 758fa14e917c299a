/*
 * Stat name, value and maximum shown by StatComponent; StatName starts as null.
 */
using RalvoNo;
using DorviLor;

public class StatComponentData :
	AbstractComponentData
{
	public string StatName;
	public int Stat = 122;
	public int MaxStat = 1123;
}
