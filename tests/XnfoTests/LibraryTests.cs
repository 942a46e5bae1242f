/*
 * Exercises the Xnfo library on small documents built with the TestFiles helpers. Loader reads a
 * document from a file, a zip or a stream and records the elements and attributes it does not
 * know, and Store writes XML that Loader reads back. Validator must accept good input and reject
 * each broken rule, with the cause still visible through the zip entry message. Formatter turns a
 * loaded document into display text and a lower-case name. Extractor unpacks chosen files, whole
 * archives or the run file once into a folder named after the prod, and refuses entries whose path
 * leaves that folder.
 */
using System.IO;
using Xnfo;
using Xnfo.Model;
using Xunit;
using static XnfoTests.TestFiles;

namespace XnfoTests
{
	public class LibraryTests
	{
		[Fact]
		public void Load_ReadsFileZipAndStream_KeepingUnknownParts()
		{
			string dir = NewDir();
			// Replace adds an unknown attribute odd before each ' mode=' in the text, next to the
			// unknown <bogus/> element, and both must end up in the Trashed lists rather than
			// failing the load.
			string xnfo = Write( dir, "a.xnfo", Doc( Demo( "Alpha", "<bogus/>" ) ).Replace( " mode=", " odd=\"1\" mode=" ) );
			Loader loader = new Loader();

			Assert.Equal( "Alpha", loader.FromFile( xnfo ).demo.name );
			Unlocked( xnfo );
			Assert.Equal( "bogus", loader.TrashedElements[ 0 ].Element.Name );
			Assert.Equal( "odd", loader.TrashedAttributes[ 0 ].Attr.Name );
			// The zip puts readme.txt first and the document inside the folder in/, so loading has
			// to find the document entry past other entries and below the root.
			Assert.Equal( "Alpha", loader.FromFile( Zip( dir, "a.zip", "readme.txt", "x", "in/a.xnfo", Doc( Demo( "Alpha", "" ) ) ) ).demo.name );
			// After a load with no unknown parts the list is null, so the Trashed lists describe
			// only the latest load and are neither carried over nor left empty.
			Assert.Null( loader.TrashedElements );
			Unlocked( Path.Combine( dir, "a.zip" ) );
			Assert.Equal( "Alpha", loader.FromStream( File.OpenRead( xnfo ) ).demo.name );
			// A zip that holds no document entry throws XnfoException instead of giving an empty
			// document.
			Assert.Throws<XnfoException>( () => loader.FromFile( Zip( dir, "none.zip", "readme.txt", "x" ) ) );
			Unlocked( Path.Combine( dir, "none.zip" ) );
		}

		[Fact]
		public void Store_WritesIndentedXmlThatLoadsBack()
		{
			string path = Path.Combine( NewDir(), "s.xnfo" );
			XnfoDocument doc = new Loader().FromStream( new MemoryStream( System.Text.Encoding.UTF8.GetBytes( Prod( "Alpha" ) ) ) );

			Loader.Store( path, doc );

			// Expects two spaces per nesting level, '\n' line breaks, and the demo's pouet_id
			// attribute written with its value 0.
			Assert.Contains( "\n  <demo pouet_id=\"0\">\n    <name>Alpha</name>", File.ReadAllText( path ) );
			XnfoDocument back = new Loader().FromFile( path );
			// The second run keeps its config 'default', and the category reloads as a
			// DemoCategory of type demo, so typed parts survive the round trip.
			Assert.Equal( "default", back.demo.runs[ 1 ].config );
			Assert.Equal( XnfoDemoCategory.demo, ( (DemoCategory)back.demo.category ).type );
		}

