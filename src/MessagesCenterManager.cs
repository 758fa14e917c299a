/*
 * Singleton that holds the player's inbox. UpdateInbox rebuilds the list from a shared object, and
 * the read-marking methods pack messages into a new shared object for one remote call.
 * InboxMessages returns the live list rather than a copy, so an UpdateInbox during enumeration
 * changes what callers are iterating.
 */
using System.Collections.Generic;
using Net;

public sealed class MessagesCenterManager : AbstractAPI {

	private readonly List<InboxMessage> _inboxMessages = new List<InboxMessage>();

	private MessagesCenterManager() {
	}

	private static readonly MessagesCenterManager instance = new MessagesCenterManager();

	public static MessagesCenterManager Instance {
		get { return instance; }
	}

	public int InboxMessagesCount {
		get { return _inboxMessages.Count; }
	}

	public IEnumerable<InboxMessage> InboxMessages {
		get { return _inboxMessages; }
	}

	public bool HasMessages() {
		return _inboxMessages.Count > 0;
	}

	public void UpdateInbox(SharedObject inventorySO) {
		// Clearing first makes the inbox mirror only the latest data, so entries are never merged
		// across updates.
		_inboxMessages.Clear();
		var inboxSO = inventorySO.ObjectVar.getSerializedSharedObject("usrusi");
		
		foreach (ObjectVar message in inboxSO.Items) {
			_inboxMessages.Add(new InboxMessage(message));
		}
	}
	
	public void MarkMessageAsRead (InboxMessage message, System.Action callback) {
		MarkMessagesAsRead(new List<InboxMessage>() { message }, callback);
	}

	public void MarkAllMessagesAsRead (System.Action callback) {
		// Passes the live list, so every message currently held goes in one call. An empty inbox
		// still issues the request, with an empty payload.
		MarkMessagesAsRead(_inboxMessages, callback);
	}

	private void MarkMessagesAsRead (List<InboxMessage> messages, System.Action callback) {
		var sharedObject = new SharedObject();
		
		messages.ForEach(message =>
		{
			sharedObject.addItem(message);
        });
		
		// Responses and failures go to the shared generic handlers, and the caller's callback is
		// forwarded with them. The local list is not changed here, so marked messages stay until
		// the next UpdateInbox.
		ServiceProvider.Instance.getRemoteService().AllowDataVersionUpdate(false).Call(
			sharedObject,
			"mumsrs",
			GenericEmptyResponse,
			GenericNetworkProblemsHandler,
			callback
		);
	}
}
