/*
 * Masks bytes with a repeating key on their way to or from another stream; since XOR undoes
 * itself, bytes written through one instance read back unchanged through another with the same key
 * from the same start. _position, advanced by each read or write, selects the key byte, so seeking
 * is refused.
 */
using System;
using System.IO;

namespace Memory
{
    /// <summary>
    /// Passes bytes to and from the inner stream XORed with key[position % key.Length], counting
    /// the position from its own start. The inner stream is left open.
    /// </summary>
    public class XorStream : Stream
    {
        private readonly Stream _inner;
        private readonly byte[] _key;
        private long _position;

        /// <summary>
        /// The key must be non-empty: its index is the position modulo its length.
        /// </summary>
        public XorStream(Stream inner, byte[] key) {
            _inner = inner;
            _key = key;
        }

        public override bool CanRead { get { return _inner.CanRead; } }
        public override bool CanWrite { get { return _inner.CanWrite; } }
        public override bool CanSeek { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { return _position; } set { throw new NotSupportedException(); } }

        public override int Read(byte[] buffer, int offset, int count) {
            int read = _inner.Read(buffer, offset, count);
            for (int i = 0; i < read; i++) {
                // With a 4-byte key, after 6 bytes the next byte uses key[2].
                buffer[offset + i] ^= _key[(_position + i) % _key.Length];
            }
            _position += read;
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count) {
            // Masks a copy, so the caller's buffer is left as given.
            var data = new byte[count];
            for (int i = 0; i < count; i++) {
                data[i] = (byte)(buffer[offset + i] ^ _key[(_position + i) % _key.Length]);
            }
            _inner.Write(data, 0, count);
            _position += count;
        }

        public override void Flush() {
            _inner.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException();
        }

        public override void SetLength(long value) {
            throw new NotSupportedException();
        }
    }
}
