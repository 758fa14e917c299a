using System.Xml.Schema;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Schema
{
	/// <summary>
	/// Represents the callback method that will handle Json schema validation events and the <see cref="T:JsonValidatingReader"/>.
	/// </summary>
	public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
