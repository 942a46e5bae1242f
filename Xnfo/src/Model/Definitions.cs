/*
 * Marker attributes that tag model members as URLs, email addresses or filenames, and XnfoFilename
 * can also carry a list of extensions. XmlSerializer ignores them, so they leave the XML shape
 * unchanged.
 */
using System;

namespace Xnfo.Model
{
	[AttributeUsage(
		AttributeTargets.Assembly | AttributeTargets.Module |
		AttributeTargets.Class | AttributeTargets.Struct |
		AttributeTargets.Enum | AttributeTargets.Constructor |
		AttributeTargets.Method | AttributeTargets.Property |
		AttributeTargets.Field | AttributeTargets.Event |
		AttributeTargets.Interface | AttributeTargets.Parameter |
		AttributeTargets.Delegate | AttributeTargets.ReturnValue
	)] public class XnfoAttribute : Attribute {
		public XnfoAttribute() {}
	}

	public class XnfoUrl : XnfoAttribute {
		public XnfoUrl() {}
	}
	
	public class XnfoEmail : XnfoAttribute {
		public XnfoEmail() {}
	}
	
	public class XnfoFilename : XnfoAttribute {
		protected string[] _extensions;
		
		public XnfoFilename() {}
		/// <summary>
		/// A bare [XnfoFilename] binds to the parameterless constructor, so HasExtensions is false;
		/// passing a list of extensions makes it true.
		/// </summary>
		public XnfoFilename( params string[] extensions ) { _extensions = extensions; }
		
		public bool HasExtensions() { return ( _extensions != null ); }
		public string[] GetExtensions() { return _extensions; }
	}
}
