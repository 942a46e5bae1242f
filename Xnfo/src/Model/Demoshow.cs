/*
 * A titled list of shown entries, each serialized as a "production" element.
 */
using System.Xml.Serialization;

namespace Xnfo.Model
{
	public class Demoshow {
		[ XmlAttributeAttribute ] public string title;
		[ XmlArrayItemAttribute( "production" ) ] public Entry[] list;
	}
}
