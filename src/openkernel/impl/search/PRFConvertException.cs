using System;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Raised by an index request when some documents could not be converted to text; the others were indexed
	/// under the transaction of the response it carries.
	/// </summary>
	public class PRFConvertException : OpenSearchConvertException
	{
		public PRFConvertException(String message, ISearchDoc[] failedDocs, ISearchIndexResponse indexResponse)
			: base(message, failedDocs, indexResponse)
		{
		}
	}
}
