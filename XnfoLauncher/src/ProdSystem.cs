/*
 * Loads a set of productions, or a party results document, and keeps track of which one is being
 * shown. Load picks the mode from its source: a directory makes a prod of every file in it, a
 * .demoshow.xnfo file lists archives and xnfo files, a .results.xnfo file fills _doc for the
 * ranking screens, and any other file becomes one prod. Prods live in _prodlist, where _offset and
 * _current point at the shown one. Navigation wraps around through ClampProdOffset and preloads
 * the neighbour's screenshots. LoadScreenshots must come after Load, because it stores the device
 * that NextProd and PrevProd later hand to that preloading.
 */
using System;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D; 
using Device=Microsoft.DirectX.Direct3D.Device;

using System.Collections;
using System.IO;
using System.Windows.Forms;		// Message Box

using Xnfo;
using Xnfo.Model;

namespace XnfoLauncher
{
	/** @brief Manages a collection of productions and a mixer */
	public class ProdSystem
	{
		/// <summary>
		/// Called with a description and a cumulative percentage, 0 to 100, as each prod is loaded.
		/// </summary>
		public		delegate void			GiveProgress(string desc, int percent);
		/// <summary>
		/// Number of ranking steps in GetEntries: at level MaxLevels every entry of a competition
		/// is listed.
		/// </summary>
		public const int MaxLevels			=4;
		
		/** @brief Makes the production system work.*/
		protected	XnfoDocument			_doc;	// used for results.xnfo only !

		protected	PlayMode				_playmode;

		private		Loader					_loader		=new Loader();
		private		Validator				_validator	=new Validator();
		/// <summary>
		/// Handed to each Prod: true extracts its run file at construction, false only checks that
		/// it can be found.
		/// </summary>
		private		bool					_extract_start=false;
		/// <summary>
		/// Null until LoadScreenshots is called.
		/// </summary>
		private		Device					_device=null;
		
		/// <summary>
		/// Index into the results' compos array, kept in range by NextCategory and PrevCategory,
		/// which stop at the ends instead of wrapping.
		/// </summary>
		protected	int						_result_category	=0;
		protected	string					_title				="<no title>";
		protected	Formatter				_formatter			=new Formatter();
		protected	Extractor				_extractor			=new Extractor(); 

		/** @brief Index of the current prod */
		protected	int						_offset		=0;	
		/// <summary>
		/// _current is the prod at _offset, or null while the list is empty, as in results mode.
		/// </summary>
		protected	Prod					_current	=null;	

		protected	ArrayList				_prodlist	=new ArrayList();
	

		public ProdSystem()
		{}

		/** @param xnfosource filename of the xnfo document
		@param archdir is the directory which contains the archives as specified in the xnfo file
		@param extractdir directory in which the extracted files will be put
		@param extract_start says to extract all files at start, or only what is needed
		@param mode is a PlayMode, it tells the prod system how to show prods.
		@param gp is a delegate to give progress info to the caller */
		public void Load (
				string xnfosource,
				string archdir, 
				string extractdir, 
				bool extract_start, 
				PlayMode mode, 
				GiveProgress gp)
		{
			_playmode	= mode;
			// A full path, so that File.Exists finds the archives also where the separators are mixed.
			archdir = Path.GetFullPath(archdir);
			_extract_start = extract_start;

			_extractor.SetExtractDirectory(extractdir);

			// @note : this could be worked as a virtual file system instead.
			if (System.IO.Directory.Exists(xnfosource)==true)
			{
				string[] prod_filenames =  System.IO.Directory.GetFiles(xnfosource);
				int offset=0;
				// Each file adds the same share. With 3 files that is 33, so progress reaches 99
				// and the final report sets 100. Math.Max keeps an empty directory from dividing
				// by zero.
				int increment = 100/Math.Max(1, prod_filenames.Length);

				foreach (string fn in prod_filenames)
				{
					try 
					{
						Prod p = LoadProd (fn, archdir);
						_prodlist.Add(p);
						offset += increment;
						gp("prod : " + _formatter.GetName(p._doc), offset);
					}
					catch (XnfoException e)
					{
						// Only XnfoException is wrapped; other exceptions pass unchanged, and one
						// bad file ends the whole load.
						throw new XnfoException("Prod system load failed.", e);
					}
				}
			}
			else
			{
				if (xnfosource.EndsWith(".demoshow.xnfo"))
				{
					LoadDemoshow(xnfosource, archdir, gp);
				}
				else if (xnfosource.EndsWith(".results.xnfo"))
				{
					// Results mode adds no prod, so _current stays null and prod navigation
					// changes nothing.
					LoadResults(xnfosource);
				}
				else
				{
					_prodlist.Add(LoadProd (xnfosource, archdir));
				}
			}

			gp("Load complete.", 100);

			if (_prodlist.Count>0)
			{
				_current = (Prod)_prodlist[_offset];
			}
		}

