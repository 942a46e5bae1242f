/*
 * Validates an xnfo document, given as a file, a stream, or every .xnfo entry of a zip archive,
 * and throws XnfoException on the first problem. Each document goes through three checks in order.
 * First the raw XML root and its standard attribute are checked. Next the shared Loader parses the
 * document into an XnfoDocument, and the author, the unknown content the loader reports and the
 * presence of a production element are checked. Last, reflection walks the model to check fields
 * marked as url, email or filename. Because the second check reads the loader's lists of unknown
 * elements and attributes, it has to run right after the loader has parsed that same document.
 */
using System;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections;
using System.Reflection;
using System.Xml.Serialization;
using System.Globalization;
using Xnfo.Model;
using ICSharpCode.SharpZipLib.Zip;

namespace Xnfo
{
    public class Validator
    {
        /// <summary>
        /// Compared for exact float equality with the parsed standard attribute, so 1.1 and 1.10
        /// both pass while 1.0 fails.
        /// </summary>
        public const float XNFO_STANDARD = 1.1f;

        /// <summary>
        /// One Loader is reused for every validation, and TestXnfoDocument reads its lists of
        /// unknown elements and attributes.
        /// </summary>
        protected Loader loader;

        protected Regex email_regexp;
        protected Regex url_regexp;
        protected Regex filename_regexp;

        public Validator()
        {
            email_regexp = new Regex("^[-!#$%&'*+\\./0-9=?A-Z^_`a-z{|}~]+@[-!#$%&'*+\\\\0-9=?A-Z^_`a-z{|}~]+\\.[-!#$%&'*+\\./0-9=?A-Z^_`a-z{|}~]+$" );
            // The scheme must be http or ftp followed directly by ://, so an https address does
            // not match.
            url_regexp = new Regex("^(http|ftp)://[-!#$%&'*+\\\\0-9=?A-Z^_`a-z{|}~\\./:]+$");
            // The first character may not be / : * ? " < > or |. Later characters may include /
            // and backslash, so gfx/a.png passes while /a.png, C:\a.png and the empty string fail.
            filename_regexp = new Regex("^[^\\/:\\*\\?\"<>\\|][^:\\*\\?\"<>\\|]*$");

            loader = new Loader();
        }

        public void Validate(string filename)
        {
            // The extension test ignores case, so DEMO.ZIP is opened as an archive; any other name
            // is parsed as xnfo XML.
            if ( Regex.IsMatch( filename, @"\.zip$", RegexOptions.IgnoreCase ) )
                ValidateZip( filename );
            else
                ValidateXnfo( filename );
        }

        public void ValidateZip(string filename)
        {
            try
            {
                using ( ZipFile file = new ZipFile( filename ) )
                {
                    foreach(ZipEntry entry in file)
                    {
                        // Entries that do not end in .xnfo are skipped, so an archive with no xnfo
                        // entries passes without any check.
                        if ( Regex.IsMatch( entry.Name, @"\.xnfo$", RegexOptions.IgnoreCase ) == false )
                            continue;

                        Stream stream = file.GetInputStream( entry );

                        try {

                            TestXnfoStandard( stream, XNFO_STANDARD );

                            // The first stream was consumed by the XmlDocument load, so it is closed and
                            // a fresh stream is opened for the entry before handing it to the loader.
                            stream.Close();
                            stream = file.GetInputStream( entry );

                            XnfoDocument xnfo = loader.FromStream( stream );

                            TestXnfoDocument( xnfo );
                            TestXnfoWellformed( xnfo );

                        	stream.Close();

                        }catch(Exception e)
                        {
                            stream.Close();
                            // The entry name is added here, and the outer catch wraps this again
                            // with the archive name, so an entry failure nests two XnfoExceptions
                            // around the original cause.
                            throw new XnfoException("Invalid Xnfo Entry : "+entry.Name, e);
                        }

                    }
                }

            }catch(Exception e)
            {
                throw new XnfoException("Invalid Zip File : "+filename, e);
            }
        }

