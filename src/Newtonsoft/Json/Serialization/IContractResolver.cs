using System;

namespace Newtonsoft.Json.Serialization
{
	/// <summary>
	/// Used by <see cref="T:JsonSerializer"/> to resolves a <see cref="T:JsonContract"/> for a given <see cref="T:System.Type"/>.
	/// </summary>
	public interface IContractResolver
	{
		/// <summary>
		/// Resolves the contract for a given type.
		/// </summary>
		/// <param name="type">The type to resolve a contract for.</param>
		/// <returns>The contract for a given type.</returns>
		/// <example>
		/// The following example uses the <see cref="T:DefaultContractResolver"/> to resolve the <see cref="T:JsonContract"/> of a type. It is then possible to read and set any of the contracts properties using the returned contract.
		/// <code>
		/// IContractResolver resolver = new DefaultContractResolver();
		/// ArrayContract contract = (ArrayContract)resolver.ResolveContract(typeof(List&lt;string&gt;));
		/// 
		/// Console.WriteLine("List&lt;string&gt; CreatedType: " + contract.CreatedType);
		/// Console.WriteLine("List&lt;string&gt; IsReadOnlyOrFixedSize: " + contract.IsReadOnlyOrFixedSize);
		/// Console.WriteLine("List&lt;string&gt; StringCharType: " + contract.StringCharType);
		/// 
		/// // List&lt;string&gt; CreatedType: System.Collections.Generic.List`1[System.String]
		/// // List&lt;string&gt; IsReadOnlyOrFixedSize: False
		/// // List&lt;string&gt; StringCharType: null
		/// </code>
		/// </example>
		JsonContract ResolveContract(Type type);
	}
}
