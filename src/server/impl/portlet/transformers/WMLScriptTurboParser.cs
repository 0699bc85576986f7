using System;
using com.dalrilia.server.impl.core.common;
using com.dalrilia.server.impl.portlet.providers;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
namespace com.dalrilia.server.impl.portlet.transformers
{
	public class WMLScriptTurboParser : ITransformer
	{
		/// <summary>
		/// The 33 states are static and shared by every call; the private constructor fills in
		/// their transitions once, so the transitions exist before any Transform runs.
		/// </summary>
		private static readonly FSMState s0 = new FSMState();

		private static readonly FSMState s1 = new FSMState();

		private static readonly FSMState s2 = new FSMState();

		private static readonly FSMState s3 = new FSMState();

		private static readonly FSMState s4 = new FSMState();

		private static readonly FSMState s5 = new FSMState();

		private static readonly FSMState s6 = new FSMState();

		private static readonly FSMState s7 = new FSMState();

		private static readonly FSMState s8 = new FSMState();

		private static readonly FSMState s9 = new FSMState();

		private static readonly FSMState s10 = new FSMState();

		private static readonly FSMState s11 = new FSMState();

		private static readonly FSMState s12 = new FSMState();

		private static readonly FSMState s13 = new FSMState();

		private static readonly FSMState s14 = new FSMState();

		private static readonly FSMState s15 = new FSMState();

		private static readonly FSMState s16 = new FSMState();

		private static readonly FSMState s17 = new FSMState();

		private static readonly FSMState s18 = new FSMState();

		private static readonly FSMState s19 = new FSMState();

		private static readonly FSMState s20 = new FSMState();

		private static readonly FSMState s21 = new FSMState();

		private static readonly FSMState s22 = new FSMState();

		private static readonly FSMState s23 = new FSMState();

		private static readonly FSMState s24 = new FSMState();

		private static readonly FSMState s25 = new FSMState();

		private static readonly FSMState s26 = new FSMState();

		private static readonly FSMState s27 = new FSMState();

		private static readonly FSMState s28 = new FSMState();

		private static readonly FSMState s29 = new FSMState();

		private static readonly FSMState s30 = new FSMState();

		private static readonly FSMState s31 = new FSMState();

		private static readonly FSMState s32 = new FSMState();

		/// <summary>
		/// Created by the static constructor. Static field initializers run before it, so every
		/// state object exists before the instance constructor wires them.
		/// </summary>
		public static readonly WMLScriptTurboParser m_parser;

		/// <summary>
		/// Number of nested-parenthesis levels the constructor loop builds below s32.
		/// </summary>
		private const int c_iNestedDepth = 20;

		/// <summary>
		/// Closing text added after a wrapped argument list.
		/// </summary>
		private const string c_sEndFunction = ")";

		static WMLScriptTurboParser()
		{
			WMLScriptTurboParser.m_parser = new WMLScriptTurboParser();
		}

