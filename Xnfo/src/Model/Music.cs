/*
 * A music production with a scenemusic_id attribute, an optional "remix-of" element and a format.
 * It narrows category and compo to MusicCategory and MusicCompo the same way Graphic does, and
 * MusicCompo adds a cover image filename.
 */
using System.Xml.Serialization;

namespace Xnfo.Model
{
	public class Music : Production {
		[ XmlAttributeAttribute ] public int scenemusic_id;
		
		[ XmlElementAttribute( "remix-of" ) ]
		public RemixOf remix_of;
		
		public MusicFormat format;
		
		protected MusicCategory _category;
		protected MusicCompo _compo;
		
		/// <summary>
		/// The setter casts to MusicCategory, so any other Category subtype throws
		/// InvalidCastException.
		/// </summary>
		[ XmlElementAttribute( typeof( MusicCategory ) ) ]
		public override Category category { get { return _category; } set { _category = (MusicCategory)value; } }
		
		[ XmlElementAttribute( typeof( MusicCompo ) ) ]
		public override Compo compo { get { return _compo; } set { _compo = (MusicCompo)value; } }
	}

	public class MusicCompo : Compo {
		[ XnfoFilename( new string[] { "bmp", "dds", "dib", "jpg", "png", "tga" } ) ]
		public string cover;
	}

	public class MusicCategory : Category {
		[ XmlAttributeAttribute() ] public XnfoMusicCategory type;
	}
	
	public class MusicFormat : CustomEnum {
		[ XmlAttributeAttribute() ] public XnfoMusicFormat type;
	}
}
