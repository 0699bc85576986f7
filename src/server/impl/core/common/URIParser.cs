using System;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;


namespace com.dalrilia.server.impl.core.common
{
	/// <summary>
	/// Class to parse a url into its various components in accordance with RFC2396.
	/// <p/>
	/// Given a URI such as:
	/// 
	///      "http://tempuri.org:80/Spain/docs/test.htm?q=foo&s=bar#anchor"
	/// <p/>
	/// FindURIReferenceEnd() and associated methods will pick out the "interesting" parts of the URI by keeping
	/// track of their start and end positions.
	/// <p/>
	/// This URIParser uses a state transition table format to parse the passed in URI.  The states are defined
	/// by a collection of integer constants.  Valid state transitions are defined by the switch in FindURIReferenceEnd()
	/// with each case defining a state.
	/// </summary>
	public class URIParser
	{
		/// <summary> Parser states are defined by the following constants.  These are integers marking each state in a
		/// FAUE parser DFA.
		/// *
		/// </summary>
		//The beginning of the URL  - this is the first part of the URL we are trying to find.
		private const int FAUEState_Begin = 1;
		//Scheme - this is the second part of the URL we are trying to find, it ends with a colon.
		private const int FAUEState_Scheme = 2;
		//Hierarchical part - this is the third part of the URL we are trying to find, '//' or '/' signals the start of this DFA.
		//This state is really endlessly looped with various events,  meaning there might be an authority, path, query, fragment.
		private const int FAUEState_HierPartBegin = 3;
		//Authority - this is the fourth part of the URL we are trying to find, it is terminated by a '/', '?' or '#'.
		private const int FAUEState_Authority = 4;
		//Path - this is the fifth part of the URL we are trying to find, it is terminated by a '?' or '#'.
		private const int FAUEState_Path = 5;
		//Query - this is the sixth part of the URL we are trying to find, it is terminated by a '#'.
		private const int FAUEState_Query = 6;
		//Fragment - the final part of the URL we are tring to find.
		private const int FAUEState_Fragment = 7;

		/// <summary> These are other constants used by the URLParser</summary>
		private const System.String STR_COLON = ":";
		private const System.String STR_SLASH = "/";

		/// <summary> These are member vars that denote the URI and the locations of various parts of the URI.</summary>
		private System.String m_strURI = null;
		private int m_intSchemeStart = - 1;
		private int m_intSchemeEnd = - 1;
		private int m_intAuthStart = - 1;
		private int m_intAuthEnd = - 1;
		private int m_intPathStart = - 1;
		private int m_intPathEnd = - 1;
		private int m_intQueryStart = - 1;
		private int m_intQueryEnd = - 1;
		private int m_intFragStart = - 1;
		private int m_intFragEnd = - 1;
		
		/// <summary> The logger wraps all logging mechanisms for URIParser related tasks</summary>
		private static OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Core, typeof(URIParser));

		/// <summary> Creates an instance of the URIParser with the given uri that will be parsed.</summary>
		/// <param name="uri">The URI that will be parsed into its various components.</param>
		public URIParser(System.String uri)
		{
			this.m_strURI = uri;
		}

		#region URIParser Logic

