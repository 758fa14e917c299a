/*
 * Parameterless factory delegate that produces a value of type T.
 */
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Utilities
{
	internal delegate T Creator<T>();
}
