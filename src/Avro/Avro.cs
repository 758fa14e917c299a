/*
 * Declares an internal parameterless delegate that produces a value of type T.
 */
using Avro.Generic;
using Avro.IO;
using Avro.Specific;

namespace Avro
{
	internal delegate T Function<T>();
}
