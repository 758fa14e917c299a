namespace Avro.Generic
{
    /// <summary>
    /// A single method for reading a T, paired with Writer&lt;T&gt;.
    /// </summary>
    public delegate T Reader<T>();

	/// <summary>
	/// A single method for writing a T.
	/// </summary>
	public delegate void Writer<T>(T t);
	
}
