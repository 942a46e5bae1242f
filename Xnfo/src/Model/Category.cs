/*
 * Enum-like XML elements: the element text becomes name, which ToString returns, and DemoCategory
 * adds a type attribute.
 */
using System.Xml.Serialization;

namespace Xnfo.Model
{
	public class CustomEnum {
		[ XmlTextAttribute() ] public string name;

		public override string ToString() { return name; }
	}

	public class Category : CustomEnum {
		public Category() { }
		public Category( string category ) { name = category; }
	}

	public class DemoCategory : Category {
		[ XmlAttributeAttribute() ] public XnfoDemoCategory type;
	}
}
