using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.exceptions;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Base of the managed proxies around the search client library's objects. Free releases the peer; errors of
	/// the client library come out as the OpenSearch exceptions callers catch.
	/// </summary>
	public abstract class PRFProxy
	{
		public abstract void Free();

		/// <summary>Releases the proxies this one handed out; none by default.</summary>
		protected virtual void FreeChildren()
		{
		}

		internal static OpenSearchException Convert(ERFAPIException e)
		{
			switch (e.Code)
			{
				case ERFAPIException.CONNECT: return new OpenSearchConnectException(e.Message, e);
				case ERFAPIException.IO: return new OpenSearchIOException(e.Message, e);
				case ERFAPIException.SYNTAX: return new OpenSearchSyntaxException(e.Message);
				case ERFAPIException.TOKENIZER: return new OpenSearchTokenizerException(e.Message);
				case ERFAPIException.REQUEST: return new OpenSearchRequestException(e.Message, e);
				case ERFAPIException.REJECTED: return new OpenSearchRequestRejectedException(e.Message);
				case ERFAPIException.CHECKPOINT: return new OpenSearchCheckpointException(e.Message, e);
				case ERFAPIException.FORMAT: return new OpenSearchDocFormatException(e.Message);
				case ERFAPIException.UNKNOWN_TYPE: return new OpenSearchUnknownTypeException(e.Message);
				default: return new OpenSearchException(e.Message, e);
			}
		}

		internal static T Call<T>(Func<T> f)
		{
			try
			{
				return f();
			}
			catch (ERFAPIException e)
			{
				throw Convert(e);
			}
		}

		internal static void Call(Action a)
		{
			Call<object>(() => { a(); return null; });
		}
	}
}
