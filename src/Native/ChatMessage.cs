/*
 * Immutable chat entry built in one of two shapes: a read marker carrying only ReadBy, or a
 * message with Author and Message. The fields a shape leaves out stay null.
 */
using System.Text;

namespace Native
{
    public sealed class ChatMessage {
        public ChatMessage(string _readByMark) {
            ReadBy = _readByMark;
        }

        public ChatMessage(string _author, string _message) {
            Author = _author;
            Message = _message;
        }

        public string Author { get; private set; }

        public string Message { get; private set; }

        public string ReadBy { get; private set; }

        /// <summary>
        /// Null parts append nothing, so a read marker prints as author: [], Message: [], ReadBy:
        /// [mark].
        /// </summary>
        public override string ToString() {
            var builder = new StringBuilder();
            builder.Append("author: [")
                .Append(Author)
                .Append("], Message: [")
                .Append(Message)
                .Append("], ReadBy: [")
                .Append(ReadBy)
                .Append("]");

            return builder.ToString();
        }
    }
}
