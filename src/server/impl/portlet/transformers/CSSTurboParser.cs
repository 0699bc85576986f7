/*
 * Splits CSS text into a list of MarkupFragment objects. Each URL inside url(...) or after @import
 * goes to TurboParser.ProcessURL, and the text around it is kept as literal fragments. A
 * character-level state machine finds where each URL starts and ends; it is built once on shared
 * static states when the single m_parser instance is constructed. Transform walks the text one
 * character at a time through that machine, keeping its position only in locals, and cuts a
 * fragment whenever it enters a state with ID 1 or 2.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.core.common;
using com.dalrilia.server.impl.portlet.providers;
using com.dalrilia.openlog;
using System;
namespace com.dalrilia.server.impl.portlet.transformers
{
	public class CSSTurboParser : ITransformer
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Transformers, typeof(CSSTurboParser));

		private static readonly FSMState s0 = new FSMState();

		private static readonly FSMState s1 = new FSMState();

		private static readonly FSMState s2 = new FSMState();

		private static readonly FSMState s3 = new FSMState();

		private static readonly FSMState s8 = new FSMState();

		private static readonly FSMState s9 = new FSMState();

		private static readonly FSMState s10 = new FSMState();

		/// <summary>
		/// The first character of a URL lands in s21 (unquoted), s22 (after ') or s23 (after ").
		/// These three are built with 1, the value Transform treats as a URL start.
		/// </summary>
		private static readonly FSMState s21 = new FSMState(1);

		private static readonly FSMState s22 = new FSMState(1);

		private static readonly FSMState s23 = new FSMState(1);

		/// <summary>
		/// s49 is entered by the character that ends a URL and is the only state built with 2.
		/// s50–s52 consume the remaining URL characters until then.
		/// </summary>
		private static readonly FSMState s49 = new FSMState(2);

		private static readonly FSMState s50 = new FSMState();

		private static readonly FSMState s51 = new FSMState();

		private static readonly FSMState s52 = new FSMState();

		private static readonly FSMState s100 = new FSMState();

		private static readonly FSMState s101 = new FSMState();

		private static readonly FSMState s102 = new FSMState();

		private static readonly FSMState s103 = new FSMState();

		private static readonly FSMState s104 = new FSMState();

		private static readonly FSMState s105 = new FSMState();

		private static readonly FSMState s106 = new FSMState();

		/// <summary>
		/// This field is declared after the state fields, so static initialization has created them
		/// before the constructor wires their transitions. Placed above them, state.Set would run
		/// on null.
		/// </summary>
		public static readonly CSSTurboParser m_parser = new CSSTurboParser();

		private const int S_URL_BEGIN = 1;

		private const int S_URL_END = 2;

		private CSSTurboParser()
		{
			// The second argument of Set is the state for any character without an explicit
			// transition. For example, in url(x.png) the characters u, r, l, ( walk
			// s0→s1→s2→s3→s8, x enters s21, ".png" stays in s50 and ')' enters s49.
			FSMState state = CSSTurboParser.s0;
			FSMTransition[] transitions = new FSMTransition[2];
			transitions[0] = new FSMTransition('u', CSSTurboParser.s1);
			transitions[1] = new FSMTransition('@', CSSTurboParser.s100);
			state.Set(transitions, CSSTurboParser.s0);
			state = CSSTurboParser.s1;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('r', CSSTurboParser.s2);
			state.Set(transitions, CSSTurboParser.s0);
			state = CSSTurboParser.s2;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('l', CSSTurboParser.s3);
			state.Set(transitions, CSSTurboParser.s0);
			state = CSSTurboParser.s3;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('(', CSSTurboParser.s8);
			state.Set(transitions, CSSTurboParser.s0);
			state = CSSTurboParser.s8;
			transitions = new FSMTransition[4];
			// An immediate ')' here, or an immediate closing quote in s9 or s10, is an empty URL
			// and returns to s0 untagged. Spaces before the URL keep the machine in s8.
			transitions[0] = new FSMTransition(')', CSSTurboParser.s0);
			transitions[1] = new FSMTransition('\'', CSSTurboParser.s9);
			transitions[2] = new FSMTransition('"', CSSTurboParser.s10);
			transitions[3] = new FSMTransition(' ', CSSTurboParser.s8);
			state.Set(transitions, CSSTurboParser.s21);
			state = CSSTurboParser.s9;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('\'', CSSTurboParser.s0);
			state.Set(transitions, CSSTurboParser.s22);
			state = CSSTurboParser.s10;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('"', CSSTurboParser.s0);
			state.Set(transitions, CSSTurboParser.s23);
			state = CSSTurboParser.s21;
			transitions = new FSMTransition[2];
			// An unquoted URL ends at its first space or ')', so url(a b) yields only "a".
			transitions[0] = new FSMTransition(' ', CSSTurboParser.s49);
			transitions[1] = new FSMTransition(')', CSSTurboParser.s49);
			state.Set(transitions, CSSTurboParser.s50);
			state = CSSTurboParser.s22;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('\'', CSSTurboParser.s49);
			state.Set(transitions, CSSTurboParser.s51);
			state = CSSTurboParser.s23;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('"', CSSTurboParser.s49);
			state.Set(transitions, CSSTurboParser.s52);
			// After a URL a 'u' restarts the url match directly, because falling back to s0 would
			// consume that 'u' without moving to s1.
			state = CSSTurboParser.s49;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('u', CSSTurboParser.s1);
			state.Set(transitions, CSSTurboParser.s0);
			state = CSSTurboParser.s50;
			transitions = new FSMTransition[2];
			transitions[0] = new FSMTransition(' ', CSSTurboParser.s49);
			transitions[1] = new FSMTransition(')', CSSTurboParser.s49);
			state.Set(transitions, CSSTurboParser.s50);
			state = CSSTurboParser.s51;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('\'', CSSTurboParser.s49);
			state.Set(transitions, CSSTurboParser.s51);
			state = CSSTurboParser.s52;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('"', CSSTurboParser.s49);
			state.Set(transitions, CSSTurboParser.s52);
			state = CSSTurboParser.s100;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('i', CSSTurboParser.s101);
			state.Set(transitions, CSSTurboParser.s0);
			state = CSSTurboParser.s101;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('m', CSSTurboParser.s102);
			state.Set(transitions, CSSTurboParser.s0);
			state = CSSTurboParser.s102;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('p', CSSTurboParser.s103);
			state.Set(transitions, CSSTurboParser.s0);
			state = CSSTurboParser.s103;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('o', CSSTurboParser.s104);
			state.Set(transitions, CSSTurboParser.s0);
			state = CSSTurboParser.s104;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('r', CSSTurboParser.s105);
			state.Set(transitions, CSSTurboParser.s0);
			state = CSSTurboParser.s105;
			transitions = new FSMTransition[1];
			transitions[0] = new FSMTransition('t', CSSTurboParser.s106);
			state.Set(transitions, CSSTurboParser.s0);
			// After "@import" and any spaces, a quote starts a quoted URL and 'u' starts url(...);
			// any other character abandons the match.
			state = CSSTurboParser.s106;
			transitions = new FSMTransition[4];
			transitions[0] = new FSMTransition('u', CSSTurboParser.s1);
			transitions[1] = new FSMTransition('\'', CSSTurboParser.s9);
			transitions[2] = new FSMTransition('"', CSSTurboParser.s10);
			transitions[3] = new FSMTransition(' ', CSSTurboParser.s106);
			state.Set(transitions, CSSTurboParser.s0);
		}

		public virtual XPArrayList Transform(string sMarkup, string sSourceURL, string sUniqueID, string sStartFunction, IOKRedirectSpace spRedirectSpace, IOKRedirectSpace spRefreshSpace)
		{
			XPArrayList fragments = new XPArrayList();
			int length = sMarkup.Length;
			string pathFromURL = CSPResponse.GetPathFromURL(sSourceURL, true);
			FSMState fSMState = CSSTurboParser.s0;
			int start = 0;
			int i = 0;
			for (; i < length; i++)
			{
				char ch = XPStringUtility.CharAt(sMarkup, i);
				fSMState = fSMState.NextStateCaseInsensitive(ch);
				int id = fSMState.getID();
				// ID 1 means ch is the first character of a URL. For a{background:url(x.png)} at
				// index 17, this emits "a{background:url(" and sets start to 17.
				if (id != 1)
				{
					if (id == 2)
					{
						// ID 2 means ch closes the URL, and the trimmed text from start up to ch
						// is the URL, e.g. "x.png" from indices 17 to 22.
						string sUrl = XPStringUtility.Trim(XPStringUtility.Substring(sMarkup, start, i));
						MarkupFragment markupFragment = TurboParser.ProcessURL(sUrl, pathFromURL, spRedirectSpace, null);
						if (null != markupFragment)
						{
							fragments.Add(markupFragment);
							// The closing character begins the next literal fragment. If
							// ProcessURL returns null, start stays put and the URL text becomes
							// part of the next literal fragment.
							start = i;
						}
					}
				}
				else
				{
					fragments.Add(new MarkupFragment(sMarkup, start, i));
					start = i;
				}
			}
			// Emits the trailing text, ")}" in the example. Empty input adds nothing and returns
			// an empty list.
			if (i > start)
			{
				fragments.Add(new MarkupFragment(sMarkup, start, i));
			}
			return fragments;
		}

		public virtual int GetType()
		{
			return 6;
		}
	}
}
