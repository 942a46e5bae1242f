/*
 * A supported configuration made of a platform, an API and recommended text. Platform and Api keep
 * the name as text and an enum type attribute.
 */
namespace Xnfo.Model
{
	public class Support {
		public Platform platform;
		public Api api;
		public string recommended;

		/// <summary>
		/// An alias of platform, serialized as a second element that sets the same field.
		/// </summary>
		public Platform plateform { get { return platform; } set { platform = value; } }
	}

	public class Platform : CustomEnum {
		[ System.Xml.Serialization.XmlAttributeAttribute() ] public XnfoPlatform type;
	}

	public class Api : CustomEnum {
		[ System.Xml.Serialization.XmlAttributeAttribute() ] public XnfoApi type;
	}
}
