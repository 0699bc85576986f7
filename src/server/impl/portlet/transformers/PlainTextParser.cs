/*
 * Passes markup through unchanged: Transform wraps the whole input in a single MarkupFragment,
 * ignoring every other argument, and GetType reports the text transformer kind.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.portlet.transformers {
	public class PlainTextParser : ITransformer {

		/// <summary>
		/// The private constructor makes this shared instance the only one.
		/// </summary>
		public static readonly PlainTextParser m_parser = new PlainTextParser();

		private PlainTextParser()
		{
		}

		public virtual XPArrayList Transform(String sMarkup, String sSourceURL, String sUniqueID, String sStartFunction, IOKRedirectSpace spRedirectSpace, IOKRedirectSpace spRefreshSpace)
		{
			// Capacity 1 matches the single fragment that is always returned.
			XPArrayList arFragments = new XPArrayList(1);
			arFragments.Add(new MarkupFragment(sMarkup));
			return arFragments;
		}
		public virtual int GetType()
		{
			return TransformerMap.TRANSFORM_TEXT;
		}

	}
}
