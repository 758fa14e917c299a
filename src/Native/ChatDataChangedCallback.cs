/*
 * Callback that receives a chat key and the message that changed.
 */
namespace Native {
	public delegate void ChatDataChangedCallback(string chatKey, ChatMessage chatMessage);
}