        public void ValidateXnfo(string filename)
        {
            try
            {
                // Test whether the Xnfo conforms to the Xnfo standard
                TestXnfoStandard( filename, XNFO_STANDARD );

    	        // Load the xnfo, into the xnfo model
                XnfoDocument xnfo = loader.FromXnfoFile( filename );

                // Test whether the Xnfo document is conform to the Xnfo standard
                TestXnfoDocument( xnfo );

                // Test whether the Xnfo document is well formed to contain all
    	        // required information
                TestXnfoWellformed( xnfo );

            }catch(Exception e)
            {
                 // Missing files and XML parse errors are wrapped here too, with the original
                 // exception kept as the inner one.
                 throw new XnfoException("Invalid Xnfo File : "+filename, e);
            }
        }

        public void ValidateXnfo(Stream stream)
        {
            try
            {
                TestXnfoStandard( stream, XNFO_STANDARD );

                // XmlDocument.Load has read the stream to its end, so it is rewound before the
                // loader parses it; a stream that cannot seek throws here, and that error is
                // wrapped below.
                stream.Seek(0, SeekOrigin.Begin);

                XnfoDocument xnfo = loader.FromStream( stream );

                TestXnfoDocument( xnfo );
                TestXnfoWellformed( xnfo );



            }catch(Exception e)
            {
                throw new XnfoException("Invalid Xnfo Stream", e);
            }
        }

        protected void TestXnfoStandard(string filename, float version)
        {
            XmlDocument xnfo = new XmlDocument();
            // With no resolver, external resources that the document refers to, such as a DTD, are
            // not fetched during the load.
            xnfo.XmlResolver = null;
	        xnfo.Load(filename);

            TestXnfoStandard(xnfo, version);
        }

        protected void TestXnfoStandard(Stream stream, float version)
        {
            XmlDocument xnfo = new XmlDocument();
            xnfo.XmlResolver = null;
	        xnfo.Load( stream );

            TestXnfoStandard(xnfo, version);
        }

        protected void TestXnfoStandard(XmlDocument doc, float version)
        {
	        // The XML declaration, comments and whitespace nodes before the root are skipped until
	        // the first element node.
	        XmlNode root = doc.FirstChild;

	        for( ; root != null; root = root.NextSibling )
	        {
		        if ( root.NodeType == XmlNodeType.Element)
			        break;
	        }

	        if ( root == null )
		        throw new XnfoException("No root element found.");

	        // The name match is exact and case-sensitive, so a root named XNFO or with a prefix is
	        // rejected.
	        if (! ( root.Name == "xnfo" ) )
		        throw new XnfoException("Root node is not an 'xnfo' tag.");

	        XmlNode standard = root.Attributes.GetNamedItem("standard");

	        if ( standard == null )
		        throw new XnfoException("Does not containt 'standard' field.");

	        // Invariant parsing reads 1.1 the same way under any culture; a non-numeric value
	        // throws FormatException, which the callers wrap.
	        if ( float.Parse(standard.Value, NumberFormatInfo.InvariantInfo) != version )
                throw new XnfoException("This version of Xnfo is not supported");
        }

        protected void TestXnfoDocument(XnfoDocument xnfo)
        {
            // The author must be present and must also pass the email check below.
            if ( xnfo.author == null )
		        throw new XnfoException("No 'xnfo' author attribute tag found.");

            CheckEmail( xnfo.author );

            // Every unknown element goes into one message with its line and position before
            // anything is thrown.
            if ( loader.TrashedElements != null )
            {
                string message = "Unknown elements found :";

                foreach(XmlElementEventArgs element in loader.TrashedElements)
                    message += "\n\tName : " + element.Element.Name + ", " +
                               "Line : " + element.LineNumber + ", " + 
                               "Position : " + element.LinePosition;

		        throw new XnfoException( message );
            }

        	if ( loader.TrashedAttributes != null )
            {
                string message = "Unknown attributes found :";

                foreach(XmlAttributeEventArgs attribute in loader.TrashedAttributes)
                    message += "\n\tName : " + attribute.Attr.Name + ", " +
                               "Line : " + attribute.LineNumber + ", " + 
                               "Position : " + attribute.LinePosition;

		        throw new XnfoException( message );
            }


            // Any one production element is enough to accept the document; with none of these six
            // set, it fails.
            if( xnfo.demo != null) return;
            if( xnfo.graphic != null) return;
            if( xnfo.music != null) return;
            if( xnfo.video != null) return;
            if( xnfo.results != null) return;
            if( xnfo.demoshow != null) return;           

            throw new XnfoException("No production tag found.");
        }

