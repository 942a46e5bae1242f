/*
 * A video production with a format, a soundtrack and screenshots; its category is fixed and its
 * compo is a plain Compo.
 */
using System.Xml.Serialization;

namespace Xnfo.Model
{
	public class Video : Production {
		public VideoFormat format;
		public Soundtrack soundtrack;
		
		[ XmlArrayItemAttribute( "screenshot" ) ]
		public Screenshot[] screenshots;
		protected Compo _compo;
		
		/// <summary>
		/// Only the getter is overridden, so sets go to Production's empty setter and are
		/// discarded. Every Video reports a Category named "video".
		/// </summary>
		public override Category category { get { return _category; } }
		
		[ XmlElementAttribute( typeof( Compo ) ) ]
		public override Compo compo { get { return _compo; } set { _compo = value; } }
		
		protected Category _category = new Category( "video" );
	}

	public class VideoFormat : CustomEnum {
		[ XmlAttributeAttribute() ] public XnfoVideoFormat type;
	}
}
