/*
 * Base class of the four production kinds, holding the fields they share; Demo adds a remix,
 * soundtrack, version, screenshots and runs. The base category and compo are ignored by XML,
 * return null and discard sets. Each subclass therefore overrides them with its own backing field
 * and element type.
 */
using System;
using System.Xml.Serialization;

namespace Xnfo.Model
{
	public class Production {
		public string name;
		
		/// <summary>
		/// On reading, each array item becomes a Group or Person according to its element name; on
		/// writing, the element name is chosen from the runtime type.
		/// </summary>
		[ XmlArrayItemAttribute( "group", typeof( Group ) ) ]
		[ XmlArrayItemAttribute( "person", typeof( Person ) ) ]
		public Author[] authors;
		public Release release;
		
		[ XmlArrayItemAttribute( "configuration" ) ]
		public Support[] support;

		[ XmlArrayItemAttribute( "person" ) ]
		public Credit[] credits;

		[ XmlArrayItemAttribute( "group", typeof( Group ) ) ]
		[ XmlArrayItemAttribute( "person", typeof( Person ) ) ]
		public Author[] greetings;

		[ XmlArrayItemAttribute( "message" ) ]
		public TextMessage[] messages;

		[ XnfoUrl() ]
		public string autoupdate;
		
		public Archive archive;

		[ XmlIgnoreAttribute ]
		public virtual Category category { get { return null; } set {} }
		[ XmlIgnoreAttribute ]
		public virtual Compo compo { get { return null; } set {} }
	}

	public class Demo : Production {
		[ XmlAttributeAttribute ] public int pouet_id;

		[ XmlElementAttribute( "remix-of" ) ]
		public RemixOf remix_of;

		public Soundtrack soundtrack;
		public Version version;
		
		[ XmlArrayItemAttribute( "screenshot" ) ]
		public Screenshot[] screenshots;

		[ XmlArrayItemAttribute( "run" ) ]
		public Run[] runs;
		
		protected DemoCategory _category;
		protected Compo _compo;

		/// <summary>
		/// The setter casts to DemoCategory, so any other Category subtype throws
		/// InvalidCastException. Demo's compo, by contrast, accepts any Compo.
		/// </summary>
		[ XmlElementAttribute( typeof( DemoCategory ) ) ]
		public override Category category { get { return _category; } set { _category = (DemoCategory)value; } }

		[ XmlElementAttribute( typeof( Compo ) ) ]
		public override Compo compo { get { return _compo; } set { _compo = value; } }
	}
}
