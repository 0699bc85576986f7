/*
 * One state of a character-driven finite-state machine. Set wires in the outgoing transitions and
 * the fallback state. NextState walks the transitions in array order and returns the target of the
 * first rule the character matches, or else the fallback. A ' ' rule matches any whitespace, and a
 * TokenSeparator rule matches whitespace or a separator character. Any other rule matches its
 * exact character; when case-insensitive, it also matches the lowercase form of an uppercase rule.
 */
using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
namespace com.dalrilia.openkernel.impl.util
{
	public class FSMState
	{
		private static readonly char[] g_arrTokenSeparators = new char[]{'=', '>', '<', '(', ')', '{', '}', '!', ',', '+', '*', '/', '%', '?', ':', '&', '|', '^', ';', '#', '.'};

		private FSMTransition[] m_pTransitions; // valid transitions
		private FSMState m_pDefault; // default transition, - not found
		private bool m_bValid; // checked

		public FSMState()
		{
			m_bValid = false;
		}

		public virtual void Set(FSMTransition[] pTransitions, FSMState pDefault)
		{
			m_pTransitions = pTransitions;
			m_pDefault = pDefault;
		}

		public virtual bool CheckState()
		{
			if (null == m_pDefault)
			{
				return false;
			}

			// The flag is set before the loop, so a cycle back to this state returns true instead
			// of recursing forever; a failure clears it, so the next call checks again.
			if (!m_bValid)
			{
				m_bValid = true;
				for (int i = 0; i < m_pTransitions.Length; ++i)
				{
					if (m_pTransitions[i] == null || m_pTransitions[i].m_stateNext == null || !m_pTransitions[i].m_stateNext.CheckState())
					{
						return (m_bValid = false);
					}
				}
			}

			return true;
		}

		private bool IsWhiteSpace(char chInput)
		{
			return ('\t' <= chInput && '\r' >= chInput) || ' ' == chInput;
		}

		private bool IsToken(char chInput)
		{
			for (int i = 0; i < g_arrTokenSeparators.Length; ++i)
			{
				if (g_arrTokenSeparators[i] == chInput)
				{
					return true;
				}
			}

			return false;
		}

		private bool CompareToUpper(char chInput, char chUpper)
		{
			if (chInput == chUpper)
			{
				return true;
			}

			// 'a' (97) minus 32 is 65, 'A', so only an uppercase rule matches both cases.
			return (chInput >= 'a' && chInput <= 'z') && (chInput - 32) == chUpper;
		}

		public virtual FSMState NextState(char chInput, bool bCaseSensitive)
		{
			for (int i = 0; i < m_pTransitions.Length; ++i)
			{
				FSMTransition pTransition = m_pTransitions[i];
				if (' ' == pTransition.m_chRule)
				{
					if (IsWhiteSpace(chInput))
					{
						return pTransition.m_stateNext;
					}
				}
				else if (FSMTransition.TokenSeparator == pTransition.m_chRule)
				{
					if (IsWhiteSpace(chInput) || IsToken(chInput))
					{
						return pTransition.m_stateNext;
					}
				}
				else
				{
					if (bCaseSensitive)
					{
						if (chInput == pTransition.m_chRule)
						{
							return pTransition.m_stateNext;
						}
					}
					else
					{
						if (CompareToUpper(chInput, pTransition.m_chRule))
						{
							return pTransition.m_stateNext;
						}
					}
				}
			}

			// Not found
			return m_pDefault;
		}
	}
}
