/*
 * Declares an empty class with no members or behaviour.
 */
using UnityEngine;
using DorviLor;
using Native;

public class ShopBoosterConfirmationPopup
{}
