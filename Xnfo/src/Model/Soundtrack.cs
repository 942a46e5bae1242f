/*
 * A soundtrack link: the URL as element text plus a scenemusic_id attribute.
 */
using System.Xml.Serialization;

namespace Xnfo.Model
{
	public class Soundtrack {
		[ XmlAttributeAttribute() ] public int scenemusic_id;
		
		[ XnfoUrl ]
		[ XmlTextAttribute() ]
		public string url;
	}
}
