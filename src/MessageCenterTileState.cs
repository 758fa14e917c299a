/*
 * The tile's inbox message and the callback it is claimed through.
 */
using System;
using HoneyBeeNetworkSDK;

public class MessageCenterTileState
{
	public InboxMessage gMessage;
	public Action<InboxMessage> callback;
}
