/*
 * Non-generic list view that exposes the wrapped list as a plain object.
 */
using Newtonsoft.Json.Utilities;
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
	internal interface IWrappedList : ICollection, IEnumerable, IList
	{
		object UnderlyingList { get; }
	}
}
