#if !(NET20 || NET35 || SILVERLIGHT || PORTABLE40 || PORTABLE)

namespace Newtonsoft.Json.Converters
{
	internal interface IXmlElement : IXmlNode
	{
		void SetAttributeNode(IXmlNode attribute);
		string GetPrefixOfNamespace(string namespaceURI);
	}
}
#endif
