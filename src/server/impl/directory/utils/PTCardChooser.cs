/*
 * Tests and sets bits of a card's submit-options setting through one mask. match compares the
 * masked bits with a value; count, filter and the nested enumerator apply match across an array;
 * mark rewrites only the masked bits. The one-argument forms use the mask itself as the value, so
 * they ask whether every masked bit is set. Because everything goes through match, an inverted
 * chooser inverts them all.
 */
using System;
using IXPEnumerator = com.dalrilia.openfoundation.util.IXPEnumerator;
using PTException = com.dalrilia.server.marshalers.PTException;
namespace com.dalrilia.server.impl.directory.utils
{
/// <summary> Extracts information about mirrored cards based on bitmasks and manipulates them.
/// This is intended to be a faster mechanism that has less overhead.
/// Usage:
/// new PTCardChooser(IPTCard.CS_MIRRORING_UNEXAMINED + IPTCard.CS_MIRRORING_ERROR).mark(card, true);
/// </summary>
	public class PTCardChooser : IPTCardChooser
	{
		private int m_mask;
		private bool m_invert = false;

	    public PTCardChooser(int mask)
		{
			m_mask = mask;
		}

		public virtual bool match(IPTCard card)
		{
			return match(card, m_mask);
		}

		public virtual bool match(IPTCard card, int value)
		{
			if (card == null)
				return false;

			int mirrorstate = card.GetCardSettingsAsInt(com.dalrilia.server.impl.directory.PTCard.PT_CARD_SETTINGS_dot_PT_CARD_SUBMIT_OPTIONS);
			// Example: mask 6 and setting 5 give 5 & 6 = 4, which matches value 4 but not 6 or 0;
			// a null card returns false before inversion, so it never matches.
			bool match = ((mirrorstate) & m_mask) == value;
			if (m_invert)
			{
				match = !match;
			}
			return match;
		}

		public virtual int count(IPTCard[] cards)
		{
			return count(cards, m_mask);
		}

		public virtual int count(IPTCard[] cards, int value)
		{
			if (cards == null)
				return 0;

			int c = 0;
			for (int i = 0; i < cards.Length; i++)
			{
				if (match(cards[i], value))
					++c;
			}
			return c;
		}

		public virtual IPTCard[] filter(IPTCard[] cards)
		{
			return filter(cards, m_mask);
		}

		public virtual IPTCard[] filter(IPTCard[] cards, int value)
		{
			if (cards == null)
				return null;

			// Counts first so the result array has exactly the matching length, then fills it in
			// the original order.
			IPTCard[] filtered = new IPTCard[count(cards, value)];
			int loc = 0;
			for (int i = 0; i < cards.Length; i++)
			{
				if (match(cards[i], value))
					filtered[loc++] = cards[i];
			}
			return filtered;
		}

		public virtual IXPEnumerator enumerator(IPTCard[] cards)
		{
			return enumerator(cards, m_mask);
		}

		public virtual IXPEnumerator enumerator(IPTCard[] cards, int value)
		{
			return new Enum(this, cards, value);
		}

		public virtual void  mark(IPTCard card)
		{
			mark(card, true);
		}

		public virtual void  mark(IPTCard card, bool set)
		{
			// Passing true writes every masked bit, and false clears them all.
			mark(card, set?m_mask:0);
		}

		public virtual void  mark(IPTCard card, int value)
		{
			if (card != null)
			{
				int mirrorstate = card.GetCardSettingsAsInt(com.dalrilia.server.impl.directory.PTCard.PT_CARD_SETTINGS_dot_PT_CARD_SUBMIT_OPTIONS);

				// Bits outside the mask are kept, and bits of value outside the mask are dropped.
				// Example: setting 5, mask 6 and value 6 give (5 & ~6) | 6 = 7.
				mirrorstate &= ~m_mask;
				mirrorstate |= value & m_mask;

				card.SetCardSettings(com.dalrilia.server.impl.directory.PTCard.PT_CARD_SETTINGS_dot_PT_CARD_SUBMIT_OPTIONS, mirrorstate);
			}
		}

		public virtual IPTCardChooser invert()
		{
			// Inverting an inverted chooser gives a non-inverted one again, since the flag is
			// toggled.
			PTCardChooser inverted = new PTCardChooser(m_mask);
			inverted.m_invert = !m_invert;
			return inverted;
		}

		private class Enum : IXPEnumerator
		{
			public Enum(IPTCardChooser predicate, IPTCard[] cards, int value)
			{
				m_predicate = predicate;
				m_cards = cards;
				m_value = value;
				m_index = -1; // before first
			}

			public virtual System.Object GetCurrent()
			{
				if (m_cards == null || m_index < 0)
					throw new PTException("PTCardChooser enumeration error", unchecked((int) 0x80004005));
				return m_cards[m_index];
			}

			public virtual bool MoveNext()
			{
				if (m_cards == null)
					return false;

				while ((++m_index) < m_cards.Length)
				{
					if (m_predicate.match(m_cards[m_index], m_value))
						return true;
				}
				// Resetting to -1 makes GetCurrent throw after the end, and a further MoveNext
				// starts again from the first card.
				m_index = -1; // after end or cleanup
				return false;
			}

			private IPTCardChooser m_predicate;
			private IPTCard[] m_cards;
			private int m_value;
			private int m_index;
		}
	}

}
