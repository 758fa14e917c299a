/*
 * Test class for the event checkpoint rewards screen; it declares no members.
 */
using NUnit.Framework;
using Net;

using IxvoDex.Commons;
using IxvoDex.Tests;

using DorviLor;

public class EventCheckpointRewardsScreenTest {
    
}
