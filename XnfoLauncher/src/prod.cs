/*
 * Wraps one production document with its archive and the shared Formatter and Extractor, and
 * handles its run file and screenshots. The constructor either extracts the run file at once or
 * only checks that it can be reached. Screenshot names come from the document and are loaded as
 * Direct3D textures from archdir, from files ExtractScreenshots put out earlier, or by extracting
 * them from the archive. That load may run on a background thread, so the texture list is
 * synchronized and ReleaseScreenshots stops the thread before disposing. Run extracts the run file
 * if needed, starts it in its folder and waits for it.
 */
using System;
using Microsoft.DirectX.Direct3D; 
using Device=Microsoft.DirectX.Direct3D.Device;

using Xnfo;
using Xnfo.Model;
using System.Collections;
using System.IO;
using System.Threading;
using System.Diagnostics;

namespace XnfoLauncher
{
	public class Prod 
	{
		public	XnfoDocument	_doc;	
		public	string			_prodname;
		public	string			_archdir;
		public	string			_archive;
		public	Formatter		_formatter;	
		public	Extractor		_extractor;

		/** threaded load vars **/
		private Device			_thread_device=null; 
		/// <summary>
		/// LoadScreenshots starts no new loader thread while this one is alive.
		/// </summary>
		private Thread			_thread=null;

		// extractor slave
		public	ArrayList		_screen_fname=null;

		// this is used as direct reference to the extracted screenshots; the loader thread fills it
		// while the viewer reads it, so every call is synchronized.
		public ArrayList		_screenshots=ArrayList.Synchronized(new ArrayList());	

		public Prod(XnfoDocument	doc, 
			string			archive,
			Formatter		formatter,
			string			archdir, 
			Extractor		extractor,
			bool			extract)
		{
			_doc			= doc;
			_archdir		= archdir;
			_archive		= archive;
			_formatter		= formatter;
			_extractor		= extractor;
			// The name goes to every Extractor call along with the archive.
			_prodname		= _formatter.GetName(doc);
		
			if (extract)
			{	
				Extract();
			}
			else
			{
				Check();
			}
		}

		/// <summary>
		/// Demo screenshots come first, then video ones. A music cover, or a graphic's wireframe
		/// and steps, are used only when neither list exists. Names are relative to the archive.
		/// </summary>
		public string[] GetScreenshotNames(XnfoDocument doc)
		{
			Screenshot[] ssdoc = null;

			if (_doc.demo!= null)
			{
				if (_doc.demo.screenshots != null)
				{
					ssdoc = _doc.demo.screenshots;			
				}
			}
			else if (_doc.video != null)
			{
				if (_doc.video.screenshots != null)
				{
					ssdoc = _doc.video.screenshots;			
				}
			}

			ArrayList names = new ArrayList();

			if (ssdoc != null)
			{
				foreach(Screenshot sdoc in ssdoc)
				{
					names.Add(sdoc.file);
				}
			}
			else
			{
				if (_doc.music!=null)
				{
					if (_doc.music.compo != null)
					{
						MusicCompo compo = (MusicCompo)_doc.music.compo;
						if (compo.cover!=null)
						{
							names.Add(compo.cover);
						}
					}

				}
				else if (_doc.graphic != null)
				{
					if (doc.graphic.compo!=null)
					{
						GraphicCompo compo = (GraphicCompo)doc.graphic.compo;
						if (compo.wireframe!=null)
						{
							names.Add(compo.wireframe);
						}

						if (compo.steps != null)
						{
							foreach(Step step in compo.steps)
							{
								names.Add(step.file);
							}
						}
					}
				}
			}

			return (string[])names.ToArray(typeof(string));
		}

		private void ThreadLoadScreenShots()
		{
			string[] names = GetScreenshotNames(_doc);

			// Nothing to do when the count already matches the names or the document lists none.
			if ((_screenshots.Count == names.Length) || names.Length==0)
			{
				return;
			}

			foreach (string n in names)
			{
				// Files already lying in archdir are tried first, then those ExtractScreenshots
				// put out.
				string fn = _archdir+@"\"+n;
				if (File.Exists(fn))
				{
					Texture	t = Microsoft.DirectX.Direct3D.TextureLoader.FromFile(_thread_device, fn);
					_screenshots.Add(t);
				}
			}

			if (_screen_fname != null)
			{
				foreach(string n in _screen_fname)
				{
					if (File.Exists(n))
					{
						Texture	t = Microsoft.DirectX.Direct3D.TextureLoader.FromFile(_thread_device, n);
						_screenshots.Add(t);
					}
				}
			}

			if (names.Length != _screenshots.Count)
			{
				// An empty _screen_fname means ExtractScreenshots found no archive, so extracting
				// again would not help.
				if (_screen_fname!=null && _screen_fname.Count == 0) 
				{
					return;
				}

				try
				{
					string[] filenames = _extractor.ExtractFiles(_prodname, _archive, names);

					// Every name comes out of the archive again, so the ones loaded above go first.
					lock (_screenshots.SyncRoot)
					{
						foreach(Texture t in _screenshots)
							t.Dispose();
						_screenshots.Clear();
					}

					foreach(string fn in filenames)
					{
						Texture	t = Microsoft.DirectX.Direct3D.TextureLoader.FromFile(_thread_device, fn);
						_screenshots.Add(t);
					}
				}
				catch (System.Exception e)
				{
					throw new XnfoException("Did not manage to load screenshots as a texture", e);
				}
			}
		}

