using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.directory.utils
{
	/// <summary>
	/// Directory card chooser.
	/// PTCardChooser implements an enumeration chooser interface over the directory cards object.
	/// It allows you to select to choose between a certain set of "marked" cards or "unmarked" cards within an array of objects. For more information on what "marked" and "unmarked" mean, check the API doc for each of the functions below.
	/// </summary>
	public interface IPTCardChooser
	{
		#region ${METHODS}
		#region IPTCardChooser.mark
		/// <summary>
		/// Sets the "match" value of the specified card to 1
		/// </summary>
		void mark(IPTCard card);
		#endregion
		
		#region IPTCardChooser.mark
		/// <summary>
		/// Explicitly sets the "match" value of the specified card to "set"
		/// </summary>
		void mark(IPTCard card, bool set);
		#endregion
		
		#region IPTCardChooser.mark
		/// <summary>
		/// For general use of marking a variable, regardless of whether it contains boolean or integer data.
		/// </summary>
		void mark(IPTCard card, int value);
		#endregion
		
		#region IPTCardChooser.match
		/// <summary>
		/// Returns true if the match value for this card is 1 (marked).
		/// </summary>
		bool match(IPTCard card);
		#endregion
		
		#region IPTCardChooser.match
		/// <summary>
		/// Returns true if the match value for this card is "value" (marked).
		/// </summary>
		bool match(IPTCard card, int value);
		#endregion
		
		#region IPTCardChooser.count
		/// <summary>
		/// Returns the number of cards in the array with a match value equal to 1 (marked).
		/// </summary>
		int count(IPTCard[] cards);
		#endregion
		
		#region IPTCardChooser.count
		/// <summary>
		/// Returns the number of cards in the array with a match value equal to "value"
		/// </summary>
		int count(IPTCard[] cards, int value);
		#endregion
		
		#region IPTCardChooser.filter
		/// <summary>
		/// Returns an array containing only the cards that have a match value of 1 (marked)
		/// </summary>
		IPTCard[] filter(IPTCard[] cards);
		#endregion
		
		#region IPTCardChooser.filter
		/// <summary>
		/// Returns an array containing only the cards that have a match value of "value"
		/// </summary>
		IPTCard[] filter(IPTCard[] cards, int value);
		#endregion
		
		#region IPTCardChooser.enumerator
		/// <summary>
		/// Enumerates the cards whose match value is 1, the same cards that filter would return.
		/// </summary>
		IXPEnumerator enumerator(IPTCard[] cards);
		#endregion
		
		#region IPTCardChooser.enumerator
		/// <summary>
		/// Enumerates the cards whose match value equals value.
		/// </summary>
		IXPEnumerator enumerator(IPTCard[] cards, int value);
		#endregion
		
		#region IPTCardChooser.invert
		/// <summary>
		/// Returns a PTCardChooser that returns true wherever this chooser returns false.
		/// </summary>
		IPTCardChooser invert();
		#endregion
		#endregion
	}
}
