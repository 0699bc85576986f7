/*
 * Rewrites portlet markup in one pass, and also mines HTML for links and page properties, using
 * two character-level state machines whose states are the static fields below. The HTML machine
 * starts at s0 and tracks tags, attribute names, quoted or unquoted values, comments and CDATA. At
 * each step it hands the current position to a MarkupTagIdentifier, which classifies tags and
 * values by number. The URL machine starts at s30 and runs alongside over attribute values or
 * script text; it spots assignments such as .href= or .location= and calls such as window.open(,
 * so Transform can wrap their right-hand side in the start function and a closing ')'. Transform
 * returns a list of MarkupFragment pieces: unchanged slices of the input, URLs from ProcessURL or
 * ProcessURLList, and numbered marker fragments, while GetLinks and GetPropValues reuse the same
 * states to collect absolute http links, robots and meta values, titles, headings and a
 * best-scoring text summary.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.core.common;
using com.dalrilia.server.impl.portlet.providers;

namespace com.dalrilia.server.impl.portlet.transformers
{
	/// <summary>
	/// Util class for WSRP markup transformation
	/// </summary>
	public class TurboParser : ITransformer 
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Transformers, typeof(TurboParser));

		private static readonly FSMState s0 = new FSMState();

		/// <summary>
		/// States built with an S_ constant carry that ID so Transform can switch on getID(); the
		/// parameterless ones are recognised by comparing with the fields themselves, which is also
		/// how GetLinks and GetPropValues test every state. s1 to s8 and s12 mark steps inside a
		/// tag, while s9 to s11 and s13 to s20 handle opening quotes and CDATA sections.
		/// </summary>
		private static readonly FSMState 
			s1 = new FSMState(S_1),
			s2 = new FSMState(S_2),
			s3 = new FSMState(S_3),
			s4 = new FSMState(S_4),
			s5 = new FSMState(S_5),
			s6 = new FSMState(S_6),
			s7 = new FSMState(S_7),
			s8 = new FSMState(S_8),
			s9 = new FSMState(),
			s10 = new FSMState(),
			s11 = new FSMState(),
			s12 = new FSMState(S_12),
			s13 = new FSMState(),
			s14 = new FSMState(),
			s15 = new FSMState(),
			s16 = new FSMState(),
			s17 = new FSMState(),
			s18 = new FSMState();

		private static readonly FSMState s19 = new FSMState();
		private static readonly FSMState s20 = new FSMState();

		/// <summary>
		/// s21 to s23 mark the first character of an unquoted, single-quoted or double-quoted
		/// value. s24 is a '&gt;' that ends an unquoted value together with its tag, and s25 is the
		/// '&gt;' that ends any other tag.
		/// </summary>
		private static readonly FSMState 
			s21 = new FSMState(S_21),
			s22 = new FSMState(S_22),
			s23 = new FSMState(S_23),
			s24 = new FSMState(S_24),
			s25 = new FSMState(S_25);

		/// <summary>
		/// s26 starts the JAVASCRIPT: prefix matcher that the URL machine must pass before it scans
		/// URL-type values.
		/// </summary>
		private static readonly FSMState s26 = new FSMState();
		private static readonly FSMState s27 = new FSMState();
		private static readonly FSMState s28 = new FSMState();
		private static readonly FSMState s29 = new FSMState();
		private static readonly FSMState s30 = new FSMState();
		private static readonly FSMState s31 = new FSMState();
		private static readonly FSMState s32 = new FSMState();
		private static readonly FSMState s33 = new FSMState();
		private static readonly FSMState s34 = new FSMState();
		private static readonly FSMState s35 = new FSMState();
		private static readonly FSMState s36 = new FSMState();
		private static readonly FSMState s37 = new FSMState();
		private static readonly FSMState s38 = new FSMState();
		private static readonly FSMState s39 = new FSMState();
		private static readonly FSMState s40 = new FSMState();
		private static readonly FSMState s41 = new FSMState();
		private static readonly FSMState s42 = new FSMState();
		private static readonly FSMState s43 = new FSMState();
		private static readonly FSMState s44 = new FSMState();
		/// <summary>
		/// s47 is reached on the '(' of a recognised call such as window.open(, and Transform
		/// inserts the start function right after that character.
		/// </summary>
		private static readonly FSMState s47 = new FSMState();
		/// <summary>
		/// s48 marks the character that ends a wrapped expression or a first call argument;
		/// Transform emits the closing ')' just before it.
		/// </summary>
		private static readonly FSMState s48 = new FSMState();

		/// <summary>
		/// S_49 is the character that ends a value: the space after an unquoted value, or the
		/// closing quote of a quoted one.
		/// </summary>
		private static readonly FSMState 
			s49 = new FSMState(S_49),
			s50 = new FSMState();

		private static readonly FSMState s51 = new FSMState();
		private static readonly FSMState s52 = new FSMState();
		private static readonly FSMState s53 = new FSMState();
		private static readonly FSMState s54 = new FSMState();
		private static readonly FSMState s55 = new FSMState();
		private static readonly FSMState s56 = new FSMState();
		private static readonly FSMState s57 = new FSMState();
		private static readonly FSMState s58 = new FSMState();
		private static readonly FSMState s59 = new FSMState();
		private static readonly FSMState s60 = new FSMState();
		private static readonly FSMState s61 = new FSMState();
		private static readonly FSMState s62 = new FSMState();
		private static readonly FSMState s63 = new FSMState();
		private static readonly FSMState s64 = new FSMState();
		private static readonly FSMState s65 = new FSMState();
		private static readonly FSMState s66 = new FSMState();
		private static readonly FSMState s67 = new FSMState();
		private static readonly FSMState s68 = new FSMState();
		private static readonly FSMState s69 = new FSMState();
		private static readonly FSMState s70 = new FSMState();
		private static readonly FSMState s71 = new FSMState();
		private static readonly FSMState s72 = new FSMState();
		private static readonly FSMState s73 = new FSMState();
		private static readonly FSMState s74 = new FSMState();
		private static readonly FSMState s75 = new FSMState();
		private static readonly FSMState s76 = new FSMState();
		private static readonly FSMState s77 = new FSMState();
		private static readonly FSMState s80 = new FSMState();
		private static readonly FSMState s81 = new FSMState();
		private static readonly FSMState s91 = new FSMState();
		private static readonly FSMState s92 = new FSMState();
		private static readonly FSMState s93 = new FSMState();
		private static readonly FSMState s94 = new FSMState();
		private static readonly FSMState s95 = new FSMState();
		private static readonly FSMState s98 = new FSMState();
		private static readonly FSMState s99 = new FSMState();
		private static readonly FSMState s100 = new FSMState();
		private static readonly FSMState s104 = new FSMState();
		private static readonly FSMState s108 = new FSMState();
		private static readonly FSMState s109 = new FSMState();
		private static readonly FSMState s110 = new FSMState();
		private static readonly FSMState s111 = new FSMState();
		private static readonly FSMState s112 = new FSMState();
		private static readonly FSMState s113 = new FSMState();
		private static readonly FSMState s114 = new FSMState();
		private static readonly FSMState s115 = new FSMState();
		private static readonly FSMState s116 = new FSMState();
		private static readonly FSMState s117 = new FSMState();
		private static readonly FSMState s118 = new FSMState();
		private static readonly FSMState s119 = new FSMState();
		private static readonly FSMState s120 = new FSMState();
		private static readonly FSMState s121 = new FSMState();
		private static readonly FSMState s122 = new FSMState();
		private static readonly FSMState s123 = new FSMState();

		/// <summary>
		/// s124 is reached on the '(' after .SUBMIT; when a refresh space is given, Transform
		/// renames the method to onsubmit there.
		/// </summary>
		private static readonly FSMState s124 = new FSMState(S_124);

		private static readonly FSMState s136 = new FSMState();
		private static readonly FSMState s137 = new FSMState();
		private static readonly FSMState s138 = new FSMState();
		private static readonly FSMState s139 = new FSMState();
		private static readonly FSMState s140 = new FSMState();
		private static readonly FSMState s141 = new FSMState();
		private static readonly FSMState s142 = new FSMState();
		private static readonly FSMState s143 = new FSMState();
		private static readonly FSMState s144 = new FSMState();
		private static readonly FSMState s145 = new FSMState();
		private static readonly FSMState s146 = new FSMState();
		private static readonly FSMState s147 = new FSMState();
		private static readonly FSMState s148 = new FSMState();
		private static readonly FSMState s149 = new FSMState();
		private static readonly FSMState s150 = new FSMState();
		private static readonly FSMState s151 = new FSMState();
		private static readonly FSMState s152 = new FSMState();
		private static readonly FSMState s153 = new FSMState();
		private static readonly FSMState s154 = new FSMState();
		private static readonly FSMState s155 = new FSMState();
		private static readonly FSMState s156 = new FSMState();
		private static readonly FSMState s157 = new FSMState();
		private static readonly FSMState s158 = new FSMState();
		private static readonly FSMState s159 = new FSMState();
		private static readonly FSMState s160 = new FSMState();
		private static readonly FSMState s161 = new FSMState();
		private static readonly FSMState s162 = new FSMState();
		private static readonly FSMState s163 = new FSMState();
		private static readonly FSMState s164 = new FSMState();
		private static readonly FSMState s165 = new FSMState();
		private static readonly FSMState s166 = new FSMState();
		private static readonly FSMState s167 = new FSMState();
		private static readonly FSMState s168 = new FSMState();
		private static readonly FSMState s169 = new FSMState();
		private static readonly FSMState s170 = new FSMState();
		private static readonly FSMState s171 = new FSMState();
		private static readonly FSMState s172 = new FSMState();
		private static readonly FSMState s173 = new FSMState();
		private static readonly FSMState s174 = new FSMState();
		private static readonly FSMState s175 = new FSMState();
		private static readonly FSMState s176 = new FSMState();
		private static readonly FSMState s177 = new FSMState();
		private static readonly FSMState s178 = new FSMState();
		private static readonly FSMState s179 = new FSMState();
		private static readonly FSMState s180 = new FSMState();
		private static readonly FSMState s181 = new FSMState();
		private static readonly FSMState s182 = new FSMState();
		private static readonly FSMState s183 = new FSMState();
		private static readonly FSMState s184 = new FSMState();
		private static readonly FSMState s185 = new FSMState();
		private static readonly FSMState s186 = new FSMState();
		private static readonly FSMState s187 = new FSMState();
		private static readonly FSMState s188 = new FSMState();
		private static readonly FSMState s189 = new FSMState();
		private static readonly FSMState s190 = new FSMState();
		private static readonly FSMState s191 = new FSMState();
		private static readonly FSMState s192 = new FSMState();
		private static readonly FSMState s193 = new FSMState();
		private static readonly FSMState s194 = new FSMState();
		private static readonly FSMState s195 = new FSMState();
		private static readonly FSMState s196 = new FSMState();
		private static readonly FSMState s197 = new FSMState();
		private static readonly FSMState s198 = new FSMState();
		private static readonly FSMState s199 = new FSMState();
		private static readonly FSMState s200 = new FSMState();
		private static readonly FSMState s201 = new FSMState();
		private static readonly FSMState s202 = new FSMState();
		private static readonly FSMState s203 = new FSMState();
		private static readonly FSMState s204 = new FSMState();
		private static readonly FSMState s205 = new FSMState();
		private static readonly FSMState s206 = new FSMState();
		private static readonly FSMState s214 = new FSMState();
		private static readonly FSMState s215 = new FSMState();
		private static readonly FSMState s216 = new FSMState();
		private static readonly FSMState s221 = new FSMState();
		private static readonly FSMState s222 = new FSMState();
		private static readonly FSMState s223 = new FSMState();
		private static readonly FSMState s224 = new FSMState();
		private static readonly FSMState s225 = new FSMState();
		private static readonly FSMState s226 = new FSMState();
		private static readonly FSMState s227 = new FSMState();
		private static readonly FSMState s228 = new FSMState();

		/// <summary>
		/// Wires every state with Set(transitions, fallback): the fallback is the next state for
		/// any character no listed transition matches, and lookups go through
		/// NextStateCaseInsensitive. The states are static, so this runs through the static
		/// m_parser initializer, which sits after all state fields. Static initializers run in text
		/// order, so moving m_parser above the fields would call Set on null references.
		/// </summary>
		private TurboParser()
		{
			// Text outside tags: only '<' leaves, to s1. GetPropValues collects every character
			// read in this state as page text.
			s0.Set(new FSMTransition[] { new FSMTransition('<', s1) }, s0);

			// After '<': '/' opens a closing tag, '!' opens a comment, CDATA or declaration, a
			// further '<' restarts the tag, and '>' or a space right after '<' means it was no
			// tag. Any other character begins the tag name in s4.
			s1.Set(new FSMTransition[] {
				new FSMTransition('<', s1), 
				new FSMTransition('>', s0),
				new FSMTransition('/', s2),
				new FSMTransition('!', s59),
				new FSMTransition(' ', s0) }, 
				s4);

			// Closing tag name: '>' finishes through s25, while a space moves to s12, from which
			// everything up to '>' is ignored.
			s2.Set(new FSMTransition[] {
				new FSMTransition('>', s25),
				new FSMTransition(' ', s12) }, 
				s2);

			// After '/' inside a tag, every character up to '>' is skipped.
			s3.Set(new FSMTransition[] {
				new FSMTransition('>', s25) }, 
				s3);

			// Tag name: '>' ends the tag, '/' makes it a singleton, and a space ends the name.
			s4.Set(new FSMTransition[] {
				new FSMTransition('>', s25),
				new FSMTransition('/', s3), 
				new FSMTransition(' ', s5) }, 
				s4);

			// Between attributes: spaces repeat this state and any other character starts an
			// attribute name in s6.
			s5.Set(new FSMTransition[] {
				new FSMTransition('>', s25),
				new FSMTransition('/', s3), 
				new FSMTransition(' ', s5) }, 
				s6);

			// Attribute name: '=' starts a value, and a space moves to s7, where either '=' or a
			// new attribute name may follow, so both name = value and bare attributes are read.
			s6.Set(new FSMTransition[] {
				new FSMTransition('>', s25),
				new FSMTransition('/', s3), 
				new FSMTransition('=', s8),
				new FSMTransition(' ', s7) }, 
				s6);

			s7.Set(new FSMTransition[] {
				new FSMTransition('>', s25),
				new FSMTransition('/', s3), 
				new FSMTransition('=', s8),
				new FSMTransition(' ', s7) },
				s6);

			// After '=': spaces are skipped, a quote opens a quoted value through s9 or s10, and
			// any other character is the first character of an unquoted value in s21.
			s8.Set(new FSMTransition[] {
				new FSMTransition('>', s25),
				new FSMTransition('\'', s9),
				new FSMTransition('\"', s10),
				new FSMTransition(' ', s8) },
				s21);

			// A quote closed at once is an empty value: it goes back to s5 without passing s22 or
			// s49, so BeginValue and EndValue are never called for it.
			s9.Set(new FSMTransition[] {
				new FSMTransition('\'', s5) },
				s22);

			s10.Set(new FSMTransition[] {
				new FSMTransition('\"', s5) },
				s23);

			// s19 is the CDATA body. s20 and s11 track ']]', and only ']]>' returns to text, while
			// extra ']' characters keep s11 waiting for '>'.
			s11.Set(new FSMTransition[] {
				new FSMTransition('>', s0),
				new FSMTransition(']', s11) },
				s19);

			s12.Set(new FSMTransition[] {
				new FSMTransition('>', s25) },
				s3);

			// s13 to s18 match CDATA[ after '<![', one letter per step; a mismatch falls back to
			// the ordinary tag states, so the construct is then read like a tag.
			s13.Set(new FSMTransition[] {
				new FSMTransition('C', s14),
				new FSMTransition('>', s25),
				new FSMTransition('/', s3), 
				new FSMTransition(' ', s5) }, 
				s4);

			s14.Set(new FSMTransition[] {
				new FSMTransition('D', s15),
				new FSMTransition('>', s25),
				new FSMTransition('/', s3), 
				new FSMTransition(' ', s5) }, 
				s4);

			s15.Set(new FSMTransition[] {
				new FSMTransition('A', s16),
				new FSMTransition('>', s25),
				new FSMTransition('/', s3), 
				new FSMTransition(' ', s5) }, 
				s4);

			s16.Set(new FSMTransition[] {
				new FSMTransition('T', s17),
				new FSMTransition('>', s25),
				new FSMTransition('/', s3), 
				new FSMTransition(' ', s5) }, 
				s4);

			s17.Set(new FSMTransition[] {
				new FSMTransition('A', s18),
				new FSMTransition('>', s25),
				new FSMTransition('/', s3), 
				new FSMTransition(' ', s5) }, 
				s4);

			s18.Set(new FSMTransition[] {
				new FSMTransition('[', s19),
				new FSMTransition('>', s25),
				new FSMTransition('/', s3), 
				new FSMTransition(' ', s5) }, 
				s4);

			s19.Set(new FSMTransition[] {
				new FSMTransition(']', s20) },
				s19);

			s20.Set(new FSMTransition[] {
				new FSMTransition(']', s11) },
				s19);

			// The order of the transitions is important, they're searched in sequence,
			// and a match is accepted, e.g. if the char matches ' ', go to s49, etc.
			s21.Set(new FSMTransition[] {
				new FSMTransition(' ', s49),
				new FSMTransition('>', s24) },
				s50);

			// Quoted values: s22 and s23 mark the first character, s51 and s52 the rest, and only
			// the matching closing quote goes to s49; the other quote kind is ordinary content.
			s22.Set(new FSMTransition[] {
				new FSMTransition('\'', s49) },
				s51);

			s23.Set(new FSMTransition[] {
				new FSMTransition('\"', s49) },
				s52);

			// After a tag's '>' these behave like s0, so the next character is either text or a
			// new '<'.
			s24.Set(new FSMTransition[] {
				new FSMTransition('<', s1) },
				s0);

			s25.Set(new FSMTransition[] {
				new FSMTransition('<', s1) },
				s0);

			// s26 to s37 wait for JAVASCRIPT: anywhere in the value. A wrong letter returns to s26
			// rather than to a partial match, and the ':' hands over to s30, so nothing in such a
			// value is wrapped before that prefix.
			s26.Set(new FSMTransition[] {
				new FSMTransition('J', s27) },
				s26);

			s27.Set(new FSMTransition[] {
				new FSMTransition('A', s28) },
				s26);

			s28.Set(new FSMTransition[] {
				new FSMTransition('V', s29) },
				s26);

			s29.Set(new FSMTransition[] {
				new FSMTransition('A', s31) },
				s26);

			// Main URL scanner state: 'L' may begin LOCATION, 'T' THIS, 'W' WINDOW, '.' a property
			// access, '/' a comment, and a quote opens a string literal in s117 or s118, so words
			// inside strings are not matched.
			s30.Set(new FSMTransition[] {
				new FSMTransition('L', s171),
				new FSMTransition('T', s98),
				new FSMTransition('W', s165),
				new FSMTransition('.', s38),
				new FSMTransition('/', s55),
				new FSMTransition('\'', s117),
				new FSMTransition('\"', s118) },
				s30);
			s31.Set(new FSMTransition[] {
				new FSMTransition('S', s32) },
				s26);

			s32.Set(new FSMTransition[] {
				new FSMTransition('C', s33) },
				s26);

			s33.Set(new FSMTransition[] {
				new FSMTransition('R', s34) },
				s26);

			s34.Set(new FSMTransition[] {
				new FSMTransition('I', s35) },
				s26);

			s35.Set(new FSMTransition[] {
				new FSMTransition('P', s36) },
				s26);

			s36.Set(new FSMTransition[] {
				new FSMTransition('T', s37) },
				s26);

			s37.Set(new FSMTransition[] {
				new FSMTransition(':', s30) },
				s26);

			// After '.', the next letter selects one of the property names ACTION, ARCHIVE,
			// BACKGROUND, CODEBASE, DATA, HREF, LOCATION, LOWSRC, SRC or SUBMIT. Each chain ends
			// in s71, except SUBMIT, which ends in s123; repeated dots stay here.
			s38.Set(new FSMTransition[] {
				new FSMTransition('A', s151),
				new FSMTransition('B', s156),
				new FSMTransition('C', s144),
				new FSMTransition('D', s141),
				new FSMTransition('H', s136),
				new FSMTransition('L', s64),
				new FSMTransition('S', s139),
				new FSMTransition('.', s38) },
				s30);

			// s39 to s41 match OPEN after THIS. or WINDOW. and lead to s42.
			s39.Set(new FSMTransition[] {
				new FSMTransition('P', s40),
				new FSMTransition('.', s38) },
				s30);

			s40.Set(new FSMTransition[] {
				new FSMTransition('E', s41),
				new FSMTransition('.', s38) },
				s30);

			s41.Set(new FSMTransition[] {
				new FSMTransition('N', s42),
				new FSMTransition('.', s38) },
				s30);

			// End of a call name (OPEN, REPLACE, NAVIGATE, SHOWHELP, SHOWMODALDIALOG or
			// SHOWMODELESSDIALOG): spaces may come before the '(' that enters s47.
			s42.Set(new FSMTransition[] {
				new FSMTransition('(', s47),
				new FSMTransition('.', s38),
				new FSMTransition(' ', s42) },
				s30);

			// Inside the first argument: ')' or ',' at this level, or a line break, ends it in
			// s48. '(' goes one nesting level deeper, and quotes enter s53 or s54, so brackets and
			// commas inside strings do not count.
			s43.Set(new FSMTransition[] {
				new FSMTransition(')', s48),
				new FSMTransition(',', s48),
				new FSMTransition('(', s44),
				new FSMTransition('\'', s53),
				new FSMTransition('\"', s54),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48) },
				s43);

			// The loop builds c_iNestedDepth levels of parenthesis nesting starting from s44. Each
			// level gets its own single- and double-quote states that return to it; ')' returns to
			// the previous level (s43 for the first), '(' goes to the next, and a line break at
			// any level ends the argument in s48.
			FSMState stateTemp, stateTemp1, stateTemp2;
			FSMState prev = s43;
			stateTemp = null;
			stateTemp1 = null;
			stateTemp2 = null;
			FSMState next = s44;

			for (int i = 0; i < c_iNestedDepth; i++)
			{
				stateTemp = next;
				next = new FSMState();
				stateTemp1 = new FSMState();
				stateTemp1.Set(new FSMTransition[] {
					new FSMTransition('\'', stateTemp),
					new FSMTransition('\r', s48),
					new FSMTransition('\n', s48) },
					stateTemp1);

				stateTemp2 = new FSMState();
				stateTemp2.Set(new FSMTransition[] {
					new FSMTransition('\"', stateTemp),
					new FSMTransition('\r', s48),
					new FSMTransition('\n', s48) },
					stateTemp2);

				// Trace for window.open(f(a), b): '(' enters s47, 'f' s43, '(' s44, 'a' stays, ')'
				// returns to s43 and ',' reaches s48, so the wrapper covers f(a).
				stateTemp.Set(new FSMTransition[] {
					new FSMTransition(')', prev),
					new FSMTransition('(', next),
					new FSMTransition('\'', stateTemp1),
					new FSMTransition('\"', stateTemp2),
					new FSMTransition('\r', s48),
					new FSMTransition('\n', s48) },
					stateTemp);

				prev = stateTemp;
			}

			// The innermost state has no quote or '(' handling: it only waits for ')' to go back
			// one level, so deeper nesting is not counted.
			next.Set(new FSMTransition[] {
				new FSMTransition(')', prev),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48) },
				next);

			// s47 has the same transitions as s43; entering it is what marks the '(' where
			// Transform inserts the start function.
			s47.Set(new FSMTransition[] {
				new FSMTransition(')', s48),
				new FSMTransition(',', s48),
				new FSMTransition('(', s44),
				new FSMTransition('\'', s53),
				new FSMTransition('\"', s54),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48) },
				s43);

			// s48 is left on the next character with the same transitions as s30, so scanning
			// resumes after the terminator and looks for the next match.
			s48.Set(new FSMTransition[] {
				new FSMTransition('L', s171),
				new FSMTransition('T', s98),
				new FSMTransition('W', s165),
				new FSMTransition('.', s38),
				new FSMTransition('/', s55),
				new FSMTransition('\'', s117),
				new FSMTransition('\"', s118) },
				s30);

			// After a value ends, the tag continues as in s5: '>' ends it, '/' makes a singleton,
			// and anything else begins another attribute.
			s49.Set(new FSMTransition[] {
				new FSMTransition('>', s25),
				new FSMTransition('/', s3),
				new FSMTransition(' ', s5) }, 
				s6);


			// Unquoted value body: a space ends the value through s49, and '>' ends both the value
			// and the tag through s24.
			s50.Set(new FSMTransition[] {
				new FSMTransition(' ', s49),
				new FSMTransition('>', s24) },
				s50);

			s51.Set(new FSMTransition[] {
				new FSMTransition('\'', s49) },
				s51);

			s52.Set(new FSMTransition[] {
				new FSMTransition('\"', s49) },
				s52);

			// String inside the first call argument: the matching quote returns to s43, and a line
			// break ends the argument.
			s53.Set(new FSMTransition[] {
				new FSMTransition('\'', s43),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48) },
				s53);

			s54.Set(new FSMTransition[] {
				new FSMTransition('\"', s43),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48) },
				s54);

			s55.Set(new FSMTransition[] {
				new FSMTransition('/', s56),
				new FSMTransition('*', s57),
				new FSMTransition('.', s38) },
				s30);

			s56.Set(new FSMTransition[] {
				new FSMTransition('\r', s30),
				new FSMTransition('\n', s30) },
				s56);

			s57.Set(new FSMTransition[] {
				new FSMTransition('*', s58) },
				s57);

			// After '*' in a block comment: '/' closes it, and further '*' characters keep
			// waiting.
			s58.Set(new FSMTransition[] {
				new FSMTransition('/', s30),
				new FSMTransition('*', s58) },
				s57);

			// After '<!': '[' may start CDATA and '-' may start a comment; other characters are
			// read as a tag, as for a declaration.
			s59.Set(new FSMTransition[] {
				new FSMTransition('[', s13),
				new FSMTransition('-', s60),
				new FSMTransition('>', s0),
				new FSMTransition('/', s3), 
				new FSMTransition(' ', s5) }, 
				s4);

			// Only '<!--' enters the comment body s61; '<!-' followed by any other character is
			// treated as a tag.
			s60.Set(new FSMTransition[] {
				new FSMTransition('-', s61),
				new FSMTransition('>', s0),
				new FSMTransition('/', s3), 
				new FSMTransition(' ', s5) }, 
				s4);

			// Comment body: s62 and s63 count dashes and only '-->' ends it in s104, so single
			// dashes inside are content.
			s61.Set(new FSMTransition[] {
				new FSMTransition('-', s62) },
				s61);

			s62.Set(new FSMTransition[] {
				new FSMTransition('-', s63) },
				s61);

			s63.Set(new FSMTransition[] {
				new FSMTransition('>', s104),
				new FSMTransition('-', s63) },
				s61);

			// LOCATION after a dot, or after THIS. or WINDOW. through s214; s65 also branches on
			// 'W' into LOWSRC through s221 and s139.
			s64.Set(new FSMTransition[] {
				new FSMTransition('O', s65),
				new FSMTransition('.', s38) },
				s30);

			s65.Set(new FSMTransition[] {
				new FSMTransition('C', s66),
				new FSMTransition('W', s221),
				new FSMTransition('.', s38) },
				s30);

			s66.Set(new FSMTransition[] {
				new FSMTransition('A', s67),
				new FSMTransition('.', s38) },
				s30);

			s67.Set(new FSMTransition[] {
				new FSMTransition('T', s68),
				new FSMTransition('.', s38) },
				s30);

			s68.Set(new FSMTransition[] {
				new FSMTransition('I', s69),
				new FSMTransition('.', s38) },
				s30);

			s69.Set(new FSMTransition[] {
				new FSMTransition('O', s70),
				new FSMTransition('.', s38) },
				s30);

			s70.Set(new FSMTransition[] {
				new FSMTransition('N', s71),
				new FSMTransition('.', s38) },
				s30);

			// A recognised property name: spaces may come before '=', while a line break or any
			// other character drops the match.
			s71.Set(new FSMTransition[] {
				new FSMTransition('=', s72),
				new FSMTransition('\r', s30),
				new FSMTransition('\n', s30),
				new FSMTransition(' ', s71),
				new FSMTransition('.', s38) },
				s30);

			// Right after '=': a second '=' means a comparison and drops back to s30, which is why
			// Transform looks at the next character before inserting here. Otherwise the
			// right-hand side runs until '}', ';' or a line break reaches s48; quotes, '/' and '&'
			// enter helper states so those characters inside strings, slash-delimited spans or
			// entities do not end it.
			s72.Set(new FSMTransition[] {
				new FSMTransition('+', s77),
				new FSMTransition('}', s48),
				new FSMTransition(';', s48),
				new FSMTransition('/', s75),
				new FSMTransition('\'', s215),
				new FSMTransition('\"', s216),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48),
				new FSMTransition('&', s74),
				new FSMTransition('=', s30) },
				s73);

			// Body of the assigned expression, with the same ending rules as s72 but without the
			// '=' check.
			s73.Set(new FSMTransition[] {
				new FSMTransition('+', s77),
				new FSMTransition('}', s48),
				new FSMTransition(';', s48),
				new FSMTransition('/', s75),
				new FSMTransition('\'', s215),
				new FSMTransition('\"', s216),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48),
				new FSMTransition('&', s74) },
				s73);

			// After '&': '&&' continues the expression, and any other character enters s76, where
			// ';' continues instead of ending, so an entity such as &amp; inside an attribute does
			// not cut the expression short.
			s74.Set(new FSMTransition[] {
				new FSMTransition('}', s48),
				new FSMTransition('&', s73),
				new FSMTransition(';', s73),
				new FSMTransition('/', s75),
				new FSMTransition('\'', s215),
				new FSMTransition('\"', s216),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48) },
				s76);

			// After '/', the scan waits for another '/' before returning to s73; a line break ends
			// the expression.
			s75.Set(new FSMTransition[] {
				new FSMTransition('/', s73),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48) },
				s75);

			s76.Set(new FSMTransition[] {
				new FSMTransition('}', s48),
				new FSMTransition(';', s73),
				new FSMTransition('/', s75),
				new FSMTransition('\'', s215),
				new FSMTransition('\"', s216),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48) },
				s76);

			// A '+' directly after '=' lets spaces and line breaks follow without ending the
			// expression; the first other character continues in s73.
			s77.Set(new FSMTransition[] {
				new FSMTransition('}', s48),
				new FSMTransition(';', s48),
				new FSMTransition('/', s75),
				new FSMTransition('\'', s215),
				new FSMTransition('\"', s216),
				new FSMTransition('&', s74),
				new FSMTransition('\r', s77),
				new FSMTransition('\n', s77),
				new FSMTransition(' ', s77) },
				s73);

			s80.Set(new FSMTransition[] {
				new FSMTransition('R', s81),
				new FSMTransition('>', s30) },
				s29);

			s81.Set(new FSMTransition[] {
				new FSMTransition('C', s7),
				new FSMTransition('>', s30) },
				s29);

			// ARCHIVE, reached from s151 on 'R'.
			s91.Set(new FSMTransition[] {
				new FSMTransition('C', s92),
				new FSMTransition('.', s38) },
				s30);

			s92.Set(new FSMTransition[] {
				new FSMTransition('H', s93),
				new FSMTransition('.', s38) },
				s30);

			s93.Set(new FSMTransition[] {
				new FSMTransition('I', s94),
				new FSMTransition('.', s38) },
				s30);

			s94.Set(new FSMTransition[] {
				new FSMTransition('V', s95),
				new FSMTransition('.', s38) },
				s30);

			s95.Set(new FSMTransition[] {
				new FSMTransition('E', s71),
				new FSMTransition('.', s38) },
				s30);

			// THIS, leading to s170, where a following '.' opens the method names in s214.
			s98.Set(new FSMTransition[] {
				new FSMTransition('H', s99),
				new FSMTransition('.', s38) },
				s30);

			s99.Set(new FSMTransition[] {
				new FSMTransition('I', s100),
				new FSMTransition('.', s38) },
				s30);

			s100.Set(new FSMTransition[] {
				new FSMTransition('S', s170),
				new FSMTransition('.', s38) },
				s30);

			// End of a comment: behaves like s0, and GetPropValues parses the buffered comment
			// text when this state is entered.
			s104.Set(new FSMTransition[] {
				new FSMTransition('<', s1) },
				s0);

			s108.Set(new FSMTransition[] {
				new FSMTransition('/', s109),
				new FSMTransition('\r', s30),
				new FSMTransition('\n', s30) },
				s56);

			s109.Set(new FSMTransition[] {
				new FSMTransition('S', s110),
				new FSMTransition('\r', s30),
				new FSMTransition('\n', s30) },
				s56);

			s110.Set(new FSMTransition[] {
				new FSMTransition('C', s111),
				new FSMTransition('\r', s30),
				new FSMTransition('\n', s30) },
				s56);

			s111.Set(new FSMTransition[] {
				new FSMTransition('R', s112),
				new FSMTransition('\r', s30),
				new FSMTransition('\n', s30) },
				s56);

			s112.Set(new FSMTransition[] {
				new FSMTransition('I', s113),
				new FSMTransition('\r', s30),
				new FSMTransition('\n', s30) },
				s56);

			s113.Set(new FSMTransition[] {
				new FSMTransition('P', s114),
				new FSMTransition('\r', s30),
				new FSMTransition('\n', s30) },
				s56);

			s114.Set(new FSMTransition[] {
				new FSMTransition('T', s115),
				new FSMTransition('\r', s30),
				new FSMTransition('\n', s30) },
				s56);

			s115.Set(new FSMTransition[] {
				new FSMTransition('>', s0),
				new FSMTransition(' ', s116) },
				s56);

			s116.Set(new FSMTransition[] {
				new FSMTransition('>', s0) },
				s116);

			// String literal outside any match: the closing quote or a line break returns to s30.
			s117.Set(new FSMTransition[] {
				new FSMTransition('\'', s30),
				new FSMTransition('\r', s30),
				new FSMTransition('\n', s30) },
				s117);

			s118.Set(new FSMTransition[] {
				new FSMTransition('\"', s30),
				new FSMTransition('\r', s30),
				new FSMTransition('\n', s30) },
				s118);
			
			// SUBMIT, reached from s139 on 'U'; spaces may come before the '(' that enters s124.
			s119.Set(new FSMTransition[] {
				new FSMTransition('B', s120),
				new FSMTransition('.', s38) },
				s30);

			s120.Set(new FSMTransition[] {
				new FSMTransition('M', s121),
				new FSMTransition('.', s38) },
				s30);

			s121.Set(new FSMTransition[] {
				new FSMTransition('I', s122),
				new FSMTransition('.', s38) },
				s30);

			s122.Set(new FSMTransition[] {
				new FSMTransition('T', s123),
				new FSMTransition('.', s38) },
				s30);

			s123.Set(new FSMTransition[] {
				new FSMTransition('(', s124),
				new FSMTransition('.', s38),
				new FSMTransition(' ', s123) },
				s30);

			// After .SUBMIT( the scan goes on at s30, or at s38 on a dot.
			s124.Set(new FSMTransition[] {
				new FSMTransition('.', s38) },
				s30);

			s136.Set(new FSMTransition[] {
				new FSMTransition('R', s137),
				new FSMTransition('.', s38) },
				s30);

			s137.Set(new FSMTransition[] {
				new FSMTransition('E', s138),
				new FSMTransition('.', s38) },
				s30);

			s138.Set(new FSMTransition[] {
				new FSMTransition('F', s71),
				new FSMTransition('.', s38) },
				s30);

			// 'S' after a dot: 'R' continues SRC and 'U' continues SUBMIT; LOWSRC also arrives
			// here after LOWS.
			s139.Set(new FSMTransition[] {
				new FSMTransition('R', s140),
				new FSMTransition('U', s119),
				new FSMTransition('.', s38) },
				s30);

			s140.Set(new FSMTransition[] {
				new FSMTransition('C', s71),
				new FSMTransition('.', s38) },
				s30);

			s141.Set(new FSMTransition[] {
				new FSMTransition('A', s142),
				new FSMTransition('.', s38) },
				s30);

			s142.Set(new FSMTransition[] {
				new FSMTransition('T', s143),
				new FSMTransition('.', s38) },
				s30);

			s143.Set(new FSMTransition[] {
				new FSMTransition('A', s71),
				new FSMTransition('.', s38) },
				s30);

			s144.Set(new FSMTransition[] {
				new FSMTransition('O', s145),
				new FSMTransition('.', s38) },
				s30);

			s145.Set(new FSMTransition[] {
				new FSMTransition('D', s146),
				new FSMTransition('.', s38) },
				s30);
			
			s146.Set(new FSMTransition[] {
				new FSMTransition('E', s147),
				new FSMTransition('.', s38) },
				s30);

			s147.Set(new FSMTransition[] {
				new FSMTransition('B', s148),
				new FSMTransition('.', s38) },
				s30);

			s148.Set(new FSMTransition[] {
				new FSMTransition('A', s149),
				new FSMTransition('.', s38) },
				s30);

			s149.Set(new FSMTransition[] {
				new FSMTransition('S', s150),
				new FSMTransition('.', s38) },
				s30);

			s150.Set(new FSMTransition[] {
				new FSMTransition('E', s71),
				new FSMTransition('.', s38) },
				s30);

			s151.Set(new FSMTransition[] {
				new FSMTransition('C', s152),
				new FSMTransition('R', s91),
				new FSMTransition('.', s38) },
				s30);

			s152.Set(new FSMTransition[] {
				new FSMTransition('T', s153),
				new FSMTransition('.', s38) },
				s30);

			s153.Set(new FSMTransition[] {
				new FSMTransition('I', s154),
				new FSMTransition('.', s38) },
				s30);

			s154.Set(new FSMTransition[] {
				new FSMTransition('O', s155),
				new FSMTransition('.', s38) },
				s30);

			s155.Set(new FSMTransition[] {
				new FSMTransition('N', s71),
				new FSMTransition('.', s38) },
				s30);

			s156.Set(new FSMTransition[] {
				new FSMTransition('A', s157),
				new FSMTransition('.', s38) },
				s30);

			s157.Set(new FSMTransition[] {
				new FSMTransition('C', s158),
				new FSMTransition('.', s38) },
				s30);

			s158.Set(new FSMTransition[] {
				new FSMTransition('K', s159),
				new FSMTransition('.', s38) },
				s30);

			s159.Set(new FSMTransition[] {
				new FSMTransition('G', s160),
				new FSMTransition('.', s38) },
				s30);

			s160.Set(new FSMTransition[] {
				new FSMTransition('R', s161),
				new FSMTransition('.', s38) },
				s30);
			s161.Set(new FSMTransition[] {
				new FSMTransition('O', s162),
				new FSMTransition('.', s38) },
				s30);

			s162.Set(new FSMTransition[] {
				new FSMTransition('U', s163),
				new FSMTransition('.', s38) },
				s30);

			s163.Set(new FSMTransition[] {
				new FSMTransition('N', s164),
				new FSMTransition('.', s38) },
				s30);

			s164.Set(new FSMTransition[] {
				new FSMTransition('D', s71),
				new FSMTransition('.', s38) },
				s30);

			// WINDOW, leading to s170 like THIS.
			s165.Set(new FSMTransition[] {
				new FSMTransition('I', s166),
				new FSMTransition('.', s38) },
				s30);

			s166.Set(new FSMTransition[] {
				new FSMTransition('N', s167),
				new FSMTransition('.', s38) },
				s30);

			s167.Set(new FSMTransition[] {
				new FSMTransition('D', s168),
				new FSMTransition('.', s38) },
				s30);

			s168.Set(new FSMTransition[] {
				new FSMTransition('O', s169),
				new FSMTransition('.', s38) },
				s30);

			s169.Set(new FSMTransition[] {
				new FSMTransition('W', s170),
				new FSMTransition('.', s38) },
				s30);

			// After THIS or WINDOW only '.' continues, into s214.
			s170.Set(new FSMTransition[] {
				new FSMTransition('.', s214) },
				s30);

			// LOCATION as a bare word, entered from s30 on 'L'. s178 then needs a '.' to continue
			// into HREF or REPLACE, so a bare location= is not matched by this chain.
			s171.Set(new FSMTransition[] {
				new FSMTransition('O', s172),
				new FSMTransition('.', s38) },
				s30);

			s172.Set(new FSMTransition[] {
				new FSMTransition('C', s173),
				new FSMTransition('.', s38) },
				s30);

			s173.Set(new FSMTransition[] {
				new FSMTransition('A', s174),
				new FSMTransition('.', s38) },
				s30);
			s174.Set(new FSMTransition[] {
				new FSMTransition('T', s175),
				new FSMTransition('.', s38) },
				s30);

			s175.Set(new FSMTransition[] {
				new FSMTransition('I', s176),
				new FSMTransition('.', s38) },
				s30);

			s176.Set(new FSMTransition[] {
				new FSMTransition('O', s177),
				new FSMTransition('.', s38) },
				s30);

			s177.Set(new FSMTransition[] {
				new FSMTransition('N', s178),
				new FSMTransition('.', s38) },
				s30);

			// The first matching transition wins, so '.' here always goes to s179.
			s178.Set(new FSMTransition[] {
				new FSMTransition('.', s179),
				new FSMTransition('.', s38) },
				s30);

			// After LOCATION.: 'H' joins the HREF chain from s136 to s71, and 'R' starts REPLACE,
			// which ends at s42 as a call.
			s179.Set(new FSMTransition[] {
				new FSMTransition('H', s136),
				new FSMTransition('R', s180),
				new FSMTransition('.', s38) },
				s30);

			s180.Set(new FSMTransition[] {
				new FSMTransition('E', s181),
				new FSMTransition('.', s38) },
				s30);

			s181.Set(new FSMTransition[] {
				new FSMTransition('P', s182),
				new FSMTransition('.', s38) },
				s30);

			s182.Set(new FSMTransition[] {
				new FSMTransition('L', s183),
				new FSMTransition('.', s38) },
				s30);

			s183.Set(new FSMTransition[] {
				new FSMTransition('A', s184),
				new FSMTransition('.', s38) },
				s30);

			s184.Set(new FSMTransition[] {
				new FSMTransition('C', s185),
				new FSMTransition('.', s38) },
				s30);

			s185.Set(new FSMTransition[] {
				new FSMTransition('E', s42),
				new FSMTransition('.', s38) },
				s30);

			// SHOW after THIS. or WINDOW., followed by HELP or by MODALDIALOG or MODELESSDIALOG.
			s186.Set(new FSMTransition[] {
				new FSMTransition('H', s187),
				new FSMTransition('.', s38) },
				s30);

			s187.Set(new FSMTransition[] {
				new FSMTransition('O', s188),
				new FSMTransition('.', s38) },
				s30);

			s188.Set(new FSMTransition[] {
				new FSMTransition('W', s189),
				new FSMTransition('.', s38) },
				s30);

			s189.Set(new FSMTransition[] {
				new FSMTransition('H', s190),
				new FSMTransition('M', s193),
				new FSMTransition('.', s38) },
				s30);

			s190.Set(new FSMTransition[] {
				new FSMTransition('E', s191),
				new FSMTransition('.', s38) },
				s30);

			s191.Set(new FSMTransition[] {
				new FSMTransition('L', s192),
				new FSMTransition('.', s38) },
				s30);

			s192.Set(new FSMTransition[] {
				new FSMTransition('P', s42),
				new FSMTransition('.', s38) },
				s30);

			s193.Set(new FSMTransition[] {
				new FSMTransition('O', s194),
				new FSMTransition('.', s38) },
				s30);

			s194.Set(new FSMTransition[] {
				new FSMTransition('D', s195),
				new FSMTransition('.', s38) },
				s30);

			// Branch after SHOWMOD: 'A' for MODAL and 'E' for MODELESS, both joining at s201 for
			// DIALOG.
			s195.Set(new FSMTransition[] {
				new FSMTransition('A', s196),
				new FSMTransition('E', s197),
				new FSMTransition('.', s38) },
				s30);

			s196.Set(new FSMTransition[] {
				new FSMTransition('L', s201),
				new FSMTransition('.', s38) },
				s30);

			s197.Set(new FSMTransition[] {
				new FSMTransition('L', s198),
				new FSMTransition('.', s38) },
				s30);

			s198.Set(new FSMTransition[] {
				new FSMTransition('E', s199),
				new FSMTransition('.', s38) },
				s30);

			s199.Set(new FSMTransition[] {
				new FSMTransition('S', s200),
				new FSMTransition('.', s38) },
				s30);

			s200.Set(new FSMTransition[] {
				new FSMTransition('S', s201),
				new FSMTransition('.', s38) },
				s30);

			s201.Set(new FSMTransition[] {
				new FSMTransition('D', s202),
				new FSMTransition('.', s38) },
				s30);

			s202.Set(new FSMTransition[] {
				new FSMTransition('I', s203),
				new FSMTransition('.', s38) },
				s30);

			s203.Set(new FSMTransition[] {
				new FSMTransition('A', s204),
				new FSMTransition('.', s38) },
				s30);

			s204.Set(new FSMTransition[] {
				new FSMTransition('L', s205),
				new FSMTransition('.', s38) },
				s30);

			s205.Set(new FSMTransition[] {
				new FSMTransition('O', s206),
				new FSMTransition('.', s38) },
				s30);

			s206.Set(new FSMTransition[] {
				new FSMTransition('G', s42),
				new FSMTransition('.', s38) },
				s30);

			// Names after THIS. or WINDOW.: LOCATION (s64), NAVIGATE (s222), OPEN (s39) and the
			// SHOW names (s186).
			s214.Set(new FSMTransition[] {
				new FSMTransition('L', s64),
				new FSMTransition('N', s222),
				new FSMTransition('O', s39),
				new FSMTransition('S', s186),
				new FSMTransition('.', s38) },
				s30);

			// String inside an assigned expression: the closing quote returns to s73 and a line
			// break ends the expression. GetLinks treats entry into s215 or s216 as the start of a
			// link.
			s215.Set(new FSMTransition[] {
				new FSMTransition('\'', s73),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48) },
				s215);

			s216.Set(new FSMTransition[] {
				new FSMTransition('\"', s73),
				new FSMTransition('\r', s48),
				new FSMTransition('\n', s48) },
				s216);

			s221.Set(new FSMTransition[] {
				new FSMTransition('S', s139),
				new FSMTransition('.', s38) },
				s30);

			s222.Set(new FSMTransition[] {
				new FSMTransition('A', s223),
				new FSMTransition('.', s38) },
				s30);

			s223.Set(new FSMTransition[] {
				new FSMTransition('V', s224),
				new FSMTransition('.', s38) },
				s30);

			s224.Set(new FSMTransition[] {
				new FSMTransition('I', s225),
				new FSMTransition('.', s38) },
				s30);

			s225.Set(new FSMTransition[] {
				new FSMTransition('G', s226),
				new FSMTransition('.', s38) },
				s30);

			s226.Set(new FSMTransition[] {
				new FSMTransition('A', s227),
				new FSMTransition('.', s38) },
				s30);

			s227.Set(new FSMTransition[] {
				new FSMTransition('T', s228),
				new FSMTransition('.', s38) },
				s30);

			s228.Set(new FSMTransition[] {
				new FSMTransition('E', s42),
				new FSMTransition('.', s38) },
				s30);
		}

		/// <summary>
		/// instance of TurboParser
		/// </summary>
		public static readonly TurboParser m_parser = new TurboParser();

		/// <summary>
		/// Whether the FSM turboparser is valid.  This method checks the ID's for initial and final states
		/// </summary>
		/// <returns>a bool whether the FSM turboparser are valid</returns>
		public virtual bool IsValid()
		{
			// Only the start states of the two machines, s0 and s30, are passed to CheckState.
			return s0.CheckState() && s30.CheckState();
		}

		/// <summary>
		/// Returns the markup transformer type (see transformation type enum).
		/// </summary>
		/// <returns>the transformer type</returns>
		public virtual int GetType()
		{
			// The same constant is returned on every call; no state is read.
			return 1;
		}

		/// <summary>
		/// the main method that tokenizes the given markup, then calls the transformation handler routine according to the type of an raw html tocken
		/// </summary>
		/// <param name="sMarkup">the markup to transforme</param>
		/// <param name="sSourceURL">url of the web page where the content is taken from</param>
		/// <param name="sUniqueID">unique identifier of the corresponding csp so that the local references can be updated to refer to the csp instance</param>
		/// <param name="sStartFunction">startFunction</param>
		/// <param name="spRedirectSpace">the space of url that should be redirected</param>
		/// <param name="spRefreshSpace">the space of url where refresh meta tag should be processed</param>
		/// <returns>an xparraylist of transformed markup fragments</returns>
		public virtual XPArrayList Transform(string sMarkup, string sSourceURL, string sUniqueID, string sStartFunction, IOKRedirectSpace spRedirectSpace, IOKRedirectSpace spRefreshSpace)
		{  
			// Delegates with bJSFile false, so URL scanning starts only inside URL-type attribute
			// values or while a tag of type 2 is open.
			return Transform(sMarkup, sSourceURL, sUniqueID, sStartFunction, spRedirectSpace, spRefreshSpace, false);
		}
		
		/// <summary>
		/// the main method that tokenizes the given markup, then calls the transformation handler routine according to the type of an raw html tocken
		/// </summary>
		/// <param name="sMarkup">the markup to transforme</param>
		/// <param name="sSourceURL">url of the web page where the content is taken from</param>
		/// <param name="sUniqueID">unique identifier of the corresponding csp so that the local references can be updated to refer to the csp instance</param>
		/// <param name="sStartFunction">startFunction</param>
		/// <param name="spRedirectSpace">the space of url that should be redirected</param>
		/// <param name="spRefreshSpace">the space of url where refresh meta tag should be processed</param>
		/// <param name="bJSFile">markup type either js or html based on which transformation is done</param>
		/// <returns>an xparraylist of transformed markup fragments</returns>
		public virtual XPArrayList Transform(string sMarkup, string sSourceURL, string sUniqueID, string sStartFunction, IOKRedirectSpace spRedirectSpace, IOKRedirectSpace spRefreshSpace, bool bJSFile)
		{
			// output collects MarkupFragment pieces in order. start is the index of the first
			// markup character not yet copied, and every branch that emits a rewrite first flushes
			// sMarkup[start, cPos) and then moves start past the replaced text.
			XPArrayList output = new XPArrayList();
			int markupLength = sMarkup.Length;
			
			// The base url used to combine urls inside the markup
			string baseUrl = CSPResponse.GetPathFromURL(sSourceURL, true);
			// namespaceToken and firstToken hold the token declared by a value of type 9; a
			// firstToken of c_chNoToken turns token matching off.
			string namespaceToken = "";
			char firstToken = ' ';
			
			// This is the formrefresh function
			string refreshFunc = "pt_" + sUniqueID + ".formRefresh(this)";
			
			// Following are precomputed commonly used chunks
			MarkupFragment startFunction_ = new MarkupFragment(sStartFunction);
			// completeFunction is the ')' that closes each wrapper opened with startFunction_.
			MarkupFragment completeFunction = new MarkupFragment(c_sEndFunction);
			MarkupFragment uniqueId_ = new MarkupFragment(sUniqueID);
			
			//MarkupTagIdent is the helper class that identifies/examines the attributes in a tag
			MarkupTagIdentifier tagIdentifier = new MarkupTagIdentifier(sMarkup);
			
			// Initialize the state machine handling single pass processing
			FSMState state = s0;
			// stateUrl is the URL machine's current state; it is reset to s30, or to s26 for
			// values of types 2, 14 and 16, at value boundaries.
			FSMState stateUrl = s30;
			int start = 0;
			// lTagPos is the index of the latest '<' that entered s1. lUpdatePos is the index just
			// after the last replaced namespace token, so a value whose copy point has not moved
			// past it is not passed to ProcessURL.
			int lTagPos = 0;
			int lUpdatePos = 0; 
			
			// processForm records that a start function was inserted, which later puts marker 7 in
			// front. fixURL is cleared by a transformer directive of off. processLink, set for JS
			// files and while a tag of type 2 is open, scans all text, while urlAttrib scans only
			// the current value. bInAttribute means a wrapper is open and still needs its ')', and
			// bClose means a wrapper was closed inside the current value.
			bool processForm = false;
			bool fixURL = true;
			bool processLink = bJSFile;
			bool urlAttrib = false;
			bool bInAttribute = false;
			bool bClose = false;
			// Refresh handling exists only when a refresh space is given; it is switched off after
			// an onsubmit value is rewritten and switched back on when a form tag closes.
			bool bProcessRefresh = !(null == spRefreshSpace);
			
			//Do single-pass processing
			int cPos = 0;
			// cPos is also moved forward inside the loop when a namespace token is replaced, so
			// neither machine sees the token's characters.
			for (; cPos < markupLength; cPos++)
			{
				char cur = XPStringUtility.CharAt(sMarkup, cPos);
				state = state.NextStateCaseInsensitive(cur);
				switch (state.getID())
				{
					case S_1: //start enter tag
					{
						// Recorded so that text before the tag can be flushed and the tag itself
						// skipped or replaced.
						lTagPos = cPos;
						break;
					}
					case S_2: //start leave tag
					{
						// s2 loops on itself, so this receives every character position of the
						// closing tag name.
						tagIdentifier.InCloseTagName(cPos);
						break;
					}
					case S_3: //start leave singleton
					{
						tagIdentifier.CloseSingleton(cPos);
						break;
					}
					case S_4: //start in tag name
					{
						tagIdentifier.InTagName(cPos);
						break;
					}
					case S_5: //start leave tag name
					case S_7: //start leave equal sign with spaces
					case S_8: //start leave equal sign
					case S_12: //start leave close tag name
					{
						// Each of these states ends a tag name, an attribute name or an '='. While
						// processLink is on, a tag of type 1 sends the HTML machine back to text,
						// so the rest of it is not parsed as attributes.
						tagIdentifier.Close(cPos);
						if (processLink && 1 == tagIdentifier.GetTagType())
						{
							state = s0;
						}
						break;
					}
					case S_6: //start in attribute name
					{
						tagIdentifier.InAttributeName(cPos);
						break;
					}
					case S_21: //start begin attribute value
					case S_22: //start begin single-quote attribute value
					case S_23: //start begin double-quote attribute value
					{
						// BeginValue classifies the value whose first character is at cPos. Most
						// cases flush the markup before the value so that EndValue can replace
						// exactly the value text.
						switch (tagIdentifier.BeginValue(cPos))
						{
							// With refresh processing, the text before the handler is flushed so
							// the whole handler can be replaced when it ends; the value is
							// URL-scanned unless processLink already scans everything.
							case 15:
							{
								if (bProcessRefresh)
								{
									output.Add(new MarkupFragment(sMarkup, start, cPos));
									start = cPos;
								}
								if (!processLink)
								{
									urlAttrib = true;
								}
								break;
							}
							// Type 7 values are scanned for URL expressions but never replaced as
							// a whole.
							case 7:
							{
								if (!processLink)
								{
									urlAttrib = true;
								}
								break;
							}
							// URL values: the URL machine must first see JAVASCRIPT: (s26) before
							// it wraps anything, and the value itself may go to ProcessURL when it
							// ends.
							case 2:
							case 14:
							case 16:
							{
								if (!processLink)
								{
									urlAttrib = true;
									stateUrl = s26;
									output.Add(new MarkupFragment(sMarkup, start, cPos));
									start = cPos;
								}
								break;
							}
							// Types 3 to 6 are replaced in full at EndValue: base URL, meta
							// content, and comma- or space-separated URL lists.
							case 3:
							case 4:
							case 5:
							case 6:
							{
								if (!processLink)
								{
									output.Add(new MarkupFragment(sMarkup, start, cPos));
									start = cPos;
								}
								break;
							}
							// Declares the namespace token: matching is paused so the declaration
							// itself is not replaced, and the tag text from '<' up to the value is
							// not copied, because start jumps over it.
							case 9:
							{
								firstToken = c_chNoToken;
								if (start < lTagPos)
								{
									output.Add(new MarkupFragment(sMarkup, start, lTagPos));
								}
								start = cPos;
								break;
							}
							// Same flush and skip as type 9, but token matching is left as it is.
							case 8:
							case 10:
							{
								if (start < lTagPos)
								{
									output.Add(new MarkupFragment(sMarkup, start, lTagPos));
								}
								start = cPos;
								break;
							}
						}
						break;
					}
					case S_24: //start close metatag
					case S_25: //start close tag
					case S_49: //start end attribute value
					{
						// s24 and s49 end a value; s24 also ends the tag, so for it both blocks
						// below run, the value block first.
						if (s24 == state || s49 == state)
						{
							// sMarkup[start, cPos) is the value whenever BeginValue moved start to
							// its first character.
							int valueType = tagIdentifier.EndValue(cPos);
							string temp;
							MarkupFragment urlFrag;
							switch (valueType)
							{
								// The handler is replaced by ProcessOnSubmit's result; clearing
								// bProcessRefresh stops the form close below from adding a second
								// onsubmit.
								case 15: //onsubmit
								{
									if (bProcessRefresh)
									{
										temp = XPStringUtility.Trim(XPStringUtility.Substring(sMarkup, start, cPos));
										start = cPos;
										output.Add(new MarkupFragment(ProcessOnSubmit(temp, refreshFunc)));
										bProcessRefresh = false;
									}
									if (!processLink)
									{
										urlAttrib = false;
									}
									break;
								}
								case 7:
								{
									if (!processLink)
									{
										urlAttrib = false;
									}
									break;
								}
								case 9: //namespace token
								{
									// Every character must lie between '!' and '~' and must not be
									// '<'. An empty value leaves bLegal false and is ignored
									// without a warning.
									temp = XPStringUtility.Substring(sMarkup, start, cPos);
									bool bLegal = false;
									for (int i = 0; i < temp.Length; i++)
									{
										char chToken = XPStringUtility.CharAt(temp, i);
										bLegal = chToken >= '!' && chToken <= '~' && chToken != '<';
										if (!bLegal)
										{
											logger.Warn("Namespace token '{0}' contains illegal character and will be ignored.  Tokens must contain characters between 0x21 and 0x7e and may not include '<'.", temp);
											break;
										}
									}
									if (bLegal)
									{
										logger.Info("found unique namespace token '{0}'", temp);
										namespaceToken = temp;
										// firstToken is checked against every later character
										// before the full token is compared.
										firstToken = XPStringUtility.CharAt(namespaceToken, 0);
									}
									break;
								}
								case 8: //transformer directive
								{
									temp = XPStringUtility.Trim(XPStringUtility.Substring(sMarkup, start, cPos));
									// Any value other than off, ignoring case and surrounding
									// spaces, leaves URL scanning on.
									fixURL = !(0 == XPStringUtility.CompareIgnoreCase(temp, "off"));
									logger.Info("transformer directive, fixURL is {0}", fixURL ? "on" : "off");
									break;
								}
								case 10:
								{
									temp = XPStringUtility.Trim(XPStringUtility.Substring(sMarkup, start, cPos));
									// Resolved against the current base; a null result leaves the
									// original text in place, because start does not move.
									urlFrag = ProcessURL(temp, baseUrl, spRedirectSpace, null);
									if (null != urlFrag)
									{
										output.Add(urlFrag);
										start = cPos;
									}
									break;
								}
								case 3: //new base url
								{
									if (!processLink)
									{
										// The base is updated before this value is rewritten, so
										// both this URL and later relative ones resolve against
										// the new base.
										temp = XPStringUtility.Trim(XPStringUtility.Substring(sMarkup, start, cPos));
										baseUrl = CSPResponse.GetPathFromURL(temp, true);
										urlFrag = ProcessURL(temp, baseUrl, spRedirectSpace, null);
										if (null != urlFrag)
										{
											output.Add(urlFrag);
											start = cPos;
										}
									}
									break;
								}
								case 4: //meta content url
								{
									if (!processLink)
									{
										temp = XPStringUtility.Trim(XPStringUtility.Substring(sMarkup, start, cPos));
										// The search runs on a lower-cased copy while the URL
										// keeps its case. Example: content '5; url=/next' gives
										// iIndex 3, then 7 after adding the four characters of
										// url=, so '5; url=' is copied and '/next' goes to
										// ProcessURL.
										string sContent = XPStringUtility.ToLowerCase(temp);
										int iIndex = XPStringUtility.IndexOf(sContent, c_sContentURL);
										if (-1 != iIndex)
										{
											iIndex += c_sContentURL.Length;
											temp = XPStringUtility.Substring(temp, iIndex);
											logger.Info("meta content URL = '{0}'", temp);
											output.Add(new MarkupFragment(sMarkup, start, start + iIndex));
											urlFrag = ProcessURL(temp, baseUrl, spRedirectSpace, null);
											if (null != urlFrag)
											{
												output.Add(urlFrag);
												start = cPos;
											}
										}
									}
									break;
								}
								case 5:
								{
									if (!processLink)
									{
										temp = XPStringUtility.Trim(XPStringUtility.Substring(sMarkup, start, cPos));
										// ProcessURLList appends every piece, rewritten or not, so
										// start always moves to the end of the value; case 6 below
										// does the same with a space separator.
										ProcessURLList(temp, ',', output, spRedirectSpace);
										start = cPos;
									}
									break;
								}
								case 6:
								{
									if (!processLink)
									{
										temp = XPStringUtility.Trim(XPStringUtility.Substring(sMarkup, start, cPos));
										ProcessURLList(temp, ' ', output, spRedirectSpace);
										start = cPos;
									}
									break;
								}
								case 2:
								case 14:
								case 16:
								{
									if (!processLink)
									{
										// The value is rewritten only when no wrapper is open,
										// none was closed inside it and no namespace token was
										// replaced in it; only type 16 lets ProcessURL return the
										// refresh-in-place kind.
										temp = XPStringUtility.Trim(XPStringUtility.Substring(sMarkup, start, cPos));
										urlAttrib = false;
										stateUrl = s30;
										if (!bInAttribute && !bClose && start > lUpdatePos)
										{
											if (16 == valueType)
											{
												urlFrag = ProcessURL(temp, baseUrl, spRedirectSpace, spRefreshSpace);
											}
											else
											{
												urlFrag = ProcessURL(temp, baseUrl, spRedirectSpace, null);
											}
											if (null != urlFrag)
											{
												output.Add(urlFrag);
												start = cPos;
											}
										}
									}
									break;
								}
							}
						}
						// The tag identifier now has the tag that just ended, so GetTagType and
						// IsClose describe it.
						if (s24 == state || s25 == state)
						{
							tagIdentifier.Close(cPos);
							switch (tagIdentifier.GetTagType())
							{
								case 16: //form
								{
									// An opening form tag with no rewritten onsubmit gets one
									// inserted just before its '>'; for sUniqueID 42 the inserted
									// handler is pt_42.formRefresh(this); return false;. Any other
									// form tag close re-arms bProcessRefresh for the next form.
									if (bProcessRefresh && !tagIdentifier.IsClose())
									{
										output.Add(new MarkupFragment(sMarkup, start, cPos));
										start = cPos;

										output.Add(new MarkupFragment(" onsubmit=\"" + refreshFunc + "; return false;\""));
									}
									else
									{
										bProcessRefresh = !(null == spRefreshSpace);
									}
									break;
								}
								case 2:
								{
									// While a tag of type 2 is open, all text is scanned for URL
									// expressions.
									processLink = !tagIdentifier.IsClose();
									break;
								}
								case 18:
								{
									if (!tagIdentifier.IsClose())
									{
										// The opening tag, including its '>', is copied first, and
										// marker 18 follows it.
										output.Add(new MarkupFragment(sMarkup, start, cPos+1));
										output.Add(new MarkupFragment(18));
										start = cPos+1;
									}
									break;
								}
								case 17:
								{
									// Marker 19 goes before a closing tag, and start = lTagPos
									// keeps the tag itself for later copying; marker 20 goes after
									// an opening tag.
									if (tagIdentifier.IsClose())
									{//close tag
										if (start < lTagPos)
										{
											output.Add(new MarkupFragment(sMarkup, start, lTagPos));
										}
										output.Add(new MarkupFragment(19));
										start = lTagPos;
									}
									else
									{//Open tag
										output.Add(new MarkupFragment(sMarkup, start, cPos+1));
										output.Add(new MarkupFragment(20));
										start = cPos+1;
									}
									break;
								}
								case 4:
								{
									if (start < lTagPos)
									{
										output.Add(new MarkupFragment(sMarkup, start, lTagPos));
									}
									// The whole tag from '<' to '>' is replaced by the
									// identifier's PT XML.
									output.Add(new MarkupFragment(tagIdentifier.GetPTXML()));
									start = cPos+1;
									break;
								}
								case 0:
								{//skip pt xml tag
									logger.Debug("skipping processed PT XML tag, lStartPos = {0}, lTagPos = {1}", start, lTagPos);

									// have to fix up the start pointer so that we 
									// don't add the text ourselves after we're
									// done skipping the tag
									if (start < lTagPos)
									{
										output.Add(new MarkupFragment(sMarkup, start, lTagPos));
									}
									start = cPos+1;							
									break;
								}
							}//switch
						}//end if
						break;
					}
				}
				
				//look out for url inside attribute
				if (fixURL && (processLink || urlAttrib))
				{
					// The URL machine's state is kept across the characters of one value or one
					// stretch of script text.
					stateUrl = stateUrl.NextStateCaseInsensitive(cur);
					
					// A wrapper opens right after the '(' of a call (s47) or after the '=' of a
					// property assignment (s72), unless the next character is also '=', which
					// makes it a comparison. Example: location.href=x; becomes location.href= then
					// the start function, x, ')' and ';'.
					if (s47 == stateUrl ||
						(s72 == stateUrl && '=' != XPStringUtility.CharAt(sMarkup, cPos+1)))
					{					
						output.Add(new MarkupFragment(sMarkup, start, cPos + 1));
						output.Add(startFunction_);
						start = cPos + 1;
						processForm = true;
						bInAttribute = true;
					}
						//check for end of url attribute
					else if (s48 == stateUrl)
					{
						// The terminator (';', '}', ')', ',' or a line break) is left out before
						// the ')', so it stays after the wrapper.
						output.Add(new MarkupFragment(sMarkup, start, cPos));
						output.Add(completeFunction);
						start = cPos;
						bInAttribute = false;
						bClose = true;
					}
					else if (s124 == stateUrl && null != spRefreshSpace)
					{
						// cPos is the '(' after SUBMIT, and cPos-6 is where the six letters of
						// submit begin, so form.submit( becomes form.onsubmit(.
						output.Add(new MarkupFragment(sMarkup, start, cPos-6));
						output.Add(new MarkupFragment(c_sOnSubmit));
						start = cPos;
						bInAttribute = false;
						bClose = true;
					}
				}
				else
				{
					// Scanning stopped while a wrapper was still open: it is closed before the
					// current tag if that tag began after start, and otherwise before the current
					// character.
					if (bInAttribute)
					{
						
						if (lTagPos > start)
						{
							output.Add(new MarkupFragment(sMarkup, start, lTagPos));
							start = lTagPos;
						}
						else
						{
							output.Add(new MarkupFragment(sMarkup, start, cPos));
							start = cPos;
						}
						output.Add(completeFunction);
					}
					// Leaving scanning resets the URL machine and both flags, so the next value
					// starts from s30.
					stateUrl = s30;
					bInAttribute = bClose = false;
				}
				
				if (' ' != firstToken)
				{
					// A match needs the whole token to fit in the rest of the markup, and the
					// comparison is exact, not case-insensitive.
					if (firstToken == cur && namespaceToken.Length <=  markupLength-cPos)
					{
						bool bMatch = true;
						int i = 1;
						while (bMatch && i < namespaceToken.Length)
						{
							if (!(XPStringUtility.CharAt(sMarkup, cPos+i) == XPStringUtility.CharAt(namespaceToken, i)))
							{
								bMatch = false;
							}
							++i;
						}
						if (bMatch)
						{
							logger.Info("found a token");
							output.Add(new MarkupFragment(sMarkup, start, cPos));
							start = cPos + namespaceToken.Length;
							lUpdatePos = start;
							output.Add(uniqueId_);
							// Example: token NS_ found at cPos 10 sets start to 13 and cPos to 12,
							// and the loop increment resumes at 13.
							cPos = start - 1;
						}
					}
				}
			}
			// Copies the tail; for empty markup nothing is added and the list stays empty.
			if (cPos > start)
			{
				output.Add(new MarkupFragment(sMarkup, start, cPos));
			}
			
			if (processForm && !bJSFile)
			{
				// Marker 7 is put first only for HTML input in which a start function was
				// inserted.
				output.Insert(0, new MarkupFragment(7));
			}
			
			return output;
		}
		
		/// <summary>
		/// Determines if the given string is a valid URL with the prefix of HTTP.
		/// </summary>
		/// <param name="sURL">the sURL.</param>
		private static bool IsHttp(string sURL)
		{
			// Needs more than four characters, so 'http' alone is rejected. Only the first four
			// letters are checked, case-insensitively, and callers inspect the fifth for ':' or
			// 's'.
			if(sURL.Length <= 4)
			{
				return false;
			}
			else
			{
				const char HTTP_CHR = 'H';

				char ch1 = XPStringUtility.CharAt(sURL, 0);
				char ch2 = XPStringUtility.CharAt(sURL, 1);
				char ch3 = XPStringUtility.CharAt(sURL, 2);
				char ch4 = XPStringUtility.CharAt(sURL, 3);
				return (( 'h' == ch1 || HTTP_CHR == ch1 ) && ( 't' == ch2 || 'T' == ch2 ) && ( 't' == ch3 || 'T' == ch3 ) && ( 'p' == ch4 || 'P' == ch4 ));
			}
		}

		private static void ProcessURLList(string sURL, char chSeperator, XPArrayList arChunks, IOKRedirectSpace spRedirectSpace)
		{
			logger.Debug("TurboParser.ProcessURLList list='{0}' seperator='{1}'", sURL, XPConvert.ToString(chSeperator));

			string sNextURLs = "";
			// Trimming at every level drops spaces after a separator, so 'a  b' split on ' '
			// yields 'a ' and 'b'.
			sURL = XPStringUtility.Trim(sURL);
			int iIndex = sURL.IndexOf(chSeperator);
			
			if(iIndex != -1){
				sNextURLs = sURL.Substring(iIndex + 1);
				sURL = sURL.Substring(0, iIndex + 1);  //we need to include seperator here so that it will be appended later
				logger.Debug("TurboParser.ProcessURLList URL='{0}' list='{1}'", sURL, sNextURLs);
			}
			
			MarkupFragment fragment = null;
			if(IsHttp(sURL)){
				IOKUrl spURL = null;
				try{
					spURL = InternalSession.GetHttpService().CreateUrl(sURL);
					// The fifth character tells http: apart from https; the item checked still
					// carries its separator.
					char ch = XPStringUtility.CharAt(sURL, 4);
					if(':' == ch){
						if(spRedirectSpace.Match(spURL)){
							fragment = new MarkupFragment(sURL, 6);
						}
					}
					else if('S' == ch || 's' == ch){
						if(spRedirectSpace.Match(spURL)){
							fragment = new MarkupFragment(sURL, 8);
						}
					}
				}
				catch(XPException){
					logger.Debug("TurboParser.ProcessURL Illegal URL '{0}' will not be gatewayed", sURL);
				}
			}
			
			if(null == fragment){
				fragment = new MarkupFragment(sURL);
			}
			
			arChunks.Add(fragment);
			if(sNextURLs.Length > 0){
				ProcessURLList(sNextURLs, chSeperator, arChunks, spRedirectSpace);
			}
		}

		/// <summary>
		/// Handles the transformation for tags that have url-type construct within their attributes, e.g. <FORM action="receive.cgi" method="POST">
		/// </summary>
		/// <param name="sURL">url to be processed.</param>
		/// <param name="sBaseURL">base url to be used to solve any relative urls.</param>
		/// <param name="spRedirectSpace">redirectSpace for gateway redirection processing.</param>
		/// <param name="spRefreshSpace">refreshSpace for gateway in place processing.</param>
		/// <returns>a MarkupFragment based on the input url.</returns>
		public static MarkupFragment ProcessURL(string sURL, string sBaseURL, IOKRedirectSpace spRedirectSpace, IOKRedirectSpace spRefreshSpace)
		{
			// Returns null to tell the caller to keep the original text: for '#' anchors, for
			// results that are not http after combining, and for http-prefixed strings whose fifth
			// character is neither ':' nor 's'.
			logger.Debug("TurboParser.ProcessURL URL = '{0}'", sURL);

			//The url starts with '#' means an anchor link on the same web page.
			//It need not to be transformed, just be redirected to the real URL.
			if(sURL.Length > 0 && '#' == XPStringUtility.CharAt(sURL, 0))
			{
				return null;
			}

			//'pt:/' is internal link
			if(sURL.Length > 3 && 
				'p' == XPStringUtility.CharAt(sURL, 0) &&
				't' == XPStringUtility.CharAt(sURL, 1) &&
				':' == XPStringUtility.CharAt(sURL, 2) &&
				'/' == XPStringUtility.CharAt(sURL, 3))
			{
				// The prefix check is case-sensitive, and kind 9 carries the URL as written,
				// without combining it with the base.
				return new MarkupFragment(sURL, 9);
			}
			
			//Transform URL to absolute URL.
			XPStringBuilder output = new XPStringBuilder(sBaseURL.Length + sURL.Length);
			
			URIComparator.CombineURIs(sBaseURL, sURL, output, false);

			//A url begins with http: or https: indicates absolute URL.
			sURL = output.ToString();
			if(IsHttp(sURL))
			{
				//Check if URL matches the refresh-in-place gateway scope
				IOKUrl spURL = null;
				try{
					spURL = InternalSession.GetHttpService().CreateUrl(sURL);
				}
				catch(XPException)
				{
					logger.Debug("TurboParser.ProcessURL Illegal URL '{0}' will not be gatewayed", sURL);
					// A URL that CreateUrl rejects is still returned in its absolute form; it is
					// just not gatewayed.
					return new MarkupFragment(sURL);
				}
				// The refresh space is checked before the redirect space, so a URL that matches
				// both becomes kind 10.
				if(null != spRefreshSpace && spRefreshSpace.Match(spURL))
				{
					logger.Debug("TurboParser.ProcessURL found a matching in-place refresh gateway prefix for '{0}'", sURL);
					return new MarkupFragment(sURL, 10);
				}

				//Check if URL matches the redirecting redirect gateway scope
				char ch = XPStringUtility.CharAt(sURL, 4);
				if(':' == ch)
				{
					if(null != spRedirectSpace && spRedirectSpace.Match(spURL))
					{
						logger.Debug("TurboParser.ProcessURL found a matching gateway prefix for '{0}'", sURL);
						return new MarkupFragment(sURL, 6);			
					}
					else
					{
						return new MarkupFragment(sURL);
					}
				}
				else if('S' == ch || 's' == ch)
				{
					if(null != spRedirectSpace && spRedirectSpace.Match(spURL))
					{
						logger.Debug("TurboParser.ProcessURL found a matching gateway prefix for '{0}'", sURL);
						return new MarkupFragment(sURL, 8);
					}
					else
					{
						return new MarkupFragment(sURL);
					}
				}
			}
			else
			{
				//other protocol other than pt/http/https: is ignored
				logger.Debug("TurboParser.ProcessURL unrecognized protocol '{0}' will not be gatewayed", sURL);
				return null;
			}
			return null;
		}

		/// <summary>
		/// Appends the form refresh call to an onsubmit handler.
		/// </summary>
		/// <param name="sOnSubmit">the onsubmit handler</param>
		/// <param name="sFormRefreshFunction">the form refresh call</param>
		/// <returns>the combined handler</returns>
		public static string ProcessOnSubmit(string sOnSubmit, string sFormRefreshFunction)
		{
			// If the handler already contains return, the refresh call is chained into that
			// expression with &&. Because && binds tighter than ?:, the handler always returns
			// false and formRefresh runs only when the original expression is truthy; for example
			// 'return check();' becomes 'return check() && pt_42.formRefresh(this) ? false :
			// false;'. Otherwise the handler is passed through ForceEndsWith with ';' and followed
			// by the call and return false.
			int iIndex = XPStringUtility.IndexOf(sOnSubmit, c_sReturn);
			if(iIndex != -1)
			{
				if(XPStringUtility.EndsWith(sOnSubmit, c_sSemicolon))
				{
					// One trailing ';' is removed so the appended text stays inside the return
					// statement.
					sOnSubmit = XPStringUtility.Substring(sOnSubmit, 0, sOnSubmit.Length - 1);
				}
				return sOnSubmit + " && " + sFormRefreshFunction + " ? false : false;";
			}
			else
				return XPStringUtility.ForceEndsWith(sOnSubmit, c_sSemicolon) + sFormRefreshFunction + "; return false;";
		}

		/// <summary>
		/// Private method that combines the url with the base url and appends the result
		/// to the passed in arrayList when it is an http url.
		/// </summary>
		private static bool PTCombineURL(string sBaseURL, string sURL, XPArrayList arURLs) 
		{
			// Null or empty input adds nothing; the callers in this class ignore the returned
			// bool.
			if(null != sURL && sURL.Length > 0)
			{
				XPStringBuilder output = new XPStringBuilder(sBaseURL.Length + sURL.Length);
				URIComparator.CombineURIs(sBaseURL, sURL, output, false);
				sURL = output.ToString();

				if(IsHttp(sURL))
				{
					arURLs.Add(sURL);
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// used to extract links only from a html markup
		/// </summary>
		/// <param name="arrHtml">byte array of html bytes</param>
		/// <param name="sSourceURL">url where the html is from </param>
		/// <param name="sCharset">html document's charset</param>
		/// <returns>an object containing all the links in the doc and the robots value</returns>
		public static HtmlFilterLinks GetLinks(byte[] arrHtml, string sSourceURL, string sCharset)
		{
			// Runs the HTML machine over the decoded page without producing output. Links come
			// from URL-type values (types 2 and 16), from string literals in scanned script and
			// attribute expressions, and from meta refresh content; each is made absolute against
			// sSourceURL, which a type 3 value replaces.
			string sRobots = "";
			XPArrayList arUrls = new XPArrayList();
			string sLastMetaName = null;
			string sLastMetaContent = null;
			if (null == sCharset || 0 == sCharset.Length)
			{
				// Without a charset, the bytes are searched for a META declaration; if decoding
				// then fails, the default encoding is used instead.
				sCharset = CharsetConverter.GetCharsetFromMetaTag(arrHtml,false);
				logger.Info("TurboParser.GetLinks, found charset '{0}' declaration in a META tag.", sCharset);
			}
			else
			{
				logger.Info("TurboParser.GetLinks, using charset '{0}'.", sCharset);
			}
			
			string strDoc;
			try
			{
				strDoc = XPEncoding.GetString(arrHtml, sCharset);
			}
			catch (XPException)
			{
				logger.Warn("TurboParser.GetLinks, charset '{0}' unsupported, using default charset '{1}'", sCharset, XPStringUtility.DEFAULT_ENCODING);
				strDoc = XPEncoding.GetString(arrHtml, XPStringUtility.DEFAULT_ENCODING);
			}

			MarkupTagIdentifier mti = new MarkupTagIdentifier(strDoc);
			FSMState state = s0;
			FSMState stateurl = s30;

			int iStart = 0;
			bool bInScript = false, bInAttribute = false, bClose = false, bUrlFound = false;

			//do the single pass processing
			char ch;
			int iMarkDocLen = strDoc.Length;
			for (int iMarkDocPos = 0; iMarkDocPos < iMarkDocLen; iMarkDocPos++)
			{
				ch = XPStringUtility.CharAt(strDoc, iMarkDocPos);
				state = state.NextStateCaseInsensitive(ch);
				string sHref;
				// A meta name and content pair is used only when the next '<' arrives and both
				// parts are set, and it is then cleared, so a meta tag with no '<' after it is
				// never used.
				if (state == s1) //start enter tag
				{
					//MetaName signifies the META tag was used to specify a Robot directive
					if (null != sLastMetaName && null != sLastMetaContent)
					{
						// For ROBOTS the content is kept, the last such tag winning; for REFRESH
						// the text after url=, found case-insensitively, is added as a link.
						if (0 == XPStringUtility.CompareIgnoreCase(sLastMetaName, c_lpctstrRobotTag))
						{
							sRobots = sLastMetaContent;
						}
						else if (0 == XPStringUtility.CompareIgnoreCase(sLastMetaName, c_lpctstrRefreshTag))
						{
							string sContent = XPStringUtility.ToLowerCase(sLastMetaContent);
							int iIndex = XPStringUtility.IndexOf(sContent, c_sContentURL);
							if (-1 != iIndex)
							{
								iIndex += c_sContentURL.Length;
								string sURL = XPStringUtility.Substring(sLastMetaContent, iIndex);
								logger.Info("meta content URL = '{0}'", sURL);
								//Add the content url in the output for refresh.
								PTCombineURL(sSourceURL, sURL, arUrls);
							}
						}
						sLastMetaName = null;
						sLastMetaContent = null;
					}
				}
				if (state == s5 || state == s7 || state == s8 || state == s12)
				{
					//states within the machine that indicate we just ended an attribute
					mti.Close(iMarkDocPos);
				}
				if (state == s2) //start leave tag
				{
					mti.InCloseTagName(iMarkDocPos);
				}
				if (state == s3) //start leave singleton
				{
					mti.CloseSingleton(iMarkDocPos);
				}
				if (state == s4) //start in tag name
				{
					mti.InTagName(iMarkDocPos);
				}
				if (state == s6) //start in attribute name
				{
					mti.InAttributeName(iMarkDocPos);
				}
				if (state == s21 || state == s22 || state == s23) //start begin attribute value
				{
					// Types 7 and 15 are scanned with the URL machine from s30. Types 3, 4 and 13
					// only record where the value starts, and 2 and 16 start the URL machine at
					// s26, so only javascript: values are scanned. Inside script nothing changes
					// here.
					switch (mti.BeginValue(iMarkDocPos))
					{
						case 7:
						case 15:
							if(!bInScript){
								bInAttribute = true;
							}
							break;
						case 3:
						case 4:
						case 13:
							if(!bInScript){
								iStart = iMarkDocPos;
							}
							break;
						case 2:
						case 16:
							if(!bInScript){
								bInAttribute = true;
								stateurl = s26;
								iStart = iMarkDocPos;
							}
							break;
						default:break;
					}
				}
				if (state == s24 || state == s49) //start end attribute value
				{
					if(!bInScript){
						switch (mti.EndValue(iMarkDocPos))
						{
							case 7:
							case 15:
								bInAttribute = false;
								break;
							case 4:
								sLastMetaContent = XPStringUtility.Trim(XPStringUtility.Substring(strDoc, iStart, iMarkDocPos));
								break;
							case 13:
								sLastMetaName = XPStringUtility.Trim(XPStringUtility.Substring(strDoc, iStart, iMarkDocPos));
								break;
							case 2:
							case 16:
								bInAttribute = false;
								stateurl = s30;
								// A type 2 or 16 value is taken as a link only if no string
								// literal was opened in it (bClose) and no scanned expression
								// ended in it (bUrlFound).
								if (!bClose && !bUrlFound)
								{
									sHref = XPStringUtility.Trim(XPStringUtility.Substring(strDoc, iStart, iMarkDocPos));
									PTCombineURL(sSourceURL, sHref, arUrls);
								}
								break;
							case 3:
								// Type 3 replaces the base for all later links, taken as written.
								sSourceURL = XPStringUtility.Trim(XPStringUtility.Substring(strDoc, iStart, iMarkDocPos));
								break;
							default: break;
						}
					}
				}
				if (state == s24 || state == s25) //start close tag or metatag
				{
					mti.Close(iMarkDocPos);
					int iTagType = mti.GetTagType();
					if (2 == iTagType)
					{
						// Text after an opening tag of type 2 is scanned until its closing tag.
						bInScript = !mti.IsClose();
					}
				}

				//next state analyzes for urls.
				if (bInScript || bInAttribute)
				{
					stateurl = stateurl.NextStateCaseInsensitive(ch);
					//not begun	tracking attribs yet...
					if (! bClose && (stateurl == s53 || stateurl == s54 || stateurl == s215 || stateurl == s216))
					{
						iStart = iMarkDocPos + 1;
						bClose = true;
					}
					else if (stateurl == s48) //exiting attribute
					{
						// Example: in location.href='a.html'; the quote after '=' sets iStart
						// after it, the closing quote returns to s73, and ';' reaches s48 at
						// position p, so [iStart, p-1) is a.html. An empty string fails the length
						// test and is skipped.
						if (bClose && iMarkDocPos > iStart+1)
						{
							sHref = XPStringUtility.Trim(XPStringUtility.Substring(strDoc, iStart, iMarkDocPos -1));
							PTCombineURL(sSourceURL, sHref, arUrls);
						}
						bClose = false;
						// bUrlFound keeps the whole value from also being added as a link when it
						// ends.
						bUrlFound = true;
					}
				}
				else
				{
					// Scanning ended while a string was still open: whatever followed the quote up
					// to here is used as a link.
					if (bClose)
					{
						sHref = XPStringUtility.Trim(XPStringUtility.Substring(strDoc, iStart, iMarkDocPos));
						PTCombineURL(sSourceURL, sHref, arUrls);
					}
					stateurl = s30;
					bClose = bUrlFound = false;
				}
			}
			return new HtmlFilterLinks(arUrls, sRobots);
		}

		/// <summary>
		/// Return the word count for a HTML topic.
		/// </summary>
		/// <param name="sSummaryFragment">a html topic.</param>
		/// <returns>the word count</returns>
		private static int ScoreSummaryFragment(string sSummaryFragment)
		{
			// Counts letters and digits, not words: 'a-b c' scores 3.
			int iScore = 0;
			for (int i = 0; i < sSummaryFragment.Length; ++i)
			{
				if(XPCharacterUtility.IsLetterOrDigit(XPStringUtility.CharAt(sSummaryFragment, i)))
				{
					++iScore;
				}
			}
			return iScore;
		}

		/// <summary>
		/// used to extraction properties from the html markup
		/// </summary>
		/// <param name="arrHtml">byte array of html bytes</param>
		/// <param name="sURL">the document url to parse</param>
		/// <param name="sCharset">html document's charset</param>
		/// <returns>a hashtable of all the properties and their values</returns>
		public static IXPDictionary GetPropValues(byte[] arrHtml, string sURL, string sCharset)
		{
			// Collects meta name and content pairs, name: value pairs written in comments, the
			// title, B and H1 to H6 texts, and the text run with the most letters and digits as
			// Summary, all HTML-decoded. With a '#anchor' in sURL, headings are kept only while
			// inside the element whose type 12 value equals the anchor, and the text there is also
			// stored as Anchor Section.
			XPHashtable hsh = new XPHashtable();
			bool bCheckoutSection = false;
			string sAnchor = null;
			if(null != sURL && sURL.Length > 0)
			{
				// The last '#' wins, and its text is compared case-insensitively with type 12
				// values.
				int index = sURL.LastIndexOf('#');
				if(-1 != index)
				{
					sAnchor = sURL.Substring(index + 1);
					bCheckoutSection = true;
				}
			}
			
			//Properties parsed from a web page.
			//Key = (<Tag>) or (Title) or (Summary) or (Heading1...) or (Anchor Section)
			//Value = the property values for Key
			bool 
				bInTitle = false, 
				bInHead = false, 
				bInMeta = false, 
				bInJava = false,   
				bInXML = false, 
				bInAnchor = false;
					
			//autoscore
			int iScore = 0;
						
			// jsbuf gathers comment text, bufSummary the text inside title, B and H tags, bufHTML
			// body text between tags for summary scoring, and bufAnchor the text inside the
			// requested section.
			WCharBuffer jsbuf = new WCharBuffer(500);
			WCharBuffer bufSummary = new WCharBuffer(100);
			WCharBuffer bufHTML = new WCharBuffer(500);
			WCharBuffer bufAnchor = new WCharBuffer(500);

			string strMetaName = null;
			string strMetaContent = null;
			string sValue = null;
			string sTitle = null;
			
			//Heading[n] and bold count
			int i1 = 1, i2 = 1, i3 = 1, i4 = 1, i5 = 1, i6 = 1, i7 = 1;
			if (null == sCharset || 0 == sCharset.Length)
			{
				sCharset = CharsetConverter.GetCharsetFromMetaTag(arrHtml,false);
				logger.Info("TurboParser.GetPropValues, found charset '{0}' declaration in a META tag.", sCharset);
			}
			else
			{
				logger.Info("TurboParser.GetPropValues, using charset '{0}'.", sCharset);
			}
			string strDoc;
			try
			{
				strDoc = XPEncoding.GetString(arrHtml, sCharset);					
			}
			catch (XPUnsupportedEncodingException)
			{
				logger.Warn("TurboParser.GetPropValues, charset '{0}' unsupported, using default charset '{1}'", sCharset, XPStringUtility.DEFAULT_ENCODING);
				strDoc = XPEncoding.GetString(arrHtml, XPStringUtility.DEFAULT_ENCODING);
			}

			MarkupTagIdentifier mti = new MarkupTagIdentifier(strDoc);
			FSMState state = s0;
				
			int iStart = 0;
				
			//do the single pass processing
			int iMarkDocLen = strDoc.Length;
			for (int iMarkDocPos = 0; iMarkDocPos < iMarkDocLen; iMarkDocPos++)
			{
				char ch = XPStringUtility.CharAt(strDoc, iMarkDocPos);
				state = state.NextStateCaseInsensitive(ch);
				// Text inside title or a B or H tag goes to bufSummary only; other text goes to
				// bufHTML unless bInHead, bInMeta, bInJava or bInXML is set, and also to bufAnchor
				// while in the section.
				if (state == s0)
				{
					if (bInTitle)
					{
						bufSummary.Add(ch);
					}
					else
					{
						if (!bInHead && !bInMeta && !bInJava && !bInXML)
						{
							bufHTML.Add(ch);
						}
						if (bInAnchor)
						{
							bufAnchor.Add(ch);
						}
					}
				}
				if (state == s1) //start enter tag
				{
					// At each '<', the text since the previous '<' is scored and kept if it beats
					// the best so far; once the score reaches c_lTargetSummaryScore, no further
					// fragments are scored. Example: 'Hello, world 42' scores 12.
					if (iScore < c_lTargetSummaryScore)
					{
						string sTopic = Global.PTHTMLDecode(bufHTML.ToString());
						bufHTML.Clear();
						int iTopicScore = ScoreSummaryFragment(sTopic);
						if (iTopicScore > iScore)
						{
							sValue = sTopic;
							iScore = iTopicScore;
						}
					}
					//MetaName tells us this was a <META name="" content=""> and we continue parsing for the content
					if (null != strMetaName && null != strMetaContent)
					{
						//all is well we can add a name value pair
						hsh.PutElement(Global.PTHTMLDecode(strMetaName), Global.PTHTMLDecode(strMetaContent));
						strMetaName = null;
						strMetaContent = null;
					}//end if
				}//end if state == s1
				if (state == s5 || state == s7 || state == s8 || state == s12)
				{
					//states within the machine that indicate we just ended an attribute
					mti.Close(iMarkDocPos);
				}
				if (state == s2) //start leave tag
				{
					mti.InCloseTagName(iMarkDocPos);
				}
				if (state == s3) //start leave singleton
				{
					mti.CloseSingleton(iMarkDocPos);
				}
				if (state == s4) //start in tag name
				{
					mti.InTagName(iMarkDocPos);
				}
				if (state == s6) //start in attribute name
				{
					mti.InAttributeName(iMarkDocPos);
				}
				if (state == s21 || state == s22 || state == s23) //start begin attribute value
				{
					// Types 4, 12 and 13 record where their value starts, for the end-value cases
					// below.
					switch (mti.BeginValue(iMarkDocPos))
					{
						case 4:
						case 12:
						case 13:
							iStart = iMarkDocPos;
							break;

						default:break;
					}
				}
				if (state == s24 || state == s49) //start end attribute value
				{
					switch (mti.EndValue(iMarkDocPos))
					{
						case 4:
							strMetaContent = XPStringUtility.Trim(XPStringUtility.Substring(strDoc, iStart, iMarkDocPos));
							break;
						case 13:
							strMetaName = XPStringUtility.Trim(XPStringUtility.Substring(strDoc, iStart, iMarkDocPos));
							break;
						case 12:
							if (bCheckoutSection)
							{//if we are doing a section checkout we have to test for the anchor
								string sObj = XPStringUtility.Trim(XPStringUtility.Substring(strDoc, iStart, iMarkDocPos));
								bInAnchor = 0 == XPStringUtility.CompareIgnoreCase(sObj, sAnchor);
							}
							break;
						default:break;
					}
				}
				if (state == s61 || state == s62 || state == s63)
				{//always store nchars if in a comment looking for value
					// Comment characters are buffered from the second '-' of '<!--' through the
					// final '--'.
					jsbuf.Add(ch);
				}
				if (state == s104)
				{//in a comment read to end of comment w/buffer
					// scan for property/value pairs within comment
					string sComment = jsbuf.ToString();
					jsbuf.Clear();
					// Only the first ':' splits name from value. Example: <!--a:b--> buffers
					// '-a:b--'; ':' is at 2, so the name is [1,2) = 'a' and the value [3,4) = 'b',
					// with the leading '-' and the trailing '--' left out. Names containing '{'
					// are ignored.
					int index = XPStringUtility.IndexOf(sComment, ':');
					if(-1 != index){
						string strName = XPStringUtility.Substring(sComment, 1, index);
						if(-1 == XPStringUtility.IndexOf(strName, '{')){
							strName = XPStringUtility.Trim(Global.PTHTMLDecode(strName));
							string strValue = XPStringUtility.Trim(Global.PTHTMLDecode(XPStringUtility.Substring(sComment, index + 1, sComment.Length - 2)));
							hsh.PutElement(strName, strValue);
						}
					}
				}
				if (state == s24 || state == s25) //start close tag or metatag
				{
					object[] tagLabel = null;
					mti.Close(iMarkDocPos);
					switch (mti.GetTagType())
					{
						case 5:
							bInHead = !mti.IsClose();
							break;
						case 6:
							// The title text is stored when the title tag closes, unless a section
							// was requested.
							bInTitle = !mti.IsClose();
							if (!bInTitle)
							{
								sTitle = bufSummary.ToString();
								if (!bCheckoutSection)
								{
									hsh.PutElement("Title", Global.PTHTMLDecode(sTitle));
								}
							}//end if
							break;
						case 14:
							bInMeta = !mti.IsClose();
							break;
						case 2:
							bInJava = !mti.IsClose();
							break;
						case 15:
							bInXML = !mti.IsClose();
							break;
						case 7: 
							// Types 7 to 13 reuse bInTitle, so their text goes to bufSummary,
							// which an opening tag clears; a closing tag labels it B (type 7) or
							// H1 to H6 (types 8 to 13).
							bInTitle = !mti.IsClose();
							if (bInTitle)
							{
								bufSummary.Clear();
							}
							else
							{
								tagLabel = new object[] { "B", XPConvert.ToString(i7++) };
							}
							break;
						case 8: 
							bInTitle = !mti.IsClose();
							if (bInTitle)
							{
								bufSummary.Clear();
							}
							else
							{
								tagLabel = new object[] { "H1", XPConvert.ToString(i1++) };
							}
							break;
						case 9: 
							bInTitle = !mti.IsClose();
							if (bInTitle)
							{
								bufSummary.Clear();
							}
							else
							{
								tagLabel = new object[] { "H2", XPConvert.ToString(i2++) };
							}
							break;
						case 10: 
							bInTitle = !mti.IsClose();
							if (bInTitle)
							{
								bufSummary.Clear();
							}
							else
							{
								tagLabel = new object[] { "H3", XPConvert.ToString(i3++) };
							}
							break;
						case 11: 
							bInTitle = !mti.IsClose();
							if (bInTitle)
							{
								bufSummary.Clear();
							}
							else
							{
								tagLabel = new object[] { "H4", XPConvert.ToString(i4++) };
							}
							break;
						case 12: 
							bInTitle = !mti.IsClose();
							if (bInTitle)
							{
								bufSummary.Clear();
							}
							else
							{
								tagLabel = new object[] { "H5", XPConvert.ToString(i5++) };
							}
							break;
						case 13: 
							bInTitle = !mti.IsClose();
							if (bInTitle)
							{
								bufSummary.Clear();
							}
							else
							{
								tagLabel = new object[] { "H6", XPConvert.ToString(i6++) };
							}
							break;
					}
					if (null != tagLabel)
					{
						string strLabel = bufSummary.ToString();
						// Outside section mode every label is stored; in section mode only labels
						// closed inside the section are stored, and the first of them becomes
						// Title.
						if (bInAnchor || !bCheckoutSection)
						{
							hsh.PutElement(XPFormat.Format("<{0}>({1})", tagLabel), 
								Global.PTHTMLDecode(strLabel));							
							if (bCheckoutSection && null == sTitle)
							{
								sTitle = strLabel;
								hsh.PutElement("Title", Global.PTHTMLDecode(sTitle));
							}
						}
					}
				}
			}//end for
			
			// Anchor Section is added only when some section text was collected.
			string anchorsValues = bufAnchor.ToString();
			if(null != anchorsValues && anchorsValues.Length > 0){
				hsh.PutElement("Anchor Section", Global.PTHTMLDecode(anchorsValues));
			}
			
			// Summary is always put, taken from the best-scoring fragment.
			hsh.PutElement("Summary", Global.PTHTMLDecode(sValue));
			logger.Info("TurboParser.GetPropValues, summary score = {0}", iScore);
			
			return hsh;
		}

		/// <summary>
		/// IDs given to the states built with them; Transform switches on these values.
		/// </summary>
		private const int S_1 = 1;
		private const int S_2 = 2;
		private const int S_3 = 3;
		private const int S_4 = 4;
		private const int S_5 = 5;
		private const int S_6 = 6;
		private const int S_7 = 7;
		private const int S_8 = 8;
		private const int S_12 = 12;
		private const int S_21 = 21;
		private const int S_22 = 22;
		private const int S_23 = 23;
		private const int S_24 = 24;
		private const int S_25 = 25;
		private const int S_49 = 49;
		private const int S_124 = 124;
		/// <summary>
		/// Number of nested parenthesis levels the argument scanner built in the constructor tracks
		/// before it stops counting.
		/// </summary>
		private const int c_iNestedDepth = 20;
		
		/// <summary>
		/// Sentinel for firstToken meaning no namespace token; a legal token can never contain a
		/// space.
		/// </summary>
		private const char c_chNoToken = ' ';
		
		/// <summary>
		/// Searched for in lower-cased meta content; the text after it is the refresh URL.
		/// </summary>
		private const string c_sContentURL = "url=";
		private const string c_sEndFunction = ")";
		private const string c_sReturn = "return";
		private const string c_sOnSubmit = "onsubmit";
		private const string c_sSemicolon = ";";
		private const string c_lpctstrRobotTag = "ROBOTS";
		private const string c_lpctstrRefreshTag = "REFRESH";

		/// <summary>
		/// Letter-and-digit count at which GetPropValues stops looking for a better summary
		/// fragment.
		/// </summary>
		private static readonly int c_lTargetSummaryScore = 127;
	}
}
