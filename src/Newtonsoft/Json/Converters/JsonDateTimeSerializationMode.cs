namespace Newtonsoft.Json.Converters
{
	/// <summary>
	/// Specifies the state of the <see cref="T:JsonWriter"/>.
	/// </summary>
	public enum JsonDateTimeSerializationMode
	{
		/// <summary>
		/// The local time converted to UTC.
		/// </summary>
		Local,
		/// <summary>
		/// The date time value is converted to UTC.
		/// </summary>
		Utc,
		/// <summary>
		/// The date time value is not converted.
		/// </summary>
		Unspecified,
		/// <summary>
		/// The date time value is converted to UTC if it is local time, otherwise no conversion occurs.
		/// </summary>
		RoundtripKind
	}
}