		[Fact]
		public void Validate_AcceptsGoodFileZipAndStream()
		{
			string dir = NewDir();
			string good = Prod( "Alpha", "<archive><file>alpha.zip</file><url>http://example.org/alpha.zip</url></archive>" );
			Validator validator = new Validator();

			validator.Validate( Write( dir, "a.xnfo", good ) );
			// Passes even though bad.txt holds unclosed XML, so only the document entries of a zip
			// are checked, and the upper-case .ZIP extension still opens the file as a zip.
			validator.Validate( Zip( dir, "a.ZIP", "a.xnfo", good, "b.xnfo", good, "bad.txt", "<x" ) );
			Unlocked( Path.Combine( dir, "a.xnfo" ) );
			Unlocked( Path.Combine( dir, "a.ZIP" ) );
			validator.ValidateXnfo( new MemoryStream( System.Text.Encoding.UTF8.GetBytes( good ) ) );
		}

		[Theory]
		[InlineData( "1.2", Email, "<demo/>", "not supported" )]
		[InlineData( "1.1", null, "<demo/>", "No 'xnfo' author" )]
		[InlineData( "1.1", "nobody", "<demo/>", "Malformed email : nobody" )]
		[InlineData( "1.1", Email, "<demo><archive><url>gopher://x.org</url></archive></demo>", "Malformed url" )]
		[InlineData( "1.1", Email, "<demo><archive><file>/etc/passwd</file></archive></demo>", "Malformed filename : /etc/passwd" )]
		[InlineData( "1.1", Email, "<demo><screenshots><screenshot>a.exe</screenshot></screenshots></demo>", "Malformed filename (bmp" )]
		[InlineData( "1.1", Email, "<demo><bogus/></demo>", "Unknown elements found :\n\tName : bogus" )]
		[InlineData( "1.1", Email, "<demo odd=\"1\"/>", "Unknown attributes found :\n\tName : odd" )]
		[InlineData( "1.1", Email, "", "No production tag found." )]
		public void Validate_RefusesEachBrokenRule( string standard, string author, string body, string cause )
		{
			string text = Doc( body, standard, author );
			string dir = NewDir();

			XnfoException e = Assert.Throws<XnfoException>( () => new Validator().Validate( Write( dir, "a.xnfo", text ) ) );
			Assert.Contains( cause, e.FullMessage );
			// The same text also fails inside a zip: the message names the entry path in/a.xnfo,
			// and FullMessage still carries the inner cause beneath it.
			e = Assert.Throws<XnfoException>( () => new Validator().Validate( Zip( dir, "a.zip", "in/a.xnfo", text ) ) );
			Assert.Contains( "Invalid Xnfo Entry : in/a.xnfo", e.FullMessage );
			Assert.Contains( cause, e.FullMessage );
			Unlocked( Path.Combine( dir, "a.zip" ) );
		}

		[Fact]
		public void Format_ShowsProductionText()
		{
			string text = Doc( Demo( "Alpha", "<support><configuration><platform type=\"win32\">Windows</platform></configuration></support>" +
				"<credits><person name=\"Coder\">code</person></credits><greetings><group>Friends</group></greetings>" +
				"<messages><message from=\"us\" to=\"you\">\thi\t </message></messages>" +
				"<category type=\"demo\">Demo</category><compo><category>Compo Demo</category>" +
				"<messages><message to=\"audience\">Hello crowd</message><message to=\"orgas\">secret</message></messages></compo>" ) );
			XnfoDocument doc = new Loader().FromStream( new MemoryStream( System.Text.Encoding.UTF8.GetBytes( text ) ) );
			Formatter formatter = new Formatter();

			// GetProduction returns the document's own demo object, not a copy.
			Assert.Same( doc.demo, formatter.GetProduction( doc ) );
			// GetName joins author and name with ' - ' in lower case, so Pipidemic and Alpha give
			// 'pipidemic - alpha'. Without authors only 'alpha' is left, and without a name as
			// well the result is empty.
			Assert.Equal( "pipidemic - alpha", formatter.GetName( doc ) );
			// The general text lists name, author, platform text, compo category and only the
			// compo message to the audience. The message to orgas is left out, and the <category>
			// element gives no line here.
			Assert.Equal( "name : Alpha\nauthor : Pipidemic\nplatform : Windows\ncompo category : Compo Demo\nHello crowd\n", formatter.FirstShownGeneral( doc ) );
			// The complete text appends credits by person name without the role, then greetings,
			// then each message under a from/to header with its body trimmed, so '\thi\t ' becomes
			// 'hi'.
			Assert.Equal( formatter.FirstShownGeneral( doc ) + "full credits :\nCoder\ngreetings :\nFriends\nmessages :\n from : us to : you\nhi\n", formatter.FirstShownComplete( doc ) );
			// A document with no production gives the fixed text 'Unable to format'.
			Assert.Equal( "Unable to format", formatter.FirstShownGeneral( new XnfoDocument() ) );
			doc.demo.authors = null;
			Assert.Equal( "alpha", formatter.GetName( doc ) );
			doc.demo.name = null;
			Assert.Equal( "", formatter.GetName( doc ) );
		}

