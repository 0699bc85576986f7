/*
 * Builds the portal-wide search field objects that callers use in queries and results, each method
 * creating a new field that pairs a dotted public name with an engine field code such as PT1. The
 * class holds only the session, which subclasses such as CollabCollection reuse for their own
 * lookups and which Excerpt reads for server configuration. No field object is cached or shared,
 * so callers may keep or drop what they get.
 */
using System;

using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.search.ptapps;

namespace com.dalrilia.server.impl.search
{
	/// <summary>
	/// Factory for the portal search fields. Each call returns a new field object bound to its
	/// field name and its engine field code.
	/// </summary>
	public class DalriliaCollection : IPTSDalriliaCollection
	{
		protected InternalSession _session;

		/// <summary>
		/// Protected, so the class is only created through a subclass such as CollabCollection,
		/// which passes the session up here before its own setup runs.
		/// </summary>
		protected DalriliaCollection(InternalSession session)
		{
			_session = session;
		}

		public virtual IPTSField Rank()
		{
			return new RankField();
		}

		public virtual IPTSField IsBestBet()
		{
			return new IsBestBetField();
		}

		public virtual IPTSField TextQueryDefault()
		{
			return new TextQueryDefaultField();
		}

		public virtual IPTSField Application()
		{
			return new ApplicationField();
		}

		public virtual IPTSField ObjectType()
		{
			return new ObjectTypeField();
		}

		public virtual IPTSField CategorizableObjectType()
		{
			return new SubtypeField();
		}

		public virtual IPTSField Name()
		{
			// Name and Description are the only localized fields here; the others are plain string
			// or date fields, or special-purpose field classes.
			return new LocalizedStringField("com.dalrilia.name", "PT1");
		}

		public virtual IPTSField Description()
		{
			return new LocalizedStringField("com.dalrilia.description", "PT2");
		}

		public virtual IPTSField Language()
		{
			return new OrdinaryStringField("com.dalrilia.language", "PT8");
		}

		public virtual IPTSField Created()
		{
			return new OrdinaryDateField("com.dalrilia.createdDate", "PT3", true);
		}

		public virtual IPTSField LastModified()
		{
			return new OrdinaryDateField("com.dalrilia.lastModifiedDate", "PT4", true);
		}

		public virtual IPTSField IconURL()
		{
			return new OrdinaryStringField("com.dalrilia.iconURL", "PT53");
		}

		public virtual IPTSField IconUUID()
		{
			return new OrdinaryStringField("com.dalrilia.iconUUID", "PT7");
		}

		public virtual IPTSField URL()
		{
			return new OrdinaryStringField("com.dalrilia.URL", "PT5");
		}

		public virtual IPTSField TextContent()
		{
			return new OrdinaryStringField("com.dalrilia.textContent", "PT50");
		}

		/// <summary>
		/// The excerpt length defaults to 3 words. A non-null config parameter 35 overrides it and
		/// must convert to an integer.
		/// </summary>
		public virtual IPTSField Excerpt()
		{
			int numExcerptWords = 3;

			// The parameter is read on every call, not cached, so a changed setting reaches the
			// next field built; with no setting the field keeps 3 words.
			Object configuredExcerptWords = _session.GetServerConfigParameter(35);

			if (null != configuredExcerptWords)
			{
				numExcerptWords = XPConvert.ToInteger(configuredExcerptWords);
			}

			return new ExcerptField(numExcerptWords);
		}
	}
}
