/*
 * Declares an empty class with no members or behaviour.
 */
using UnityEngine;
using Native;

public class MarketShopScreenScroll
{
}