        protected void TestXnfoWellformed(XnfoDocument xnfo)
        {
            // The walk is breadth-first, with index 0 as the head of the queue. Nothing records
            // which objects were already seen, so a model object reachable by two paths is checked
            // twice.
            ArrayList toVisit = new ArrayList();

            toVisit.Add(xnfo);

            while ( toVisit.Count > 0 )
            {
                object item = toVisit[0];
                toVisit.RemoveAt(0);

		        Type model = item.GetType();
		        // GetFields with no binding flags returns public fields only, both static and
		        // instance; static ones are filtered out below.
		        foreach (FieldInfo info in model.GetFields())
		        {
			        // Only public fields are required. Public static variables
			        // are not.
			        if ( info.IsPublic && !info.IsStatic && ( info.GetValue(item) != null ))
			        {
                        // Only the three exact attribute types below trigger a check; other
                        // XnfoAttribute types on a field are ignored.
                        Object[] attribs = info.GetCustomAttributes(typeof(XnfoAttribute), true);

                        foreach(Object attrib in attribs)
                        {
        				    if (attrib.GetType() == typeof(XnfoUrl))
                            {
                                CheckUrl( (string)info.GetValue(item) );
                            }
                            else if(attrib.GetType() == typeof(XnfoEmail))
                            {
                                CheckEmail( (string)info.GetValue(item) );
                            }
                            else if(attrib.GetType() == typeof(XnfoFilename))
                            {
                                XnfoFilename field = (XnfoFilename)attrib;

                                if(field.HasExtensions())
                                    CheckFilename( (string)info.GetValue(item), field.GetExtensions() );
                                else
                                    CheckFilename( (string)info.GetValue(item) );
                            }
                        }

                        // Each array element is queued on its own so that model objects inside
                        // collections get their fields checked too.
                        if (info.FieldType.IsArray == true)
                        {
        			        Array array = (Array) info.GetValue(item);
        			        IEnumerator enu = array.GetEnumerator();
        			        while(enu.MoveNext())
                            {
                                toVisit.Add(enu.Current);
                            }
                        }

                        // The field value itself, including an array or a string, is queued as
                        // well; null values never reach this point because of the outer test.
                        Object o = info.GetValue(item);
                        if ( o != null )
                        {
                            toVisit.Add(o);
                        }
                    }
                }
            }
        }

        public void CheckEmail(string email)
        {
            string s = email.Replace("(at)","@").Replace("(dot)",".");

            if ( email_regexp.IsMatch( s ) == false )
                throw new XnfoException("Malformed email : " + email + ".");
        }

        public void CheckUrl(string url)
        {
            if ( url_regexp.IsMatch( url ) == false )
                throw new XnfoException("Malformed url : " + url + ".");
        }

        public void CheckFilename(string filename)
        {
            if ( filename_regexp.IsMatch( filename ) == false )
                throw new XnfoException("Malformed filename : " + filename + ".");
        }

        public void CheckFilename(string filename, string[] extensions)
        {
            // The name must pass the general filename rule and end in one of the extensions. The
            // test is case-sensitive, so A.PNG fails for png. Extensions are escaped, so tar.gz
            // matches literally. An empty extension list always throws.
            if ( filename_regexp.IsMatch( filename ) )
                foreach(string extension in extensions)
                    if ( Regex.IsMatch( filename, @"\." + Regex.Escape(extension) + "$" ) )
                        return;

		    throw new XnfoException("Malformed filename (" + string.Join(", ", extensions) + ") : " + filename + ".");

        }

        /// <summary>
        /// The same rules apply with one allowed extension: a.xm passes for xm, but a.XM or a.xml
        /// does not.
        /// </summary>
        public void CheckFilename(string filename, string extension)
        {
            if ( filename_regexp.IsMatch( filename ) &&
                 Regex.IsMatch( filename, @"\." + Regex.Escape(extension) + "$" ) )
                return;

		    throw new XnfoException("Malformed filename (" + extension + ") : " + filename + ".");
        }
    }
}
