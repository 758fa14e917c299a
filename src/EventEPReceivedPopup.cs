/*
 * Declares EventEPReceivedPopup, a class with no members.
 */
using DorviLor;
using IxvoDex.Commons;
using UnityEngine;

public class EventEPReceivedPopup
{
}
