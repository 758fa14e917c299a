/*
 * Holds the resurrection cost, cards, yes and no callbacks, and the callback chosen on closing.
 */
using System;
using DorviLor;
using UnityEngine;

public class ResurrectionScreenState {
    public int resurrectionCost;
    public System.Action actionYes;
    public System.Action actionNo;
    public UserCard[] playerCards;
    public System.Action finalAction;
}
