/*
 * Model exception that can report its whole chain of inner exception messages, outermost first,
 * each ending in a newline.
 */
using System;

namespace Xnfo.Model {
	public class XnfoException:System.Exception {
		public XnfoException(string message, Exception inner_exception):base(message, inner_exception) { }
		public XnfoException(string message):base(message) { }

		public static string GetFullMessage(Exception ex) {
			string retval = "";

			// A null argument gives an empty string.
			while(ex != null) {
				retval += ex.Message + "\n";
				ex = ex.InnerException;
			}

			return retval;
		}

		public string FullMessage {
			get { return GetFullMessage(this); }
		}
	}
}
