/*
 * Adds an XmlWriter helper that writes any value as one named attribute.
 */
using System.Xml;

namespace TALDEZA.TaldeTro.Configuration
{
	static class WriterExtensions
	{
		static void WriteAttributeObject(this XmlWriter xw, string name, object value)
		{
			xw.WriteStartAttribute(name);
			xw.WriteValue(value);
			xw.WriteEndAttribute();
		}
	}
}
