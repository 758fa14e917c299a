using System.Text;
using Avro.IO;

namespace Avro.Generic
{
	/// <summary>
	///  Writes objects for the generic API
	/// </summary>
	public interface DatumWriter<T>
    {
		/// <summary>
		/// Return the schema.
		/// </summary>
		Schema Schema { get; }

		/// <summary>
		///  Write the data.
		/// </summary>
		/// <param name="datum">The object to write.</param>
		/// <param name="encoder">The encoder</param>
		void Write(T datum, Encoder encoder);
	}
}
