/*
 * Pairs an input character rule with the next state entered on a match.
 */
namespace com.dalrilia.server.impl.core.common
{
	using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
	public class FSMTransition
	{
		public char m_chRule;

		public FSMState m_stateNext;

		public const char WhiteSpace = ' ';

		/// <summary>
		/// FSMState expands this rule into all token separators and whitespace.
		/// </summary>
		public static readonly char TokenSeparator = XPConvert.ToChar(1);

		public FSMTransition(char chRule, FSMState stateNext)
		{
			m_chRule = chRule;
			m_stateNext = stateNext;
		}
	}
}
