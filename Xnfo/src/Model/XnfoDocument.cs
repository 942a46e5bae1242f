/*
 * The root "xnfo" element carries version, mode and author attributes plus one slot for each
 * content kind. Formatter reads only demo, graphic, music and video, in that order.
 */
using System.Xml.Serialization;

namespace Xnfo.Model
{
	[XmlRootAttribute( "xnfo" )]
	public class XnfoDocument {
		[ XmlAttributeAttribute() ] public float standard;
		[ XmlAttributeAttribute() ] public int version;
		[ XmlAttributeAttribute() ] public XnfoDocumentMode mode;
		
		[ XnfoEmail ]
		[ XmlAttributeAttribute() ]
		public string author;

		public Demo demo;
		public Graphic graphic;
		public Music music;
		public Video video;
		public Demoshow demoshow;
		public Results results;
	}
	
}
