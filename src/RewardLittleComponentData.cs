/*
 * The reward shown by RewardLittleComponent, with its scale, text offset and whether the border
 * and texts are visible.
 */
using UnityEngine;
using RalvoNo;
using DorviLor;
public sealed class RewardLittleComponentData : AbstractComponentData
{
	public Reward Reward;
	public float Scale = 1;
	public Vector2 TextPosition = Vector2.zero;
	public bool Border = true;
	public bool TextEnable = true;
}
