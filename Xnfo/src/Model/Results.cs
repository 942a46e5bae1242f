/*
 * Party results: a list of compos, each with a category and ranked entries, where each Entry names
 * its xnfo file and archive as attributes.
 */
using System.Xml.Serialization;

namespace Xnfo.Model
{
	public class Results {
		public Party party;
		
		public string date;
		
		[ XmlArrayItemAttribute( "compo" ) ]
		public CompoResults[] compos;
	}
	
	public class CompoResults {
		public CompoCategory category;
		[ XmlArrayItemAttribute( "entry" ) ] public Entry[] entries;
	}
	
	public class Entry {
		[ XmlAttributeAttribute ]
		[ XnfoFilename ]
		public string xnfo;

		[ XmlAttributeAttribute ]
		[ XnfoFilename ]
		public string archive;

		/// <summary>
		/// rank and points are left at 0 when absent from the XML.
		/// </summary>
		public int rank;		
		public int points;
		
		public string name;

		public string notshown;
		public string disqualified;
		
		[ XmlArrayItemAttribute( "group", typeof( Group ) ) ]
		[ XmlArrayItemAttribute( "person", typeof( Person ) ) ]
		public Author[] authors;
	}
}