		public void LoadDemoshow(string filename, string archdir, GiveProgress gp)
		{
			// xnfo entries are relative to the demoshow file's folder, archive entries to archdir.
			string dirname = Path.GetDirectoryName(filename);
			_validator.Validate(filename);

			XnfoDocument	doc	= _loader.FromFile(filename);

			if (doc.demoshow != null)
			{
				_title = doc.demoshow.title;
				int offset=0;
				int increment = 100/Math.Max(1, doc.demoshow.list.Length);

				foreach (Entry entry in doc.demoshow.list)
				{
					// An entry naming neither is skipped but still advances the progress.
					if (entry.archive != null)
					{
						_prodlist.Add(LoadProd(archdir + @"\"+  entry.archive, archdir));
					}
					else if (entry.xnfo != null)
					{
						_prodlist.Add(LoadProd(dirname + @"\" + entry.xnfo, archdir));
					}

					offset += increment;
					// Reports the last prod in the list, which is the one just added unless this
					// entry was skipped.
					if (_prodlist.Count>0)
						gp("prod : " + _formatter.GetName(((Prod)_prodlist[_prodlist.Count-1])._doc), offset);
				}
			}
		}

		public void ExtractScreenshots()
		{
			foreach (Prod prod in _prodlist)
			{
				prod.ExtractScreenshots();
			}
		}

		public void LoadScreenshots(Device dev)
		{
			_device = dev;		
			for (int i=0;i<_prodlist.Count; i++)
			{
				// i is in range here, so the clamp returns it unchanged; force_now loads each
				// prod's textures on this thread before returning.
				Prod p = (Prod)_prodlist[ClampProdOffset(i)];
				p.LoadScreenshots(dev, true);
			}
		} 

		public string GetPlaylist()
		{
			// Title, a blank line, then one numbered line per prod starting at 1.
			string list = GetTitle()+"\n\n";
			int index=1;

			foreach(Prod prod in _prodlist)
			{
				list += index++ +" - "+_formatter.GetName(prod._doc) + "\n";
			}

			return list;
		}

		protected Prod LoadProd(string filename, string archdir)
		{
			_validator.Validate(filename);
			XnfoDocument	doc	= _loader.FromFile(filename);

			// A zip file is its own archive, and no production check is made for it.
			if (filename.EndsWith(".zip"))
			{
				return new Prod(doc, filename, _formatter, archdir, _extractor, _extract_start);
			}

			Production prod		=  _formatter.GetProduction(doc);
			if (prod==null)
			{
				throw new XnfoException(filename + " : Not a production document.");
			}
			// Empty when the production names no archive file; the Prod then needs its run file to
			// lie in archdir.
			string arch = "";
			if (prod.archive != null && prod.archive.file !=null)
			{
				arch = archdir + @"\" + prod.archive.file;
			}

			return new Prod(doc, arch, _formatter, archdir, _extractor, _extract_start);
		}

		public void LoadResults(string filename)
		{
			_validator.Validate(filename);
			_doc = _loader.FromFile(filename);

			if (_doc==null)
			{
				throw new XnfoException("Not a valid result file.");
			}

			if (_doc.results == null)
			{
				throw new XnfoException("Not a valid result file.");
			}

        
			_title = _doc.results.party.name + " Results";
		}

		public string GetEntries(int level)
		{
			string list = "";

			if (_doc == null)
			{
				return list;
			}

			if (_doc.results == null)
			{
				return list;
			}

			Results results =  _doc.results;                
		
			list += results.party.name + "\n";
			CompoResults compo = results.compos[_result_category];
			list += "Competition : " + compo.category + "\n\n";

			if (level >= 1)
			{
				// The first c entries are replaced by blank lines, so each higher level reveals
				// one more of them while the layout stays put. With level 2 and 10 entries, c is
				// 2: two blank lines, then entries 2 to 9. Level 0 shows only the two headings.
				int c = Math.Min(MaxLevels-level, compo.entries.Length);
				for (int j=0; j<c; j++)
				{
					list += "\n" ;
				}

				for (int i=c; i<compo.entries.Length; i++)
				{
					Entry entry = compo.entries[i];
					list += entry.rank + " - ";

					foreach(Author author in entry.authors)
					{
						list += author + " - ";
					}

					list += entry.name  + "\n" ;
				}

			} 

			return list;
		} 

		public void NextCategory()
		{
			if (_doc==null)
				return;

			_result_category ++;

			if (_result_category >= _doc.results.compos.Length)
			{
				_result_category = _doc.results.compos.Length-1;
			}
		}

		public void PrevCategory()
		{
			if (_doc==null)
				return;

			_result_category --;

			if (_result_category < 0)
			{
				_result_category = 0;
			}
		}


		public string GetTitle()
		{
			return _title;
		}

		public PlayMode GetPlayMode()
		{
			return _playmode;
		}

		/// <summary>
		/// Wraps rather than clamps: any negative offset goes to the last prod and any offset past
		/// the end goes to the first. With 5 prods, 5 becomes 0 and -1 becomes 4.
		/// </summary>
		public int ClampProdOffset(int offset)
		{
			if (offset<0)
			{
				offset = _prodlist.Count-1;
			}

			if (offset>=_prodlist.Count)
			{
				offset = 0;
			}

			return offset;
		}

		public void NextProd()
		{
			_offset = ClampProdOffset(_offset+1);

			if (_prodlist.Count>0)
			{
				_current = (Prod)_prodlist[_offset];

				// Starts a background load of the next prod's screenshots, so they are likely
				// ready when it is reached; PrevProd does the same for the one before.
				Prod np = (Prod)_prodlist[ClampProdOffset(_offset+1)];
				np.LoadScreenshots(_device);
			}
		} 

		public void PrevProd()
		{
			_offset = ClampProdOffset(_offset-1);

			if (_prodlist.Count>0)
			{
				_current = (Prod)_prodlist[_offset];

				Prod pp = (Prod)_prodlist[ClampProdOffset(_offset-1)];
				pp.LoadScreenshots(_device);
			}
		}

		/// <summary>
		/// Moves both the prod and the results category, and each step does nothing in the mode it
		/// does not belong to.
		/// </summary>
		public void Next()
		{
			NextProd();
			NextCategory();
		}

		public void Prev()
		{
			PrevProd();
			PrevCategory();
		}

		public string GetProdText()
		{
			if (_current==null)
				return "<no prod>";

			return _formatter.FirstShownGeneral(_current._doc).Trim();
		}

		public Texture[] GetScreenshots()
		{
			if (_current == null)
				return null;

			// Null both when no prod is loaded and when its screenshots are not loaded yet.
			return _current.screenshots;
		}

		public void Run()
		{
			// Blocks until the started program exits.
			if (_current != null)
				_current.Run();
		}


	}
}
