using System;
using System.CodeDom.Compiler;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace XnfoTests
{
	/// <summary>
	/// Makes the xnfo files, zips and showcase folders that the tests read.
	/// </summary>
	public static class TestFiles
	{
		public const string Email = "me(at)example(dot)org";

		public static string NewDir()
		{
			string dir = Path.Combine( Path.GetTempPath(), "xnfotest-" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( dir );
			return dir;
		}

		public static string Doc( string body, string standard = "1.1", string author = Email )
		{
			return "<?xml version=\"1.0\"?>\n<xnfo standard=\"" + standard + "\" version=\"1\" mode=\"complete\"" +
				( author == null ? "" : " author=\"" + author + "\"" ) + ">" + body + "</xnfo>";
		}

		public static string Demo( string name, string extra )
		{
			return "<demo><name>" + name + "</name><authors><group>Pipidemic</group></authors>" + extra + "</demo>";
		}

		/// <summary>
		/// A production run by exe, with one screenshot; "fast" comes before "default".
		/// </summary>
		public static string Prod( string name, string extra = "" )
		{
			return Doc( Demo( name, extra + "<screenshots><screenshot>" + name + ".png</screenshot></screenshots>" +
				"<runs><run config=\"fast\">missing.exe</run><run config=\"default\">" + name + ".exe</run></runs>" +
				"<category type=\"demo\">Demo</category>" ) );
		}

		public static string Write( string dir, string name, string text )
		{
			string path = Path.Combine( dir, name );
			File.WriteAllText( path, text );
			return path;
		}

		/// <summary>
		/// Entries are name and content pairs; a content is a string or a byte array.
		/// </summary>
		public static string Zip( string dir, string name, params object[] entries )
		{
			string path = Path.Combine( dir, name );
			using ( ZipArchive zip = new ZipArchive( File.Create( path ), ZipArchiveMode.Create ) )
			{
				for ( int i = 0; i < entries.Length; i += 2 )
				{
					byte[] data = entries[ i + 1 ] as byte[] ?? Encoding.UTF8.GetBytes( (string)entries[ i + 1 ] );
					using ( Stream s = zip.CreateEntry( (string)entries[ i ] ).Open() )
						s.Write( data, 0, data.Length );
				}
			}
			return path;
		}

		/// <summary>
		/// Throws while the file is still open in this process.
		/// </summary>
		public static void Unlocked( string path )
		{
			File.Open( path, FileMode.Open, FileAccess.ReadWrite, FileShare.None ).Close();
		}

		public static byte[] Picture()
		{
			using ( System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap( 4, 4 ) )
			using ( MemoryStream stream = new MemoryStream() )
			{
				bitmap.Save( stream, System.Drawing.Imaging.ImageFormat.Png );
				return stream.ToArray();
			}
		}

		/// <summary>
		/// A managed program that writes the folder it runs in to ran.txt.
		/// </summary>
		public static byte[] Program()
		{
			string path = Path.Combine( NewDir(), "run.exe" );
			CompilerParameters parameters = new CompilerParameters { GenerateExecutable = true, OutputAssembly = path };
			CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource( parameters,
				"class P { static void Main() { System.IO.File.WriteAllText(\"ran.txt\", System.IO.Directory.GetCurrentDirectory()); } }" );
			Assert.Empty( results.Errors );
			return File.ReadAllBytes( path );
		}

		/// <summary>
		/// A showcase folder: show.demoshow.xnfo lists alpha by its archive and beta by its xnfo,
		/// each zip holding its run file and a screenshot.
		/// </summary>
		public static string Showcase()
		{
			string dir = NewDir();
			byte[] program = Program();
			Zip( dir, "alpha.zip", "alpha.xnfo", Prod( "Alpha" ), "alpha.exe", program, "alpha.png", Picture() );
			Zip( dir, "beta.zip", "beta.exe", program, "beta.png", Picture() );
			Write( dir, "beta.xnfo", Prod( "Beta", "<archive><file>beta.zip</file></archive>" ) );
			Write( dir, "show.demoshow.xnfo", Doc( "<demoshow title=\"Showcase\"><list>" +
				"<production archive=\"alpha.zip\"/><production xnfo=\"beta.xnfo\"/></list></demoshow>" ) );
			return dir;
		}

		public static object Field( object o, string name )
		{
			Type type = o.GetType();
			while ( type.GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ) == null )
				type = type.BaseType;
			return type.GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( o );
		}
	}
}
