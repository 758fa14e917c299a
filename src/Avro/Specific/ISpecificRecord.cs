namespace Avro.Specific
{
    /// <summary>
    /// Interface for specific Avro records.
    /// Records have get and put methods based on ordinal indices of their fields.
    /// </summary>
    public interface ISpecificRecord
    {
        /// <summary>
        /// Gets the schema for the data.
        /// </summary>
        Schema Schema { get; }

        /// <summary>
        /// Returns the value of the field given its ordinal position.
        /// </summary>
        /// <param name="fieldPos">The ordinal index of the field to be retrieved.</param>
        object Get(int fieldPos);

        /// <summary>
        /// Sets the value of the field given its ordinal position.
        /// </summary>
        /// <param name="fieldPos">The ordinal index of the field.</param>
        /// <param name="fieldValue">The value to be set.</param>
        void Put(int fieldPos, object fieldValue);
    }
}
