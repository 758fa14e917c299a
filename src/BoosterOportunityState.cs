/*
 * Booster prompt state; goShop is set only by the shop button.
 */
using UnityEngine;

public class BoosterOportunityState
{
	public bool goShop;
}
