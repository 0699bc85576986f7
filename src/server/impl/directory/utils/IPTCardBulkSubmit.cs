using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.directory.utils
{
	/// <summary>
	/// Utilities to allow bulk submission of cards to the indexer. Caller is responsible for crc computations and adding the card; the Card Bulk Submit will serialize the cards and call into the core to cause the docs to be put in the right place!
	/// </summary>
	public interface IPTCardBulkSubmit
	{
		#region ${METHODS}
		#region IPTCardBulkSubmit.Submit
		/// <summary>
		/// Submits the specified card for index later; and returns a 'supported' flag true if this card is being indexed (otherwise returns false)
		/// </summary>
		/// <param name="card">
		/// A <see cref="IPTCard"/>
		/// </param>
		bool Submit(IPTCard card);
		#endregion
		#region IPTCardBulkSubmit.Commit
		/// <summary>
		/// Commits the set of bulk cards for index.
		/// </summary>
		PTCardBulkSubmitResult Commit();
		#endregion
		#region IPTCardBulkSubmit.BytesLimit
		/// <summary>
		/// Returns the current bytes limit for bulk commit.
		/// </summary>
		int BytesLimit();
		#endregion
		#endregion
	}
}
