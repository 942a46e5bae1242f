/*
 * Unpacks zip archives with SharpZipLib into a per-production folder named "Xnfo - " plus the
 * production name, under the directory given to SetExtractDirectory, which must be called first.
 * GetExtractedFilename only predicts where a matching entry lands on disk. ExtractArchiveSmart
 * uses that prediction to skip extraction when the file already exists. ExtractArchive and
 * ExtractFiles do the writing, and each on-disk path is built by GetEntryPath, which rejects entry
 * names that resolve outside the production folder.
 */
using System;
using System.Collections;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

namespace Xnfo
{
	public class Extractor
	{
		protected string _extract_dir;

		public Extractor()
		{
		}

		public void SetExtractDirectory( string dir ) {
			_extract_dir = dir;
		}

		/// <summary>
		/// Both paths are normalised and given a trailing separator, so the prefix test compares
		/// whole folder names. For example, dir "C:\x\Xnfo - A" with name "../b.txt" resolves to
		/// "C:\x\b.txt\", which doesn't start with "C:\x\Xnfo - A\", so it throws. The returned
		/// path is the unnormalised concatenation.
		/// </summary>
		private static string GetEntryPath( string dir, string name ) {
			string root = Path.GetFullPath( dir ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath( dir + "\\" + name ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
			if ( !full.StartsWith( root, StringComparison.OrdinalIgnoreCase ) ) {
				throw new Model.XnfoException( "Invalid entry name : " + name );
			}
			return dir + "\\" + name;
		}

		/// <summary>
		/// Matching is a case-insensitive suffix test and the first entry in archive order wins, so
		/// "demo.exe" matches "bin/Demo.EXE" but also "mydemo.exe". Nothing is written to disk
		/// here.
		/// </summary>
		public string GetExtractedFilename( string prodname, string archive, string filename ) {
			string filelower = filename.ToLower();
			
			string dir = _extract_dir + "\\Xnfo - " + prodname;
		
			using ( ZipFile z = new ICSharpCode.SharpZipLib.Zip.ZipFile( archive ) ) {
				foreach ( ZipEntry ze in z ) {
					if ( ze.Name.ToLower().EndsWith( filelower ) ) {
						return GetEntryPath( dir, ze.Name );
					}
				}
			}
		
			throw new Model.XnfoException( "No filename : " + filename + ", in the archive : " + archive );
		}

		/// <summary>
		/// The whole archive is extracted only when the predicted run file is missing; if that file
		/// already exists, nothing is refreshed.
		/// </summary>
		public string ExtractArchiveSmart( string prodname, string archive, string runfilename ) {
			string result = GetExtractedFilename( prodname, archive, runfilename );

			if ( !File.Exists( result ) ) {
				ExtractArchive( prodname, archive );
			}

			return result;
		}
		
		public void ExtractArchive( string prodname, string archive ) {
			string dir = _extract_dir + "\\Xnfo - " + prodname;

			Directory.CreateDirectory( dir );

			// Directory entries are created in a first pass so that each file stream in the second
			// pass opens inside a folder that already exists.
			using ( ZipFile z = new ICSharpCode.SharpZipLib.Zip.ZipFile( archive ) ) {
				foreach ( ZipEntry ze in z ) {
					if ( ze.IsDirectory ) {
						Directory.CreateDirectory( GetEntryPath( dir, ze.Name ) );
					}
				}

				foreach ( ZipEntry ze in z ) {
					if ( !ze.IsDirectory ) {
						try {
							// FileMode.Create overwrites existing files. The 1 MiB buffer is
							// copied until Read returns 0, and any failure is rethrown with the
							// entry name attached.
							using ( FileStream fs = new FileStream( GetEntryPath( dir, ze.Name ), FileMode.Create, FileAccess.Write ) )
							using ( Stream str = z.GetInputStream(ze) ) {
								byte[] buffer = new byte[ 1024 * 1024 ];
								int read = 0;
								do {
									read = str.Read( buffer, 0, buffer.Length );
									if ( read > 0 ) {
										fs.Write( buffer, 0, read );
									}
								} while ( read > 0 );
							}
						} catch ( Exception e ) {
							throw new Model.XnfoException( "Cannot extract file : " + ze.Name, e );
						}
					}
				}
			}

		}
		
		public string[] ExtractFiles( string prodname, string archive, string[] filenames ) {
			string dir = _extract_dir + "\\Xnfo - " + prodname;
		
			Directory.CreateDirectory( dir );

			using ( ZipFile z = new ICSharpCode.SharpZipLib.Zip.ZipFile( archive ) ) {
				foreach ( ZipEntry ze in z ) {
					if ( ze.IsDirectory ) {
						Directory.CreateDirectory( GetEntryPath( dir, ze.Name ) );
					}
				}

				// The requested names are lowercased once, so each entry name is compared
				// case-insensitively as a suffix.
				ArrayList lower_filenames = new ArrayList();
				foreach ( string fn in filenames ) {
					lower_filenames.Add( fn.ToLower() );
				}
				filenames = (string[])lower_filenames.ToArray( typeof( string ) );

				ArrayList extracted_filenames = new ArrayList();
		
				foreach ( ZipEntry ze in z ) {
					string zefn = ze.Name.ToLower();
					if ( !ze.IsDirectory ) {
						foreach ( string fn in filenames ) {
							// An entry that matches several requested names is written and listed
							// once per match, and the result follows archive order, not the order
							// of filenames.
							if ( zefn.EndsWith( fn ) ) {
								try {
									string realname = GetEntryPath( dir, ze.Name );
									using ( FileStream fs = new FileStream( realname, FileMode.Create, FileAccess.Write ) )
									using ( Stream str = z.GetInputStream(ze) ) {
										byte[] buffer = new byte[ 1024 * 1024 ];
										int read = 0;
										do {
											read = str.Read( buffer, 0, buffer.Length );
											if ( read > 0 ) {
												fs.Write( buffer, 0, read );
											}
										} while ( read > 0 );
									}
								
									extracted_filenames.Add( realname );
								} catch ( Exception e ) {
									throw new Model.XnfoException( "Cannot extract file : " + ze.Name, e );
								}
							}
						}
					}
				}
			
				return (string[])extracted_filenames.ToArray( typeof( string ) );
			}
		}
	}
}
