/*
 * Drives the launcher the way a user would. ProdSystem loads a showcase, a results file, a folder,
 * a single document or a zip and reports progress through a callback, while a Viewer subclass
 * feeds key presses and renders after each one. Private state such as the viewer's mode, level and
 * camera offset is read by field name, and Setup's private SaveConfig is invoked by reflection.
 * Every load is given its own NewDir() extraction directory, so the tests can check exactly what
 * was unpacked there.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xnfo.Model;
using XnfoLauncher;
using Xunit;
using static XnfoTests.TestFiles;

namespace XnfoTests
{
	public class ProgramTests
	{
		class KeyViewer : Viewer
		{
			public KeyViewer() : base( false ) {}

			/// <summary>
			/// Press calls the protected OnKeyPress directly, so keys reach the viewer without a
			/// message loop.
			/// </summary>
			public void Press( char key )
			{
				OnKeyPress( new KeyPressEventArgs( key ) );
				// As Setup.Main's loop: render while the window is there.
				if ( Created )
					Render();
			}
		}

		/// <summary>
		/// Loads in PlayMode.Demoshow with a progress callback that drops every update. Failures
		/// from Load reach the caller, as the last theory expects.
		/// </summary>
		static ProdSystem Load( string source, string archdir, string extractdir, bool extract_start )
		{
			ProdSystem prodsys = new ProdSystem();
			prodsys.Load( source, archdir, extractdir, extract_start, PlayMode.Demoshow, delegate( string text, int percent ) {} );
			return prodsys;
		}

		/// <summary>
		/// Every viewer test starts in this order: Init, Setup with the loaded prods, Show so the
		/// window exists, and then one Render before any key.
		/// </summary>
		static KeyViewer Show( ProdSystem prodsys )
		{
			KeyViewer view = new KeyViewer();
			view.Init();
			view.Setup( prodsys );
			view.Show();
			view.Render();
			return view;
		}

		[Fact]
		public void Launch_LoadsTheShowcaseIntoTheViewer()
		{
			string dir = Showcase();
			List<string> steps = new List<string>();
			ProdSystem prodsys = new ProdSystem();

			// As Setup.Main: paths relative to the folder that holds the showcase folders.
			Directory.SetCurrentDirectory( Path.GetDirectoryName( dir ) );
			string name = Path.GetFileName( dir );
			// With two prods the callback reports 50 and then 100 as each prod loads, and then
			// 'Load complete.' at 100.
			prodsys.Load( name + "/show.demoshow.xnfo", name + "/", NewDir(), false, PlayMode.Demoshow, delegate( string text, int percent ) { steps.Add( text + " " + percent ); } );
			prodsys.ExtractScreenshots();
			Viewer view = Show( prodsys );

			Assert.Equal( new string[] { "prod : pipidemic - alpha 50", "prod : pipidemic - beta 100", "Load complete. 100" }, steps );
			Assert.Equal( "Showcase", prodsys.GetTitle() );
			Assert.Single( prodsys.GetScreenshots() );
			view.Close();
		}

		[Fact]
		public void Launch_AnEmptyShowcaseShowsItsTitleOnly()
		{
			string path = Write( NewDir(), "empty.demoshow.xnfo", Doc( "<demoshow title=\"Empty\"><list></list></demoshow>" ) );
			ProdSystem prodsys = Load( path, NewDir(), NewDir(), false );
			KeyViewer view = Show( prodsys );

			// Stepping forward and pressing Enter on an empty list must not throw, and the prod
			// text falls back to '<no prod>'.
			view.Press( ' ' );
			view.Press( ' ' );
			view.Press( '\r' );

			Assert.Equal( "Empty", prodsys.GetTitle() );
			Assert.Equal( "<no prod>", prodsys.GetProdText() );
			view.Close();
		}

		[Fact]
		public void Launch_AnUnpackedProdShowsTheScreenshotBesideIt()
		{
			string dir = NewDir();
			// The prod is not archived: P.png and P.exe lie directly in the archive directory, and
			// ExtractScreenshots still finds one screenshot for prod P.
			File.WriteAllBytes( Path.Combine( dir, "P.png" ), Picture() );
			Write( dir, "P.exe", "run" );
			ProdSystem prodsys = Load( Write( dir, "p.xnfo", Prod( "P" ) ), dir, NewDir(), false );

			prodsys.ExtractScreenshots();
			Show( prodsys ).Close();

			Assert.Single( prodsys.GetScreenshots() );
		}

		[Fact]
		public void Setup_SavesTheOptionsAndReadsThemBack()
		{
			// Checks full screen, saves through the private SaveConfig, then lets a second Setup
			// show the stored choice. The finally block removes the launcher's registry key under
			// HKEY_CURRENT_USER even when an assertion fails, so later runs start without saved
			// options.
			Setup setup = new Setup();
			( (CheckBox)Field( setup, "cbFullScreen" ) ).Checked = true;
			try
			{
				typeof( Setup ).GetMethod( "SaveConfig", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( setup, null );
				Setup next = new Setup();
				next.Show();

				Assert.True( ( (CheckBox)Field( next, "cbFullScreen" ) ).Checked );
				Assert.False( ( (CheckBox)Field( next, "cbExtractStart" ) ).Checked );
				next.Close();
			}
			finally
			{
				Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree( "Software\\Epidemic CD ep 2" );
			}
		}

		[Fact]
		public void Viewer_KeysBrowseTheShowcase()
		{
			string dir = Showcase();
			ProdSystem prodsys = Load( Path.Combine( dir, "show.demoshow.xnfo" ), dir, NewDir(), false );
			KeyViewer view = Show( prodsys );
			object cameras = Field( view, "_camsys" );
			// This is the baseline camera offset, and the key presses below are measured against
			// it.
			int camera = (int)Field( cameras, "_offset" );

			Assert.Equal( "ShowTitle", Field( view, "_mode" ).ToString() );
			// The first space leaves the title for the first prod. Each further space moves to the
			// next prod and wraps after the last, and backspace steps back, so two prods give
			// Alpha, Beta, Alpha, then Beta.
			view.Press( ' ' );
			Assert.Equal( "ShowProd", Field( view, "_mode" ).ToString() );
			Assert.Equal( "name : Alpha\nauthor : Pipidemic\ncategory : Demo", prodsys.GetProdText() );
			view.Press( ' ' );
			Assert.StartsWith( "name : Beta", prodsys.GetProdText() );
			view.Press( ' ' );
			Assert.StartsWith( "name : Alpha", prodsys.GetProdText() );
			view.Press( '\b' );
			Assert.StartsWith( "name : Beta", prodsys.GetProdText() );
			// The four presses since the baseline moved the camera offset by three, and 'c' then
			// puts it back to 0.
			Assert.Equal( camera + 3, (int)Field( cameras, "_offset" ) );
			view.Press( 'c' );
			Assert.Equal( 0, (int)Field( cameras, "_offset" ) );
			view.Press( 's' );
			Assert.True( (bool)Field( view, "_show_screenshots" ) );
			view.Press( 'l' );
			Assert.Equal( "ShowList", Field( view, "_mode" ).ToString() );
			// The list text is the title, a blank line, then each prod numbered from 1.
			Assert.Contains( "Showcase\n\n1 - pipidemic - alpha\n2 - pipidemic - beta\n", prodsys.GetPlaylist() );
			view.Press( 'r' );
			Assert.Equal( "ShowResults", Field( view, "_mode" ).ToString() );
			// Five presses each way stop at 4 and at 0, so the results level stays within 0 to 4.
			for ( int i = 0; i < 5; i++ ) view.Press( '+' );
			Assert.Equal( 4, (int)Field( view, "_level" ) );
			for ( int i = 0; i < 5; i++ ) view.Press( '-' );
			Assert.Equal( 0, (int)Field( view, "_level" ) );
			view.Press( 't' );
			Assert.Equal( "ShowTitle", Field( view, "_mode" ).ToString() );
			view.Press( 'p' );
			Assert.Equal( "ShowProd", Field( view, "_mode" ).ToString() );
			// The first 'f' starts a fade, so fade_factor is above 0 after one render, and the
			// second 'f' turns it round with fade_speed -1.
			view.Press( 'f' );
			Assert.True( (float)Field( view, "fade_factor" ) > 0 );
			view.Press( 'f' );
			Assert.Equal( -1.0f, (float)Field( view, "fade_speed" ) );
			// 'x' closes the viewer. DoEvents lets the window handle the close, so Created turns
			// false and Press then skips the render.
			view.Press( 'x' );
			Application.DoEvents();
			Assert.False( view.Created );
		}

		[Fact]
		public void Run_StartsTheDefaultRunFileInItsFolder()
		{
			string dir = Showcase();
			string temp = NewDir();
			KeyViewer view = Show( Load( Path.Combine( dir, "show.demoshow.xnfo" ), dir, temp, false ) );

			// Enter runs the current prod's default run file. ran.txt holding the extraction
			// folder's path shows the file was started in that folder, and the viewer stays active
			// afterwards.
			view.Press( '\r' );

			string folder = Path.Combine( temp, "Xnfo - pipidemic - alpha" );
			Assert.Equal( folder, File.ReadAllText( Path.Combine( folder, "ran.txt" ) ) );
			Assert.True( (bool)Field( view, "_active" ) );
			view.Close();
		}

		[Fact]
		public void Load_FolderSingleXnfoOrZip()
		{
			string dir = Showcase();
			string folder = NewDir();
			File.Copy( Path.Combine( dir, "alpha.zip" ), Path.Combine( folder, "alpha.zip" ) );
			File.Copy( Path.Combine( dir, "beta.xnfo" ), Path.Combine( folder, "beta.xnfo" ) );

			// A folder holding one zip and one loose document lists both prods, and an empty
			// folder gives no title and an empty list.
			string list = Load( folder, dir, NewDir(), false ).GetPlaylist();
			Assert.Contains( " - pipidemic - alpha\n", list );
			Assert.Contains( " - pipidemic - beta\n", list );
			Assert.StartsWith( "name : Beta", Load( Path.Combine( dir, "beta.xnfo" ), dir, NewDir(), false ).GetProdText() );
			Assert.StartsWith( "name : Alpha", Load( Path.Combine( dir, "alpha.zip" ), dir, NewDir(), false ).GetProdText() );
			Assert.Equal( "<no title>\n\n", Load( NewDir(), dir, NewDir(), false ).GetPlaylist() );
		}

		[Fact]
		public void Load_ResultsRevealTheTopRanksByLevel()
		{
			// Builds four ranked entries for the Demo compo and none for Intro.
			string entries = "";
			for ( int i = 1; i <= 4; i++ )
				entries += "<entry><rank>" + i + "</rank><name>Prod" + i + "</name><authors><group>Group" + i + "</group></authors></entry>";
			string path = Write( NewDir(), "party.results.xnfo", Doc( "<results><party>Party</party><compos>" +
				"<compo><category>Demo</category><entries>" + entries + "</entries></compo>" +
				"<compo><category>Intro</category><entries></entries></compo></compos></results>" ) );

			ProdSystem prodsys = Load( path, NewDir(), NewDir(), false );

			Assert.Equal( "Party Results", prodsys.GetTitle() );
			Assert.Equal( "Party\nCompetition : Demo\n\n", prodsys.GetEntries( 0 ) );
			// Entries are revealed from the bottom rank up. Level 0 shows none, and level 1 shows
			// only rank 4, with a blank line kept for each of ranks 1 to 3. Level 4 shows all
			// four.
			Assert.Equal( "Party\nCompetition : Demo\n\n\n\n\n4 - Group4 - Prod4\n", prodsys.GetEntries( 1 ) );
			Assert.Equal( "Party\nCompetition : Demo\n\n1 - Group1 - Prod1\n2 - Group2 - Prod2\n3 - Group3 - Prod3\n4 - Group4 - Prod4\n", prodsys.GetEntries( 4 ) );
			// Two Next calls land on the empty Intro compo, and two Prev calls bring back Demo.
			prodsys.Next();
			prodsys.Next();
			Assert.Equal( "Party\nCompetition : Intro\n\n", prodsys.GetEntries( 4 ) );
			prodsys.Prev();
			prodsys.Prev();
			Assert.Contains( "Competition : Demo", prodsys.GetEntries( 4 ) );
		}

		[Fact]
		public void Load_ExtractsAllAtStartOrOnlyChecks()
		{
			string dir = Showcase();
			string show = Path.Combine( dir, "show.demoshow.xnfo" );
			string all = NewDir();
			string checks = NewDir();

			// With extract_start true every prod is unpacked at load into 'Xnfo - ' plus its name,
			// while false writes nothing to the extraction directory.
			Load( show, dir, all, true );
			Load( show, dir, checks, false );

			Assert.True( File.Exists( Path.Combine( all, "Xnfo - pipidemic - beta", "beta.exe" ) ) );
			Assert.Empty( Directory.GetFileSystemEntries( checks ) );
		}

		[Theory]
		[InlineData( "<runs><run>other.exe</run></runs>", "No filename : other.exe" )]
		[InlineData( "", "No run command file." )]
		public void Load_RefusesAProdThatCannotRun( string runs, string cause )
		{
			string dir = NewDir();
			Zip( dir, "p.zip", "p.exe", "run" );
			string xnfo = Write( dir, "p.xnfo", Doc( Demo( "P", "<archive><file>p.zip</file></archive>" + runs ) ) );

			XnfoException e = Assert.Throws<XnfoException>( () => Load( xnfo, dir, NewDir(), false ) );

			Assert.Contains( "Not a working prod : pipidemic - p.", e.FullMessage );
			Assert.Contains( cause, e.FullMessage );
		}
	}
}