		public void LoadScreenshots(Device dev)
		{
			LoadScreenshots(dev, false);
		}

		/// <summary>
		/// force_now loads on the caller's thread; otherwise a background thread does it.
		/// </summary>
		public void LoadScreenshots(Device dev, bool force_now)
		{	
			_thread_device = dev;

			string[] names = GetScreenshotNames(_doc);

			// A loader thread still at work is not started twice.
			if ( _screenshots.Count > 0 || names.Length == 0 || (_thread != null && _thread.IsAlive) ) 
			{
				return;
			}

			if (force_now == true)
			{
				ThreadLoadScreenShots();
				return;
			}

			// A failure on the loader thread leaves the prod without screenshots; it would end the
			// program there.
			_thread = new Thread(new ThreadStart(delegate()
			{
				try { ThreadLoadScreenShots(); }
				catch (System.Exception) {}
			}));
			_thread.Start();
		}

		/// <summary>
		/// Extracts the screenshot files ahead of time; ThreadLoadScreenShots later makes textures
		/// from the paths kept in _screen_fname.
		/// </summary>
		public void ExtractScreenshots()
		{
			string[] names = GetScreenshotNames(_doc);
			_screen_fname =  new ArrayList();
			// A prod unpacked in the archive directory has no archive; its screenshots lie there.
			if (File.Exists(_archive))
				_screen_fname.AddRange(
					_extractor.ExtractFiles(_prodname, _archive, names));
		}
		
		public void ReleaseScreenshots()
		{
			// stop process anyway
			if (_thread!=null)
			{
				if (_thread.IsAlive==true)
				{
					// The thread is aborted and joined before the textures are disposed, so it
					// cannot add to the list while it is cleared.
					_thread.Abort();
					_thread.Join();
				}
			}

			foreach(Microsoft.DirectX.Direct3D.Texture t in _screenshots)
			{
				t.Dispose();
			}

			_screenshots.Clear();
		}

		public Texture[] screenshots
		{
			get
			{
				if (_screenshots.Count==0)
				{
					return null;
				}

				// A new array each time, so callers do not hold the synchronized list while the
				// loader thread adds to it.
				return	(Texture[])_screenshots.ToArray(typeof(Texture));
			}
		}

		/// <summary>
		/// For a demo, the run whose config is "default" wins, otherwise the first one. Other
		/// productions use their compo's run command. Throws XnfoException when none is found.
		/// </summary>
		public string GetRun()
		{
			Run[] runs = null;

			// check for a demo first
			if (_doc.demo!=null)
			{
				runs = _doc.demo.runs;
			}

			// if multiple runs commands, then it's an MP demo
			if (runs != null)
			{
				string default_run = runs[0].command;
				foreach (Run r in runs)
				{
					if (r.config == "default")
					{
						return r.command;
					}
				}

				return default_run;
			}
			
			// nope check for a run element in compos
			Production prod  = _formatter.GetProduction(_doc);
			Compo compo = prod.compo;

			if (compo != null)
			{
				if (compo.run != null)
				{
					if (compo.run.command!=null)
					{	
						return compo.run.command;
					}
				}
			}

			throw new XnfoException("No run command file.");
		}

		public void Run()
		{	
			// get extracted file 
			string filename = Extract();	

			string dir  = System.IO.Path.GetDirectoryName(filename);
			string exec = System.IO.Path.GetFileName(filename);
			  
			Run(exec, "", dir);
		}

		protected void Run(string filename, string args, string directory)
		{

			string current_dir = System.IO.Directory.GetCurrentDirectory();

			// The working directory is process-wide; it is switched to the prod's folder for the
			// start and restored only after the program exits.
			System.IO.Directory.SetCurrentDirectory(directory);

			Process p = Process.Start(filename, args);

			p.WaitForExit();

			System.IO.Directory.SetCurrentDirectory(current_dir);
		}

		public string Extract()
		{
			// A run file already in archdir is used as it is; otherwise it is extracted from the
			// archive.
			string rname = _archdir + @"\" + GetRun();
			string filename;
			if (File.Exists(rname)==false)
			{
				filename = _extractor.ExtractArchiveSmart(_prodname, _archive, GetRun());
			}
			else
			{
				filename = rname;
			}
			return filename;
		}

		public void Check()
		{
			try
			{
				// Nothing is extracted here: the run file must exist in archdir, or the archive
				// must exist and hold it. Every failure, including one from GetRun, comes out as
				// one XnfoException naming the prod.
				string rname = _archdir + @"\" + GetRun();
				if (File.Exists(rname)==false)
				{
					if (_archive ==null || File.Exists(_archive)==false)
					{
						throw new XnfoException("No archive : " + _archive+ " found.");
					}

					// Throws when the archive holds no run file.
					_extractor.GetExtractedFilename(_prodname, _archive, GetRun());
				}
			}
			catch(System.Exception e)
			{
				throw new XnfoException("Not a working prod : "+ _prodname + ".", e); 
			}
		}

	}
}
