/*
 * PostOpenBooster's copy of its input. openBoosterScreen and shopScreen are used when leaving and
 * when summoning again.
 */
using System;
using System.Collections.Generic;
using Commons;
using Facebook.MiniJSON;
using UnityEngine;
using DorviLor;

public class PostOpenBoosterState
{
	public List<UserCard> cards;
	public Action<Color, TimeSpan> changeBackColor;
	public Product product;
	public ShopScreen shopScreen;
	public OpenBoosterAnimationScreen openBoosterScreen;
}