		/// <summary>
		/// Finds the indices of the parts of a URL.
		/// 
		/// This FindURIReferenceEnd() function finds the boundaries of the different
		/// parts of a URI according to RFC2396.
		/// 
		/// It is based on Tim Berners-Lee's 
		/// Finite-state machine for parsing URIs as described in 
		/// http://www.w3.org/Addressing/URL/4_3_Parse_spec.html#3.3
		/// with a couple modifications according to the RFC.
		/// 
		/// Consider a URL string as being divided into 5 segments:
		/// scheme, auth, path, query and fragment.  The string begins
		/// with a scheme (if there is one), followed by an auth,
		/// path, query, and fragment.
		/// 
		/// If we want to traverse from the beginning of the string to its
		/// end, we will pass through the different segments, starting with
		/// the scheme.  
		/// 
		/// The prefix is initialized to "begin" before we start parsing the URL
		/// string.  The DFA automata determines where
		/// the scheme, auth, path, query, and fragment
		/// end in the URL and records it.
		/// 
		/// Start at the beginning and see if it references a scheme (such as Http or FTP)
		/// directly -- we do this by making sure the string is not relative.  If it is
		/// a relative URI, we go to the beginning of the Path.
		/// </summary>
		public virtual void  FindURIReferenceEnd()
		{
			//make sure the passed in uri is non null
			if (this.m_strURI == null)
			{
				throw new XPException("OKUriParser.FindURIReferenceEnd() called with a null URL.");
			}
			//find the current state
			int eState = FAUEState_Begin;
			//iterate over the passed in uri looking for the end of all its different parts (scheme,auth,path,query etc...)
			int i = 0;
			// Each state advances i itself, and some transitions switch state without consuming a
			// character so that the new state can examine the same character again.
			for (; i < this.m_strURI.Length; /* i is incremented by hand*/)
			{
				//find the DFA state that we are in and switch appropriately
				switch (eState)
				{
					case FAUEState_Begin:
						/** 
						* the first two chars might be '//', either slash could be '/', '#' or '?'
						* - the char might be '<', '_', ',', ' ' or something else 
						*/

						System.String sTwoChars;
						// Near the end of the string only one character may remain, so the
						// two-character lookahead shrinks instead of reading past the end.
						if (this.m_strURI.Length - i < 2)
						{
							sTwoChars = XPStringUtility.Substring(m_strURI,i);
						}
						else
						{
							sTwoChars = XPStringUtility.Substring(m_strURI, i, i + 2);
						}
						//if we have found our first "//", then this is the start of the authority, move along
						if (0 == XPStringUtility.Compare(sTwoChars, "//"))
						{
							// The authority starts after the "//", so a network-path reference
							// such as "//host/p" has an authority but no scheme.
							i += 2;
							this.m_intAuthStart = i;
							eState = FAUEState_Authority;
						}
							//if we have found our first '/', this is probably the start of a path, lets see if we should proceed along
						else if ('/' == XPStringUtility.CharAt(this.m_strURI, i))
						{
							// The path start includes the leading slash, and the slash is consumed
							// before moving on.
							this.m_intPathStart = i;
							i++;
							eState = FAUEState_Path;
						}
							//if we have found our first '#', this could very well be the end of the URI which didn't really need a fragment
						else if ('#' == XPStringUtility.CharAt(this.m_strURI, i))
						{
							// The fragment start skips the '#', so the fragment text itself
							// excludes the delimiter.
							this.m_intFragStart = i + 1;
							i++;
							eState = FAUEState_Fragment;
						}
						else
						//if we hit this case there is not an authority decription in the uri, lets skip over it, and see if its a path we are looking for after the scheme.
						{
							// a URL that doesn't start with '//' or '/' must start with a scheme
							eState = FAUEState_Scheme;
						}
						
						break;

					case FAUEState_Scheme:
						//if we hit a colon, we know the scheme was just terminated, lets see if there is an authority we can look for it, it should start after the colon
						if (':' == XPStringUtility.CharAt(this.m_strURI, i))
						{
							// found the end of the scheme
							this.m_intSchemeStart = 0;
							this.m_intSchemeEnd = i;
							eState = FAUEState_HierPartBegin;
							i++;
						}
							//if we hit a slash, a #, or a ?, this scheme really must be the path, lets start to try and look for it no matter if we find the path or not
						else if ('/' == XPStringUtility.CharAt(this.m_strURI, i) || '#' == XPStringUtility.CharAt(this.m_strURI, i) || '?' == XPStringUtility.CharAt(this.m_strURI, i))
						{
							//path begins
							this.m_intPathStart = 0;
							eState = FAUEState_Path;
							// This break only leaves the switch; the loop runs again and the path
							// state reads the same character.
							break;
						}
						else
						{
							i++;
						}
						
						break;

					case FAUEState_HierPartBegin:
						//this is just like the beginning state, but it only appears after a scheme is found, meaning we don't have to double-start-slash to start with it
						System.String s2;
						if (this.m_strURI.Length - i < 2)
						{
							s2 = XPStringUtility.Substring(m_strURI, i);
						}
						else
						{
							s2 = XPStringUtility.Substring(m_strURI, i, i + 2);
						}
						//if we have found our first "//", then this is the authority
						if (0 == XPStringUtility.Compare(s2, "//"))
						{
							i += 2;
							this.m_intAuthStart = i;
							eState = FAUEState_Authority;
						}
							//if we have found our first '/', this is probably the start of a path, lets see if we should proceed along
						else if ('/' == XPStringUtility.CharAt(this.m_strURI, i))
						{
							this.m_intPathStart = i;
							i++;
							eState = FAUEState_Path;
						}
						else
						{
							//this is an opaque URI part
							this.m_intPathStart = i;
							eState = FAUEState_Path;
							logger.Debug("URIParser.FindURIReferenceEnd : Looks like we are in an opaque path");
						}
						
						break;

					case FAUEState_Authority:
						//if we encounter a slash, we know the authority has come to an end, and that we should look for a path
						if ('/' == XPStringUtility.CharAt(this.m_strURI, i))
						{
							// authority ends, path begins
							this.m_intAuthEnd = i;
							// The slash that ends the authority also starts the path, so the path
							// keeps its leading "/".
							this.m_intPathStart = i;
							eState = FAUEState_Path;
						}
							//if we encoundared a ?, we know that the authority has come to an end, and that we should look for a query string (this url has no path)
						else if ('?' == XPStringUtility.CharAt(this.m_strURI, i))
						{
							// authority ends, query begins
							this.m_intAuthEnd = i;
							// If the query follows the authority directly, the path start stays
							// -1, which URIInfo reports as "/".
							this.m_intQueryStart = i + 1;
							eState = FAUEState_Query;
						}
							// if we found a # instead, we know that this is the end of the url with an empty path and empty query string -- just a resource at a particular point
						else if ('#' == XPStringUtility.CharAt(this.m_strURI, i))
						{
							// authority ends, fragment begins
							this.m_intAuthEnd = i;
							this.m_intFragStart = i + 1;
							eState = FAUEState_Fragment;
						}
						// Every character is consumed in this state, including the delimiter that
						// changed the state.
						i++;
						break;

					case FAUEState_Path:
						if ('?' == XPStringUtility.CharAt(this.m_strURI, i))
						{
							this.m_intPathEnd = i;
							this.m_intQueryStart = i + 1;
							eState = FAUEState_Query;
						}
						else if ('#' == XPStringUtility.CharAt(this.m_strURI, i))
						{
							this.m_intPathEnd = i;
							this.m_intFragStart = i + 1;
							eState = FAUEState_Fragment;
						}
						i++;
						break;

					case FAUEState_Query:
						if ('#' == XPStringUtility.CharAt(this.m_strURI, i))
						{
							this.m_intQueryEnd = i;
							this.m_intFragStart = i + 1;
							eState = FAUEState_Fragment;
						}
						i++;
						break;

					case FAUEState_Fragment:
						i++;
						break;
				}
			}
			
			//threw in a case stmt in case we've been a little asleep at the wheel.
			switch (eState)
			{
				// These final states close whatever segment was still open when the input ran out.
				case FAUEState_Begin:
				case FAUEState_Scheme: 
					// Reaching the end without a colon or delimiter means the whole string is one
					// relative path, such as "page.htm".
					this.m_intPathStart = 0;
					this.m_intPathEnd = i;
					break;
				
				case FAUEState_Authority: 
					this.m_intAuthEnd = i;
					this.m_intPathStart = i;
					this.m_intPathEnd = i;
					break;
				
				// Path is the only segment whose end is also set when the loop stops; the query
				// and fragment ends are likewise set when they reach the end.
				case FAUEState_Path: 
					this.m_intPathEnd = i;
					break;
				
				case FAUEState_Query: 
					this.m_intQueryEnd = i;
					break;
				
				case FAUEState_Fragment: 
					this.m_intFragEnd = i;
					break;
			}
		}

