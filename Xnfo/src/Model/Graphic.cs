/*
 * Graphic narrows the inherited category and compo to GraphicCategory and GraphicCompo, so the
 * serializer reads and writes those types. GraphicCompo adds steps and a wireframe image filename
 * to the shared Compo fields.
 */
using System.Xml.Serialization;
namespace Xnfo.Model
{
	public class Graphic : Production {
		protected GraphicCategory _category;
		protected GraphicCompo _compo;

		/// <summary>
		/// The setter casts, so assigning a Category that isn't a GraphicCategory throws
		/// InvalidCastException; null passes through.
		/// </summary>
		[ XmlElementAttribute( typeof( GraphicCategory ) ) ]
		public override Category category { get { return _category; } set { _category = (GraphicCategory)value; } }

		[ XmlElementAttribute( typeof( GraphicCompo ) ) ]
		public override Compo compo { get { return _compo; } set { _compo = (GraphicCompo)value; } }
	}

	public class GraphicCategory : Category {
		[ XmlAttributeAttribute() ] public XnfoGraphicCategory type;
	}

	/// <summary>
	/// Compo data shared by all production kinds: a category, messages serialized as "message"
	/// elements and a run command.
	/// </summary>
	public class Compo {
		public CompoCategory category;
		
		[ XmlArrayItemAttribute( "message" ) ] public TextMessage[] messages;
		public Run run;
	}

	public class GraphicCompo : Compo {
		[ XmlArrayItemAttribute( "step" ) ] public Step[] steps;
		[ XnfoFilename( new string[] { "bmp", "dds", "dib", "jpg", "png", "tga" } ) ]
		public string wireframe;
	}

	public class Step {
		[ XmlAttributeAttribute() ] public string desc;
		
		[ XmlTextAttribute ]
		[ XnfoFilename( new string[] { "bmp", "dds", "dib", "jpg", "png", "tga" } ) ]
		public string file;
	}
}