		private WMLScriptTurboParser()
		{
			FSMState sState = WMLScriptTurboParser.s0;
			sState.Set(new FSMTransition[] { new FSMTransition('u', WMLScriptTurboParser.s1), new FSMTransition(' ', WMLScriptTurboParser.s0), new FSMTransition('W', WMLScriptTurboParser.s18), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s1.Set(new FSMTransition[] { new FSMTransition('s', WMLScriptTurboParser.s2), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s2.Set(new FSMTransition[] { new FSMTransition('e', WMLScriptTurboParser.s3), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			// After "use" a space is required; any other character goes to s15, which skips to the
			// next ';' and back to s0.
			WMLScriptTurboParser.s3.Set(new FSMTransition[] { new FSMTransition(' ', WMLScriptTurboParser.s4) }, WMLScriptTurboParser.s15);
			WMLScriptTurboParser.s4.Set(new FSMTransition[] { new FSMTransition(' ', WMLScriptTurboParser.s4), new FSMTransition('u', WMLScriptTurboParser.s5) }, WMLScriptTurboParser.s15);
			WMLScriptTurboParser.s5.Set(new FSMTransition[] { new FSMTransition('r', WMLScriptTurboParser.s6) }, WMLScriptTurboParser.s15);
			WMLScriptTurboParser.s6.Set(new FSMTransition[] { new FSMTransition('l', WMLScriptTurboParser.s7) }, WMLScriptTurboParser.s15);
			WMLScriptTurboParser.s7.Set(new FSMTransition[] { new FSMTransition(' ', WMLScriptTurboParser.s8) }, WMLScriptTurboParser.s15);
			// s8 skips spaces after "url", and its default consumes the first name character into
			// s9; a space after the name leads to s10.
			WMLScriptTurboParser.s8.Set(new FSMTransition[] { new FSMTransition(' ', WMLScriptTurboParser.s8) }, WMLScriptTurboParser.s9);
			WMLScriptTurboParser.s9.Set(new FSMTransition[] { new FSMTransition(' ', WMLScriptTurboParser.s10) }, WMLScriptTurboParser.s9);
			// From s10, a '"' opens a quoted value (s12, then s13), and any other non-space
			// character begins an unquoted value in s11, which ends at ';' (back to s0) or at a
			// space (s14, which then waits for ';').
			WMLScriptTurboParser.s10.Set(new FSMTransition[] { new FSMTransition(' ', WMLScriptTurboParser.s10), new FSMTransition('"', WMLScriptTurboParser.s12) }, WMLScriptTurboParser.s11);
			WMLScriptTurboParser.s11.Set(new FSMTransition[] { new FSMTransition(';', WMLScriptTurboParser.s0), new FSMTransition(' ', WMLScriptTurboParser.s14) }, WMLScriptTurboParser.s11);
			// An empty quoted value goes straight from s12 to s14 without passing s13, so
			// Transform extracts nothing for it.
			WMLScriptTurboParser.s12.Set(new FSMTransition[] { new FSMTransition('"', WMLScriptTurboParser.s14) }, WMLScriptTurboParser.s13);
			WMLScriptTurboParser.s13.Set(new FSMTransition[] { new FSMTransition('"', WMLScriptTurboParser.s14) }, WMLScriptTurboParser.s13);
			WMLScriptTurboParser.s14.Set(new FSMTransition[] { new FSMTransition(';', WMLScriptTurboParser.s0) }, WMLScriptTurboParser.s14);
			WMLScriptTurboParser.s15.Set(new FSMTransition[] { new FSMTransition(';', WMLScriptTurboParser.s0) }, WMLScriptTurboParser.s15);
			// s16 is inside an unrelated token and waits for a separator; s17 is just after one
			// and, besides s0, is the only place "WMLBrowser.go" can start, so the name must begin
			// a token.
			WMLScriptTurboParser.s16.Set(new FSMTransition[] { new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s17.Set(new FSMTransition[] { new FSMTransition('W', WMLScriptTurboParser.s18), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s18.Set(new FSMTransition[] { new FSMTransition('M', WMLScriptTurboParser.s19), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s19.Set(new FSMTransition[] { new FSMTransition('L', WMLScriptTurboParser.s20), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s20.Set(new FSMTransition[] { new FSMTransition('B', WMLScriptTurboParser.s21), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s21.Set(new FSMTransition[] { new FSMTransition('r', WMLScriptTurboParser.s22), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s22.Set(new FSMTransition[] { new FSMTransition('o', WMLScriptTurboParser.s23), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s23.Set(new FSMTransition[] { new FSMTransition('w', WMLScriptTurboParser.s24), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s24.Set(new FSMTransition[] { new FSMTransition('s', WMLScriptTurboParser.s25), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s25.Set(new FSMTransition[] { new FSMTransition('e', WMLScriptTurboParser.s26), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s26.Set(new FSMTransition[] { new FSMTransition('r', WMLScriptTurboParser.s27), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s27.Set(new FSMTransition[] { new FSMTransition('.', WMLScriptTurboParser.s28), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s28.Set(new FSMTransition[] { new FSMTransition('g', WMLScriptTurboParser.s29), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s29.Set(new FSMTransition[] { new FSMTransition('o', WMLScriptTurboParser.s30), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			// After "go", spaces (s31) may come before '('; reaching s32 means the argument list
			// is open.
			WMLScriptTurboParser.s30.Set(new FSMTransition[] { new FSMTransition(' ', WMLScriptTurboParser.s31), new FSMTransition('(', WMLScriptTurboParser.s32), new FSMTransition(FSMTransition.TokenSeparator, WMLScriptTurboParser.s17) }, WMLScriptTurboParser.s16);
			WMLScriptTurboParser.s31.Set(new FSMTransition[] { new FSMTransition(' ', WMLScriptTurboParser.s31), new FSMTransition('(', WMLScriptTurboParser.s32) }, WMLScriptTurboParser.s17);
			// Builds the nesting chain: each level returns to the previous level on ')' and goes
			// one level deeper on '('. On a quote it enters a state that returns on the matching
			// quote, so parentheses inside strings are ignored. s32 is level 0, and its ')'
			// returns to s17, which Transform reads as the end of the argument list.
			FSMState sState1 = WMLScriptTurboParser.s17;
			FSMState sState2 = null;
			FSMState sState3 = null;
			FSMState sState4 = null;
			FSMState sState5 = WMLScriptTurboParser.s32;
			int num = 0;
			while (num < 20)
			{
				sState2 = sState5;
				sState5 = new FSMState();
				sState3 = new FSMState();
				sState3.Set(new FSMTransition[] { new FSMTransition('\'', sState2) }, sState3);
				sState4 = new FSMState();
				sState4.Set(new FSMTransition[] { new FSMTransition('\"', sState2) }, sState4);
				sState2.Set(new FSMTransition[] { new FSMTransition(')', sState1), new FSMTransition('(', sState5), new FSMTransition('\'', sState3), new FSMTransition('\"', sState4) }, sState2);
				sState1 = sState2;
				num++;
			}
			// The deepest level only steps back on ')'; it does not track quotes or another '('.
			sState5.Set(new FSMTransition[] { new FSMTransition(')', sState1) }, sState5);
		}

		/// <summary>
		/// Returns the fixed transformer kind 3. It hides object.GetType, so a call through an
		/// object reference still returns the runtime Type.
		/// </summary>
		public virtual int GetType()
		{
			return 3;
		}

		public virtual XPArrayList Transform(string sMarkup, string sSourceURL, string sUniqueID, string sStartFunction, IOKRedirectSpace spRedirectSpace, IOKRedirectSpace spRefreshSpace)
		{
			XPArrayList xPArrayList = new XPArrayList();
			int length = sMarkup.Length;
			// Path of the source URL, handed to ProcessURL with every extracted URL.
			string pathFromURL = CSPResponse.GetPathFromURL(sSourceURL, true);
			MarkupFragment markupFragment = new MarkupFragment(sStartFunction);
			MarkupFragment markupFragment1 = new MarkupFragment(")");
			FSMState sState = WMLScriptTurboParser.s0;
			// num marks the start of text not yet emitted; flag records that at least one go call
			// was wrapped, flag1 that a URL value is being read, and flag2 that a go argument list
			// is open.
			int num = 0;
			bool flag = false;
			bool flag1 = false;
			bool flag2 = false;
			int i;
			for (i = 0; i < length; i++)
			{
				char chr = XPStringUtility.CharAt(sMarkup, i);
				sState = sState.NextStateCaseSensitive(chr);
				// Entering a value state emits the preceding text. For `use url lib "x.wmls";` the
				// character x at index 13 enters s13, so markup 0..13, `use url lib "`, is emitted
				// and num becomes 13.
				if ((sState == WMLScriptTurboParser.s11 || sState == WMLScriptTurboParser.s13) && !flag1)
				{
					xPArrayList.Add(new MarkupFragment(sMarkup, num, i));
					num = i;
					flag1 = true;
				}
				else if ((sState == WMLScriptTurboParser.s0 || sState == WMLScriptTurboParser.s14) && flag1)
				{
					// In that example the closing quote at index 19 reaches s14, so "x.wmls"
					// (13..19) is trimmed and processed. If ProcessURL returns null, num stays put
					// and the original value is copied later with the following text.
					string str = XPStringUtility.Trim(XPStringUtility.Substring(sMarkup, num, i));
					MarkupFragment markupFragment2 = TurboParser.ProcessURL(str, pathFromURL, spRedirectSpace, null);
					if (markupFragment2 != null)
					{
						xPArrayList.Add(markupFragment2);
						num = i;
					}
					flag1 = false;
				}
				else if (sState == WMLScriptTurboParser.s32 && !flag2)
				{
					// For `WMLBrowser.go(a)` the '(' at index 13 reaches s32: text 0..14,
					// including the '(', is emitted, then sStartFunction, and num moves past the
					// '('.
					xPArrayList.Add(new MarkupFragment(sMarkup, num, i + 1));
					xPArrayList.Add(markupFragment);
					num = i + 1;
					flag = true;
					flag2 = true;
				}
				else if (sState == WMLScriptTurboParser.s17 && flag2)
				{
					// The ')' at index 15 returns to s17: the argument "a" is emitted, followed by
					// the added ")". num stays at the original ')' so it is copied afterwards,
					// giving the start text, the arguments, ")" and then ")".
					xPArrayList.Add(new MarkupFragment(sMarkup, num, i));
					xPArrayList.Add(markupFragment1);
					num = i;
					flag2 = false;
				}
			}
			// Copies whatever follows the last match, such as the trailing `";` or ')'.
			if (i > num)
			{
				xPArrayList.Add(new MarkupFragment(sMarkup, num, i));
			}
			if (flag)
			{
				// Appends one fragment of kind 7 at the end, only when a go call was wrapped.
				xPArrayList.Add(new MarkupFragment(7));
			}
			return xPArrayList;
		}
	}
}