		/// <summary> Returns the int corresponding to the end of the auth string.</summary>
		public virtual int getAuthEnd()
		{
			return this.m_intAuthEnd;
		}
		
		/// <summary> Returns the int corresponding to the start of the auth string.</summary>
		public virtual int getAuthStart()
		{
			return this.m_intAuthStart;
		}
		
		/// <summary> Returns the int corresponding to the end of the fragment string.</summary>
		public virtual int getFragEnd()
		{
			return this.m_intFragEnd;
		}
		
		/// <summary> Returns the int corresponding to the start of the fragment string.</summary>
		public virtual int getFragStart()
		{
			return this.m_intFragStart;
		}
		
		/// <summary> Returns the int corresponding to the end of the path string.</summary>
		public virtual int getPathEnd()
		{
			return this.m_intPathEnd;
		}
		
		/// <summary> Returns the int corresponding to the start of the path string.</summary>
		public virtual int getPathStart()
		{
			return this.m_intPathStart;
		}
		
		/// <summary> Returns the int corresponding to the end of the query string.</summary>
		public virtual int getQueryEnd()
		{
			return this.m_intQueryEnd;
		}
		
		/// <summary> Returns the int corresponding to the start of the query string.</summary>
		public virtual int getQueryStart()
		{
			return this.m_intQueryStart;
		}
		
		/// <summary> Returns the int corresponding to the end of the scheme string.</summary>
		public virtual int getSchemeEnd()
		{
			return this.m_intSchemeEnd;
		}
		
		/// <summary> Returns the int corresponding to the start of the scheme string.</summary>
		public virtual int getSchemeStart()
		{
			return this.m_intSchemeStart;
		}
		
		/// <summary> Returns the uri that was passed in at construction.</summary>
		public virtual System.String getM_strURI()
		{
			return this.m_strURI;
		}
		
		/// <summary>
		/// Checks to see if a character is a URI character.
		/// </summary>
		private bool IsURIChar(char c)
		{
			// '#' is accepted on top of the reserved and unreserved sets, so a fragment delimiter
			// counts as valid.
			bool bOut = (IsUnreservedChar(c) || IsReservedChar(c) || '%' == c || '#' == c);
			return bOut;
		}
		
		/// <summary>
		/// Checks to see if a character is a unreserved character as defined by the RFC.
		/// </summary>
		/// <param name="c"></param>
		private bool IsUnreservedChar(char c)
		{
			bool bOut = XPCharacterUtility.IsLetterOrDigit(c) || '-' == c || '_' == c || '.' == c || '!' == c || '~' == c || '*' == c || '\'' == c || '(' == c || ')' == c;
			return bOut;
		}
		
		/// <summary>
		/// Checks to see if this character is a reserved character as defined by the RFC.
		/// </summary>
		/// <param name="c"></param>
		private bool IsReservedChar(char c)
		{
			bool bOut = (';' == c || '/' == c || '?' == c || ':' == c || '@' == c || '&' == c || '=' == c || '+' == c || '$' == c || ',' == c);
			return bOut;
		}
		
		#endregion


	}
}
