/*
 * Turns a parsed XnfoDocument into plain-text summaries made of "key : value" lines. GetProduction
 * picks the production that the document-level methods format. FirstShownComplete extends the text
 * of FirstShownGeneral with credits, greetings and messages. Names and enum-like values print
 * through their ToString, which returns the element text.
 */
using System;

using Xnfo.Model;

namespace Xnfo {
	public class Formatter {
		public Formatter() {}

		public string FirstShownGeneral( XnfoDocument xnfo ) {
			Production prod = GetProduction( xnfo );
			if ( prod != null ) {
				return FirstShownGeneral( prod );
			}

			// Returned when the document holds none of demo, graphic, music or video.
			return "Unable to format";
		}
		
		public string FirstShownComplete( XnfoDocument xnfo ) {
			Production prod = GetProduction( xnfo );
			if ( prod != null ) {
				return FirstShownComplete( prod );
			}

			return "Unable to format";
		}

		/// <summary>
		/// Trims surrounding whitespace, then removes every tab, inner ones too, so "\t a\tb \n"
		/// becomes "ab". text must not be null.
		/// </summary>
		public string ReformatText( string text ) {
			string result = text.Trim();
			result = result.Replace( "\t", "" );
			return result;
		}
		
		public string FirstShownGeneral( Production prod ) {
			string result = "";

			if ( prod.name != null ) {
				result += "name : " + prod.name + "\n"; 
			}

			if ( prod.authors != null ) {
				foreach ( Author auth in prod.authors ) {
					result += "author : " + auth + "\n";
				}
			}

			if ( prod.support != null ) {
				foreach ( Support supp in prod.support ) {
					result += "platform : " + supp.platform + "\n";
				}
			}

			// A compo category takes precedence. The production category is printed only when
			// there is no compo or the compo's category is null, so a Video without a compo prints
			// "category : video".
			if ( prod.compo != null ) {
				if ( prod.compo.category != null ) {
					result += "compo category : " + prod.compo.category + "\n";
				} else if ( prod.category != null ) {
					result += "category : " + prod.category + "\n";
				}
		
				if ( prod.compo.messages != null ) {
					foreach ( TextMessage tm in prod.compo.messages ) {
						// Only messages addressed to "audience" (exact, case-sensitive match) are
						// shown in the general summary.
						if ( tm.to == "audience" ) {
							result += ReformatText( tm.text ) + "\n";
						}
					}
				}
			} else if ( prod.category != null ) {
				result += "category : " + prod.category + "\n";
			}

			return result;
		}
		
		public string FirstShownComplete( Production prod ) {
			string result = FirstShownGeneral( prod );

			if ( prod.credits != null ) {
				result += "full credits :\n";
				foreach ( Credit cred in prod.credits ) {
					// Only the credit's name is printed, not its work text or email.
					result += cred.name + "\n";
				}
			}

			if ( prod.greetings != null ) {
				result += "greetings :\n";
				foreach ( Author auth in prod.greetings ) {
					result += auth.name + "\n";
				}
			}
			
			if ( prod.messages != null ) {
				result += "messages :\n"; 
				foreach ( TextMessage tmsg in prod.messages ) {
					// A from/to header line is written only when at least one of the two is set;
					// the message body always follows.
					if ( tmsg.from != null || tmsg.to != null ) {
						if ( tmsg.from != null ) {
							result += " from : " + tmsg.from;
						}

						if ( tmsg.to != null ) {
							result += " to : " + tmsg.to;
						}

						result += "\n";
					}
						
					result += ReformatText( tmsg.text ) + "\n";
				}
			}
			
			return result;
		}

		/// <summary>
		/// Builds the lowercased authors, each followed by " - ", then the name. Groups "Pipidemic"
		/// and "Epidemic" with name "Rate Away" give "pipidemic - epidemic - rate away". Returns ""
		/// when no production is found.
		/// </summary>
		public string GetName( XnfoDocument xnfo ) {
			string result = "";
			
			Production prod = GetProduction( xnfo );

			if ( prod != null ) {
				if ( prod.authors != null ) {
					foreach ( Author auth in prod.authors ) {
						result += auth.name.ToLower() + " - ";
					}
				}
				
				if ( prod.name != null ) {
					result += prod.name.ToLower();
				}
			}

			return result;
		}

		/// <summary>
		/// Checks in the fixed order demo, graphic, music, video and returns the first non-null
		/// one; demoshow and results are never returned.
		/// </summary>
		public Production GetProduction( XnfoDocument xnfo ) {
			if ( xnfo.demo != null ) {
				return xnfo.demo;
			}
			
			if ( xnfo.graphic != null ) {
				return xnfo.graphic;
			}
			
			if ( xnfo.music != null ) {
				return xnfo.music;
			}

			if ( xnfo.video != null ) {
				return xnfo.video;
			}
			
			return null;
		}
	}
}
