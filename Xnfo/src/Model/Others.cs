/*
 * Small XML-mapped value types shared across productions: authors, parties, releases, credits,
 * messages, versions, run commands and screenshots. Fields marked XmlAttribute become attributes,
 * XmlText fields become the element text, and the remaining public fields become child elements.
 */
using System;
using System.Xml.Serialization;

namespace Xnfo.Model
{
	public class RemixOf {
		[ XmlAttributeAttribute() ]
		public int pouet_id;

		[ XnfoUrl ]
		public string url;

		[ XnfoFilename ]
		public string file;
	}

	/// <summary>
	/// ToString returns name, which is what Formatter prints for each author.
	/// </summary>
	public class Author {
		[ XmlTextAttribute() ] public string name;
		[ XmlAttributeAttribute() ] public int pouet_id;
		[ XmlAttributeAttribute() ] public int ojuice_id;

		public override string ToString() { return name; }
	}

	public class Party {
		[ XnfoUrl ]
		[ XmlAttributeAttribute() ]
		public string url;
		
		[ XmlTextAttribute() ]
		public string name;
	}

	public class Release {
		public Party party;
		public string date;
		public int rank;
	}

	public class Archive {
		[ XnfoFilename ] public string file;
		[ XnfoUrl      ] public string url;
	}

	/// <summary>
	/// These subclasses add nothing; their runtime type selects the "group" or "person" element
	/// name in the arrays declared on Production and Entry.
	/// </summary>
	public class Group : Author {}
	public class Person : Author {}

	public class Credit {
		[ XmlAttributeAttribute() ] public string name;

		[ XmlAttributeAttribute()
		, XnfoEmail()
		] public string email;

		[ XmlTextAttribute() ] public string work;
	}

	public class Message {}
	
	public class TextMessage : Message {
		[ XmlAttributeAttribute() ] public string from;
		[ XmlAttributeAttribute() ] public string to;
		[ XmlTextAttribute() ] public string text;
	}

	public class Version {
		public string preview;
		public int major;
		public int minor;
		public int build;
	}

	public class Run {
		[ XmlAttributeAttribute() ] public XnfoPlatform platform;
		[ XmlAttributeAttribute() ] public string config;
		[ XmlTextAttribute() ] public string command;

		/// <summary>
		/// An alias of platform, so both attributes are written. When both are read, the later one
		/// wins because they set the same field.
		/// </summary>
		[ XmlAttributeAttribute() ] public XnfoPlatform plateform { get { return platform; } set { platform = value; } }
	}

	public class Screenshot {
		[ XmlAttributeAttribute() ] public string desc;

		[ XmlTextAttribute ]
		[ XnfoFilename( new string[] { "bmp", "dds", "dib", "jpg", "png", "tga" } ) ]
		public string file;
	}

	public class CompoCategory : CustomEnum {
		/// <summary>
		/// Unlike the other CustomEnum subclasses, type here is free text rather than an enum.
		/// </summary>
		[ XmlAttributeAttribute ] public string type;
	}
}
