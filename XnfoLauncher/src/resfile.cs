using System;
using System.IO;
using System.Resources;

namespace XnfoLauncher
{
public class XnfoRes
{
    public XnfoRes()
    {}
    
    /// <summary>
    /// Returns a read-only stream over the first embedded resource whose key ends the given name;
    /// key "logo.bmp" matches "data/logo.bmp". Null when no key does.
    /// </summary>
    public static Stream GetFileStream(string filename)
    {
	ResourceManager rmXnfo =
	    new ResourceManager(typeof(XnfoRes));
	
	ResourceSet rs = rmXnfo.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture,
                                               true, false);
	
	System.Collections.IDictionaryEnumerator i = rs.GetEnumerator();
	while (i.MoveNext())
	{
	    if (filename.EndsWith((string)i.Key))
	    {
		byte[] buffer = (byte[]) i.Value;
		return new MemoryStream(buffer,0,buffer.Length,false,false);
	    }
	}
	return null;
    }
};

public enum PlayMode
{
    First_Shown,
    Replayed,
    Demoshow,
    Results
};

}
