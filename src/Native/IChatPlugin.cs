/*
 * Native chat bridge: connects for a list of challenges with a change callback, reads messages and
 * unread counts per challenge, writes to a chat key, and marks a challenge's chat as opened.
 */
using System.Collections.Generic;
using Bean;

namespace Native {
	public interface IChatPlugin {
		void Connect(List<ChallengeMessage> challenges, ChatDataChangedCallback chatDataChangedCallback);
		void Disconnect();
		int GetUnreadMessageCount(ChallengeMessage challenge);
		List<ChatMessage> GetMessages(ChallengeMessage challenge);
		void WriteMessage(string chatKey, string message);
		void ChatMessageOpened(ChallengeMessage challenge);
	}
}
