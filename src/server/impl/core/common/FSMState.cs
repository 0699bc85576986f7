namespace com.dalrilia.server.impl.core.common
{
	/// <summary>
	/// A state in a character-driven machine; each state holds per-character lookup tables into the
	/// next state, with a default state for anything not listed.
	/// </summary>
	public class FSMState
	{		
		private FSMState[] destinationStates;
		private FSMState[] destinationStatesCaseInsensitive;
		private FSMState defaultState;

		public FSMState()
		{
		}

		/// <summary>
		/// A negative identifier leaves ID at -1.
		/// </summary>
		public FSMState(int identifier)
		{
			//The State doesn't have NULL Identifier
			if (identifier >= 0)
			{
				this.ID = identifier;
			}
		}

		private static readonly char[] tokenSeparators = new char[] {'=', '>', '<', '(', ')', '{', '}', '!', ',', '+', '*', '/', '%', '?', ':', '&', '|', '^', ';', '#','.'};

		/// <summary>
		/// Must be called before NextStateCaseSensitive or NextStateCaseInsensitive, because the
		/// lookup tables are built here.
		/// </summary>
		public virtual void Set(FSMTransition[] transitions, FSMState defState)
		{
			defaultState = defState;
			// The default state is stored first because the table fill copies it into every slot.
			initTransitionLookup(transitions, defState);
		}

		private bool m_bValid = false;

		/// <summary>
		/// Recursively check the validity of this state. If all of the states this
		/// state can transition to are valid, then this one is too, so mark it as
		/// such. This prevents recursion upon recursion from checking the same
		/// states over and over.
		/// </summary>
		/// <returns></returns>
		public virtual bool CheckState()
		{
			if (null == defaultState)
			{
				return false;
			}

			if (null == destinationStates)
			{
				return false;
			}

			if (null == destinationStatesCaseInsensitive)
			{
				return false;
			}

			if (!this.m_bValid)
			{
				this.m_bValid = true; //set this first so we don't recheck this state over and over
				for (int i = 0; i < destinationStates.Length; i++)
				{
					if (destinationStates[i] == null || !destinationStates[i].CheckState())
					{
						this.m_bValid = false;
						return this.m_bValid;
					}
				}
				for (int i = 0; i < destinationStatesCaseInsensitive.Length; i++)
				{
					if (destinationStatesCaseInsensitive[i] == null || !destinationStatesCaseInsensitive[i].CheckState())
					{
						this.m_bValid = false;
						return this.m_bValid;
					}
				}
			}
			return true;
		}

		private int fingerprint = 0;

		private string fingerprintStr = "";
		private int ID = - 1;
		/// <summary>
		/// Table sizes come from the largest rule char, so a table covers only chars up to that
		/// rule. For rules 'A' and 'z', the case-sensitive table has 'z'+1 slots.
		/// </summary>
		private void initTransitionLookup(FSMTransition[] transitions, FSMState defState)
		{
			//find the largest char for our size of the transition array
			char large = (char) 0;
			char largeI = (char) 0;
			for (int i = 0; i < transitions.Length; i++)
			{
				//check the case insensitive stuff first
				char inCh = transitions[i].m_chRule;
				fingerprintStr += inCh; //add to the fingerprint str
				if (inCh > large)
				{
					large = inCh;
				}
				char inChL = getLower(inCh);
				if (inChL > largeI)
				{
					largeI = inChL;
				}
				// The separator rule expands to the whole tokenSeparators list, so the tables must
				// be at least as long as its largest char.
				if (transitions[i].m_chRule == FSMTransition.TokenSeparator)
				{
					char largeToken = getLargestToken();
					if (largeToken > large)
					{
						large = largeToken;
					}
					if (largeToken > largeI)
					{
						largeI = largeToken;
					}
				}
			}

			//add the fingerprint now
			setFingerprint();
			// The fingerprint is unique per initialised state, so Equals compares build identity,
			// not transition content.
			fingerprintStr += fingerprint;

			//now make our state lookup tables
			this.destinationStates = new FSMState[large + 1]; //+1 for index
			this.destinationStatesCaseInsensitive = new FSMState[(int) (largeI) + 1]; //+1 for index
			//fill 'em with the default state nextState
			initLookupToDefault(destinationStates);
			initLookupToDefault(destinationStatesCaseInsensitive);
			initLookupNormalTransitions(transitions);
		}
		
		 
		/// <summary>
		/// Walks the rules backwards, so when two rules share a char the earlier rule is written
		/// last and takes effect.
		/// </summary>
		private void initLookupNormalTransitions(FSMTransition[] transitions)
		{
			for (int i = transitions.Length - 1; i >= 0; i--)
			{
				FSMTransition trans = transitions[i]; //tempory work
				if (trans.m_chRule != FSMTransition.TokenSeparator && trans.m_chRule != FSMTransition.WhiteSpace)
				{
					char temp1 = (char) (trans.m_chRule) ;

					{
						destinationStates[temp1] = trans.m_stateNext;
						destinationStatesCaseInsensitive[temp1] = trans.m_stateNext;
						// For a letter rule both the upper and lower char map in the
						// insensitive table, so input of either case is matched.
						destinationStatesCaseInsensitive[getLower(trans.m_chRule)] = trans.m_stateNext;
						if (trans.m_chRule >= 'a' && trans.m_chRule <= 'z')
						{
							destinationStatesCaseInsensitive[trans.m_chRule - 32] = trans.m_stateNext;
						}
					}
				}
				if (trans.m_chRule == FSMTransition.TokenSeparator)
				{
					for (int j = 0; j < tokenSeparators.Length; j++)
					{
						char inC = tokenSeparators[j];
						destinationStates[inC] = trans.m_stateNext;
						destinationStatesCaseInsensitive[inC] = trans.m_stateNext;
					}
				}
				// Whitespace slots are filled only below the table length. A table built only from
				// low chars can miss the space char; that input then falls back to the default
				// state.
				if (trans.m_chRule == FSMTransition.WhiteSpace || trans.m_chRule == FSMTransition.TokenSeparator)
				{
					for (int j = 0; j < destinationStates.Length; j++)
					{
						if (IsWhiteSpace((char) j))
						{
							destinationStates[j] = trans.m_stateNext;
							destinationStatesCaseInsensitive[j] = trans.m_stateNext;
						}
					}
				}
			}
		}

		private void initLookupToDefault(FSMState[] states)
		{
			for (int i = 0; i < states.Length; i++)
			{
				states[i] = defaultState;
			}
		}

		private char getLargestToken()
		{
			char large = (char) 0;
			for (int i = 0; i < tokenSeparators.Length; i++)
			{
				if (tokenSeparators[i] > large)
				{
					large = tokenSeparators[i];
				}
			}
			return large;
		}

		/// <summary>
		/// ASCII only: 'A'..'Z' map to 'a'..'z' by adding 32, and every other char is returned
		/// unchanged.
		/// </summary>
		private char getLower(char inCh)
		{
			if (inCh >= 65 && inCh <= 90)
			{
				return (char) (inCh + 32);
			}
			return inCh;
		}

		/// <summary>
		/// Tab through carriage return (9..13) plus the space char.
		/// </summary>
		private bool IsWhiteSpace(char chInput)
		{
			return 9 <= chInput && 13 >= chInput || ' ' == chInput;
		}

		public virtual FSMState NextStateCaseInsensitive(char chInput)
		{
			// Chars beyond the table go to the default state.
			if (chInput >= destinationStatesCaseInsensitive.Length)
			{
				return defaultState;
			}
			return destinationStatesCaseInsensitive[chInput];
		}

		public virtual FSMState NextStateCaseSensitive(char chInput)
		{
			if (chInput >= destinationStates.Length)
			{
				return defaultState;
			}
			return destinationStates[chInput];
		}

		public virtual bool Equals(FSMState inState)
		{
			return fingerprint == (inState.getFingerprint());
		}

		private static int fingerprintCounterMax = 1;
		
		private void setFingerprint()
		{
			// Locking on the type keeps the shared counter unique across threads.
			lock(GetType())
			{
				fingerprint = fingerprintCounterMax++;
			}
		}

		public virtual int getFingerprint()
		{
			return fingerprint;
		}

		public virtual int getID()
		{
			return ID;
		}

	}
}