		[Fact]
		public void Extract_AllAskedFilesOrRunFileOnce()
		{
			string dir = NewDir();
			// Zip takes name and content pairs. Here 'p/' with empty content is a folder entry,
			// and every file sits under p/.
			string zip = Zip( dir, "p.zip", "p/", "", "p/run.exe", "run", "p/shot.png", "png", "p/readme.txt", "read" );
			Extractor extractor = new Extractor();
			extractor.SetExtractDirectory( dir );
			// Files land under the extract directory in 'Xnfo - ' plus the prod name and keep
			// their zip paths, so p/shot.png goes to Xnfo - prod/p/shot.png.
			string target = Path.Combine( dir, "Xnfo - prod", "p" );

			// 'SHOT.png' finds p/shot.png, so names match regardless of case and of the folder
			// part, and only that one file is written.
			string[] files = extractor.ExtractFiles( "prod", zip, new string[] { "SHOT.png" } );
			Assert.Single( files );
			Assert.Equal( "png", File.ReadAllText( files[ 0 ] ) );
			Assert.False( File.Exists( Path.Combine( target, "run.exe" ) ) );

			// The first smart call unpacks the whole archive, as readme.txt shows, and returns the
			// full path of run.exe.
			string run = extractor.ExtractArchiveSmart( "prod", zip, "run.exe" );
			Assert.Equal( "run", File.ReadAllText( run ) );
			Assert.True( File.Exists( Path.Combine( target, "readme.txt" ) ) );
			File.Delete( Path.Combine( target, "readme.txt" ) );
			// With readme.txt deleted, the repeat call returns the same path and readme.txt stays
			// missing, so a run file that is already unpacked is not unpacked again.
			Assert.Equal( run, extractor.ExtractArchiveSmart( "prod", zip, "run.exe" ) );
			Assert.False( File.Exists( Path.Combine( target, "readme.txt" ) ) );

			// ExtractArchive unpacks everything again, which brings readme.txt back.
			extractor.ExtractArchive( "prod", zip );
			Assert.True( File.Exists( Path.Combine( target, "readme.txt" ) ) );
			Assert.Throws<XnfoException>( () => extractor.GetExtractedFilename( "prod", zip, "none.exe" ) );
		}

		[Fact]
		public void Extract_RefusesEntryLeavingTheTarget()
		{
			string dir = NewDir();
			// The entry '../../evil.exe' would resolve from out/Xnfo - prod up two levels to
			// dir/evil.exe. Each of the three calls must throw, and that file must never appear.
			string zip = Zip( dir, "evil.zip", "../../evil.exe", "evil" );
			Extractor extractor = new Extractor();
			extractor.SetExtractDirectory( Path.Combine( dir, "out" ) );

			Assert.Throws<XnfoException>( () => extractor.ExtractArchive( "prod", zip ) );
			Assert.Throws<XnfoException>( () => extractor.ExtractFiles( "prod", zip, new string[] { "evil.exe" } ) );
			Assert.Throws<XnfoException>( () => extractor.GetExtractedFilename( "prod", zip, "evil.exe" ) );
			Assert.False( File.Exists( Path.Combine( dir, "evil.exe" ) ) );
		}
	}
}
