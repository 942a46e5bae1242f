/*
 * Reads and writes XnfoDocument XML with XmlSerializer, from a .xnfo file, from the .xnfo entries
 * of a zip or from any stream. All reading goes through FromStream, which clears and then fills
 * this instance's lists of elements and attributes the model doesn't recognise. TrashedElements
 * and TrashedAttributes therefore report only the latest parse. Store writes indented XML.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using ICSharpCode.SharpZipLib.Zip;

using Xnfo.Model;

namespace Xnfo {
	public class Loader
	{
		protected ArrayList _unknown_elms = new ArrayList();
		protected ArrayList _unknown_atts = new ArrayList();

		public Loader()
		{
		}

		/// <summary>
		/// The encoder is created without a byte order mark. The writer is closed before the file
		/// stream so its buffered output is flushed first.
		/// </summary>
		public static void Store( string filename, XnfoDocument xnfo )
		{
			Stream str = new FileStream( filename, FileMode.Create );
			
			System.Xml.XmlTextWriter wrt = new System.Xml.XmlTextWriter( str, new System.Text.UTF8Encoding() );
			wrt.Formatting = System.Xml.Formatting.Indented;

			XmlSerializer ser = new XmlSerializer( typeof( Xnfo.Model.XnfoDocument ) );
			ser.Serialize( wrt, xnfo );
			wrt.Close();
			str.Close();
		}
		
		/// <summary>
		/// Dispatch is by case-sensitive extension, so any other name, such as "a.XNFO", yields
		/// null.
		/// </summary>
		public XnfoDocument FromFile( string filename ) {
			if ( filename.EndsWith( ".xnfo" ) ) {
				return FromXnfoFile( filename );
			}
			
			if ( filename.EndsWith( ".zip" ) ) {
				return FromZipFile( filename );
			}
			
			return null;
		}

		public XnfoDocument FromXnfoFile( string filename ) {
			Stream str = null;

			// Only a missing file is wrapped in XnfoException; other open errors propagate
			// unchanged.
			try {
				str = new FileStream( filename, FileMode.Open, FileAccess.Read );
			} catch ( FileNotFoundException e ) {
				throw new Xnfo.Model.XnfoException( "Xnfo file not found : ", e );
			}

			try {
				return FromStream( str );
			} finally {
				str.Close();
			}
		}

		public XnfoDocument FromZipFile( string filename ) {
			XnfoDocument result = null;
			
			using ( ZipFile z = new ICSharpCode.SharpZipLib.Zip.ZipFile( filename ) ) {
				// Each entry ending in .xnfo, in any case, is parsed and replaces the previous
				// result, so the last one in archive order is returned. A parse failure in any of
				// them aborts with XnfoException.
				foreach ( ZipEntry ze in z ) {
					if ( Regex.IsMatch( ze.Name, "\\.xnfo$", RegexOptions.IgnoreCase ) ) {
						try {
							Stream str = z.GetInputStream( ze );
							result = FromStream( str );
							str.Close();
						} catch ( Exception e ) {
							throw new Xnfo.Model.XnfoException( "Invalid Xnfo Entry : " + ze.Name + " in Archive : " + filename, e );
						}
					}
				}
			}
			
			// Also thrown when deserialization produced null.
			if ( result == null ) {
				throw new Xnfo.Model.XnfoException( "No Xnfo file detected in archive : " + filename );
			}

			return result;
		}
			
		public XnfoDocument FromStream( Stream stream ) {
			_unknown_atts.Clear();
			_unknown_elms.Clear();

			XmlSerializer s = new XmlSerializer( typeof( XnfoDocument ) );
			s.UnknownElement += new XmlElementEventHandler( OnUnknownElement );
			s.UnknownAttribute += new XmlAttributeEventHandler( OnUnknownAttribute );

			System.Xml.XmlTextReader r = new System.Xml.XmlTextReader( stream );
			// With no resolver, the reader fetches no external resources referenced by the
			// document.
			r.XmlResolver = null;
			
			return s.Deserialize( r ) as XnfoDocument;
		}

		protected void OnUnknownElement( object sender, XmlElementEventArgs e ) {
			_unknown_elms.Add( e );
		}

		protected void OnUnknownAttribute( object sender, XmlAttributeEventArgs e ) {
			_unknown_atts.Add( e );
		}

		/// <summary>
		/// Returns null rather than an empty array when the last parse met no unknown elements;
		/// TrashedAttributes behaves the same way.
		/// </summary>
		public XmlElementEventArgs[] TrashedElements {
			get {
				if ( _unknown_elms.Count == 0 ) return null;
				return (XmlElementEventArgs[])_unknown_elms.ToArray( typeof( XmlElementEventArgs ) );
			}
		}

		public XmlAttributeEventArgs[] TrashedAttributes {
			get {
				if ( _unknown_atts.Count == 0 ) return null;
				return (XmlAttributeEventArgs[])_unknown_atts.ToArray( typeof( XmlAttributeEventArgs ) );
			}
		}

		/// <summary>
		/// Writes a sample document with one demo by two groups to filename plus ".xml".
		/// </summary>
		public static void StoreTest( string filename ) {
			XnfoDocument d = new XnfoDocument();
			d.standard = 1f;
			d.version = 1;
			d.mode = XnfoDocumentMode.complete;
			d.author = "author(at)site(dot)example";

			Demo demo = new Demo();
			demo.name = "Rate Away";
			demo.authors = new Xnfo.Model.Group[ 2 ];
			Xnfo.Model.Group group_pipi = new Xnfo.Model.Group();
			group_pipi.name = "Pipidemic";
			demo.authors[ 0 ] = group_pipi;
			Xnfo.Model.Group epidemic = new Xnfo.Model.Group();
			epidemic.name = "Epidemic";
			demo.authors[ 1 ] = epidemic;

			DemoCategory category = new DemoCategory();
			category.type = XnfoDemoCategory.demo;
			category.name = "Demo";
			
			demo.category = category;

			d.demo = demo;

			Store( filename + ".xml", d );
		}
	}
}
