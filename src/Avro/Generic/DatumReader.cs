using System;
using System.Text;
using Avro.IO;

namespace Avro.Generic
{
    /// <summary>
    /// Reader for generic data types.
    /// </summary>
    public interface DatumReader<T>
    {
        /// <summary>
        /// Gets the schema for the reader.
        /// </summary>
        Schema ReaderSchema { get; }

        /// <summary>
        /// Gets the schema for the writer.
        /// </summary>
        Schema WriterSchema { get; }

        /// <summary>
        /// Read an instance of type T.
        /// </summary>
        /// <param name="reuse">Object that can be 'recycled' or null.</param>
        /// <param name="decoder">The decoder for deserialization.</param>
        T Read(T reuse, Decoder decoder);
    }

}
