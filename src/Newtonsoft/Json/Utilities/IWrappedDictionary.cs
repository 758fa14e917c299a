/*
 * Non-generic dictionary view that also exposes the dictionary object it wraps.
 */
using Newtonsoft.Json.Utilities;
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
	internal interface IWrappedDictionary : ICollection, IEnumerable, IDictionary
	{
		object UnderlyingDictionary { get; }
	}
}
