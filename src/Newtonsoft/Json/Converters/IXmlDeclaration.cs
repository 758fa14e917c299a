using System;
#if !(NET20 || NET35 || SILVERLIGHT || PORTABLE40 || PORTABLE)

namespace Newtonsoft.Json.Converters
{
	internal interface IXmlDeclaration : IXmlNode
	{
		string Version { get; }
		string Encoding { get; set; }
		string Standalone { get; set; }
	}
}
#endif
