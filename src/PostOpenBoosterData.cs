/*
 * Carries the cards, product, both screens and the tint delegate from the animation screen to
 * PostOpenBooster.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;


public class PostOpenBoosterData
{
	public List<UserCard> cards;
	public Action<Color, TimeSpan> changeBackColor;
	public Product product;
	public ShopScreen shopScreen;
	public OpenBoosterAnimationScreen openBoosterScreen;
}
