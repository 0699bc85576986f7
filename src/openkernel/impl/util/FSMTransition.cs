/*
 * A transition: a rule character and the state it leads to; FSMState treats ' ' as any whitespace
 * and TokenSeparator as whitespace or a separator.
 */
using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
namespace com.dalrilia.openkernel.impl.util
{
	public class FSMTransition
	{
		public const char WhiteSpace = ' ';

		public char m_chRule;
		public FSMState m_stateNext;

		public FSMTransition(char chRule, FSMState stateNext)
		{
			m_chRule = chRule;
			m_stateNext = stateNext;
		}

		// An invisible char, used for token separator
		public static readonly char TokenSeparator = XPConvert.ToChar(1);
	}
}
