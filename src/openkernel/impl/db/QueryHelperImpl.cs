using System;
using IOKDatabaseService = com.dalrilia.openkernel.db.IOKDatabaseService;
using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;
using IOKLogService = com.dalrilia.openkernel.log.IOKLogService;
using OKConfigException = com.dalrilia.openkernel.exceptions.OKConfigException;
using OKException = com.dalrilia.openkernel.exceptions.OKException;
using OKSQLException = com.dalrilia.openkernel.exceptions.OKSQLException;
using IOKDBCursor = com.dalrilia.openkernel.db.IOKDBCursor;
using IOKDBResultSet = com.dalrilia.openkernel.db.IOKDBResultSet;
using IOKDBRow = com.dalrilia.openkernel.db.IOKDBRow;
using IXPCollection = com.dalrilia.openfoundation.util.IXPCollection;
using IXPList = com.dalrilia.openfoundation.util.IXPList;
using XPHashtable = com.dalrilia.openfoundation.util.XPHashtable;
using XPStringBuilder = com.dalrilia.openfoundation.util.XPStringBuilder;
using OpenCode = com.dalrilia.openkernel.util.OpenCode;

namespace com.dalrilia.openkernel.impl.db
{
	public class QueryHelperImpl
	{
		/// <summary>
		/// Rows come back ordered by query name then page number, so every page of one query
		/// follows its page 0 directly; the paging loop in Init depends on this order.
		/// </summary>
		private const System.String GET_PTEXTDBQUERIES = "SELECT QUERYNAME, QUERYSTRING, PAGENUM " + " FROM " + "PTEXTDBQUERIES" + " WHERE PACKAGENAME = ? AND DBTYPE = ? ORDER BY queryName, PAGENUM";
		/// <summary>
		/// Init treats a result holding this many rows or more as a possible truncation and
		/// catalogs no externalized queries at all.
		/// </summary>
		private const int MAX_PTEXTDBQUERIES_ROWS = 5000;
		/// <summary>
		/// Longest text accepted for one page row; a longer query has to be split across several
		/// PAGENUM rows.
		/// </summary>
		private const int MAX_PTEXTDBQUERIES_ROW_LEN = 1333;
		/// <summary>
		/// Column positions within each row of the ptQueries array: flag "T" or "F", type, key, SQL
		/// text.
		/// </summary>
		public const int EXT_ENABLE_COL = 0;
		public const int TYPE_COL = 1;
		public const int KEY_COL = 2;
		public const int TEXT_COL = 3;
		private IOKLogger logger = null;
		private XPHashtable qTbl = new XPHashtable();
		private System.String packageName;
		private System.String overrideQueryType;
		private readonly System.String[][] ptQueries;

		private DatabaseService dbSrv;

		public QueryHelperImpl(IOKDatabaseService dbSrv, System.String[][] ptQueries, System.String packageName)
		{
            if ((System.Object)packageName == null || packageName.Equals(""))
			{
				throw new OKException("non-null, non-empty package name required");
			}
			this.dbSrv = (DatabaseService) dbSrv;
			this.ptQueries = ptQueries;
			this.packageName = packageName;

			// The vendor tag picks both the built-in override rows and the PTEXTDBQUERIES rows;
			// any database that is neither Oracle nor MSSQL is treated as DB2.
			if (this.dbSrv.IsOracle())
				overrideQueryType = "ORCL";
			else if (this.dbSrv.IsMSSQL())
				overrideQueryType = "MSSQL";
			else
				overrideQueryType = "DB2";

			IOKLogService dbl = this.dbSrv.GetLogService();
			logger = dbl.GetLogger(dbl.GetComponent("OpenKernel.Database"), typeof(QueryHelperImpl));
		}


		/// <summary>
		/// Builds the query table in three passes, each able to replace the previous one: ANSI
		/// first, then vendor-specific built-ins, then externalized rows. A validation or SQL
		/// failure is logged and Init returns early, leaving the table partly or wholly empty.
		/// </summary>
		public virtual void Init()
		{
			try
			{
				ValidatePTQueries(ptQueries);
			}
			catch (OKConfigException cfgE)
			{
				logger.Error(cfgE, "Exception validating PTEXTDBQUERIES table data");
				return ;
			}

			// catalog queries in the static PT queries object array (no notion of externalized versions or non-overridden queries)
			for (int i = 0; i < ptQueries.Length; i++)
			{
				// Only ANSI entries may not repeat a key; vendor entries in the next loop replace
				// an existing key without complaint.
				if (ptQueries[i][TYPE_COL].Equals("ANSI"))
				{
					QueryElement qe = new QueryElement(ptQueries[i][EXT_ENABLE_COL], "ANSI", ptQueries[i][KEY_COL], ptQueries[i][TEXT_COL]);
					System.Object prev = qTbl.PutElement(qe.GetQueryKey(), qe);
					com.dalrilia.openkernel.util.OpenCode.Assert(prev == null, "Query HelperImpl: duplicate query key used: " + qe.GetQueryKey());
					logger.Debug("Cataloged ANSI query '{0}' in package '{1}'.'", qe.GetQueryText(), packageName);
				}
			}

			// re-catalog queries in the static PT queries object array (replace non-overridden queries with overridden ones)

			for (int i = 0; i < ptQueries.Length; i++)
			{
				// A vendor entry replaces the ANSI one under the same key, or adds a key that has
				// no ANSI version.
				if (ptQueries[i][TYPE_COL].Equals(overrideQueryType))
				{
					QueryElement qe = new QueryElement(ptQueries[i][EXT_ENABLE_COL], overrideQueryType, ptQueries[i][KEY_COL], ptQueries[i][TEXT_COL]);
					qTbl.PutElement(qe.GetQueryKey(), qe);
					logger.Debug("Cataloged DB-specific Query '{0}' in package '{1}'.'", qe.GetQueryText(), packageName);
				}
			}

			// now grab externalized queries and replace the internal representation

			System.String currentID = null;
			// current last read externalized query id

			IOKDBCursor cursor = dbSrv.CreatePTCursor(GET_PTEXTDBQUERIES);
			cursor.SetString(0, packageName);
			cursor.SetString(1, overrideQueryType);
			IOKDBResultSet rs = null;
			try
			{
				rs = cursor.Open(MAX_PTEXTDBQUERIES_ROWS);
			}
			catch (OKSQLException e)
			{
				logger.Error(e, "PTEXTDBQUERIES table SQL query error.");
				return ;
			}

			if (rs != null && rs.GetNumRows() > 0)
			{
				IXPList l = ((DBResultSet) rs).GetRowsAsList();

				// Reaching the fetch limit means rows may have been cut off, so the whole result
				// is discarded rather than applied in part.
				if (l.GetSize() >= (MAX_PTEXTDBQUERIES_ROWS))
				{
					logger.Error("Too many PTEXTDBQUERIES rows.  Externalized queries not cataloged.");
				}
				else
				{
					for (int i = 0, numrows = l.GetSize(); i < numrows; ++i)
					{
						IOKDBRow row = (IOKDBRow) l.GetElement(i);
						System.String id = row.GetString(0);
						System.String text = row.GetString(1);
						int pagenum = row.GetInt(2);

						// Text of six characters or fewer, or longer than
						// MAX_PTEXTDBQUERIES_ROW_LEN, skips this row only; other pages of the same
						// key are still processed.
						if (text.Length <= 6 || text.Length > MAX_PTEXTDBQUERIES_ROW_LEN)
						{
							// six char minimum for something like 'SELECT'
                            logger.Error("Query in package: '{0}' with key: '{1}' in PTEXTDBQUERIES has invalid length: " + text.Length, packageName, id);
							continue;
						}

						QueryElement qe = (QueryElement) qTbl.GetElement(id);

						// Externalized rows can only override keys that are already built in; they
						// never add new queries.
						if (qe == null)
						{
							logger.Error("Query in package: '{0}' with key: '{1}' exists in PTEXTDBQUERIES, but not cataloged in memory version", packageName, id);
                            continue;
						}

                        // A continuation page is appended only when the previous page 0 row had
                        // the same key and was taken. Example: page 0 "SELECT A" followed by page 1
                        // " FROM T" gives "SELECT A FROM T".
                        if (pagenum > 0)
                        {
                            // currentID is set only for a page 0 row that replaced the built-in
                            // query, so pages of a key flagged "F" never reach its built-in text.
                            if (!id.Equals(currentID))
                            {
                                logger.Error("PTEXTDBQUERIES row with key: '" + id + "' and page number: " + pagenum + " either does not match key of prior row, or database page sequence number incorrect.");
                                continue;
                            }

                            logger.Debug("Cataloged externalized query page: " + pagenum + ", key: '" + id + "', package: " + packageName);
                            qe = (QueryElement)qTbl.GetElement(id);
                            System.String oldQuery = qe.GetQueryText();
                            oldQuery += text;
                            qe.SetQueryText(oldQuery);
                        }
                        else
                        {
                               // A page 0 row replaces the table entry with a new element instead
                               // of editing the built-in one, and marks it externalized so the
                               // header reads EXT.
                               if (qe.GetExternalizable().Equals("T"))
							{
								currentID = id;
								qe = new QueryElement("T", overrideQueryType, id, text);
								qe.SetExternalized();
								qTbl.PutElement(id, qe);
								logger.Debug("Cataloged externalized query '{0}' in package '{1}' from PTEXTDBQUERIES.", qe.GetQueryKey(), packageName);
							}
							else
							{
								logger.Warn("Query with id: '{0}' in PTEXTDBQUERIES, but not flagged as externalizable", qe.GetQueryKey());
							} // if in externalized list
						} // if we found matching query in memory cache
                    } // loop rows
				} // if within reasonable row limit
			} // if we have rows
		}

		/// <summary>
		/// Each row must hold at least four columns. The first invalid row aborts validation, and
		/// Init then catalogs nothing at all.
		/// </summary>
		private void ValidatePTQueries(System.Object[][] ptq)
		{
			for (int i = 0; i < ptq.Length; i++)
			{
				System.String extenable_disable = (System.String) ptq[i][0];
				System.String id = (System.String) ptq[i][2];

				if (!extenable_disable.Equals("T") && !extenable_disable.Equals("F"))
				{
					throw new OKConfigException("DB query in package: " + packageName + " with id: " + id + " has invalid externalizationenable/disable flag");
				}
				System.String type = (System.String) ptq[i][1];
				
				if (!type.Equals("MSSQL") && !type.Equals("ORCL") && !type.Equals("DB2") && !type.Equals("ANSI"))
				{
					throw new OKConfigException("DB query in package: " + packageName + " with id: " + id + " invalid query type");
				}

				// Only the empty string is rejected; a null id or text would fail with a null
				// reference before reaching this check.
				if (id.Equals(""))
				{
					throw new OKConfigException("DB query in package: " + packageName + " with query text: " + ptq[i][3] + " has null id");
				}

				System.String text = (System.String) ptq[i][3];
				if (text.Equals(""))
				{
					throw new OKConfigException("DB query in package: " + packageName + " with id: " + ptq[i][KEY_COL] + " invalid null query text");
				}
			}
		}

		/// <summary>
		/// One cataloged query. The key and type are fixed, while the text grows as paged rows are
		/// appended.
		/// </summary>
		protected class QueryElement
		{
			private System.String externalizable;
			private bool externalized;
			private System.String overrideQueryType;
			private System.String queryKey;
			private System.String queryText;
			public QueryElement(System.String externalizable, System.String overrideQueryType, System.String queryKey, System.String queryText)
			{
				this.externalizable = externalizable;
				this.overrideQueryType = overrideQueryType;
				this.queryKey = queryKey;
				this.queryText = queryText;
				this.externalized = false;
			}

			public System.String GetExternalizable()
			{
				return externalizable;
			}

			public System.String GetQueryKey()
			{
				return queryKey;
			}

			public System.String GetQueryText()
			{
				return queryText;
			}

            public virtual System.String SetQueryText(System.String txt)
            {
                return (this.queryText = txt);
            }

			public System.String GetQueryType()
			{
				return overrideQueryType;
			}

			public void SetExternalized()
			{
				externalized = true;
			}

            public bool IsExternalized()
            {
                return externalized;
            }
		}

		public virtual System.String GetQuery(System.String key)
		{
			return GetQuery(key, false);
		}

		/// <summary> 
		/// Gets a query statement based on the DB flavor and optionally the hardcoded query or externalized query
		/// </summary>
		/// <param name="id">the query id/key in the package</param>
		/// <param name="omitHeader">when true, the resulting query is stripped of some balogna prefix comment noting externalization status, hardcoded with ansi/db queries overridden.  When false
		/// - and mainly it was put in place with QE admin utility in mind - you get a header in the query string noting where the query came from (PTEXTDBQUERIES or hardcoded, what type query)
		/// </param>
		/// <returns> query statement
		/// </returns>
		public virtual System.String GetQuery(System.String id, bool omitHeader)
		{
			// Unknown keys throw; a table left empty by a failed Init makes every lookup fail
			// here.
			QueryHelperImpl.QueryElement qe = (QueryHelperImpl.QueryElement) qTbl.GetElement(id);
			if (qe == null)
			{
				throw new OKSQLException("Query in package: " + packageName + " with id: '" + id + "' not found");
			}
			
			if (qe.IsExternalized() && logger.IsDebugEnabled())
			{
				logger.Debug("Fetch externalized query: '" + qe.GetQueryText() + "' with id: '" + qe.GetQueryKey() + "' from package: " + packageName);
			}

			if (omitHeader)
			{
				return qe.GetQueryText();
			}
			return (PrependQueryOriginComment(qe));
		}

		private System.String PrependQueryOriginComment(QueryHelperImpl.QueryElement qe)
		{
			XPStringBuilder buf = new XPStringBuilder();

			buf.Append("/* ").Append(qe.GetQueryKey()).Append(":");

			if (qe.IsExternalized())
			{
				buf.Append("EXT */ ");
			}
			else if (qe.GetQueryType().Equals("ANSI"))
			{
				buf.Append("ANSI */ ");
			}
			else if (qe.GetQueryType().Equals("ORCL"))
			{
				buf.Append("DB-ORA */ ");
			}
			else if (qe.GetQueryType().Equals("MSSQL"))
			{
				buf.Append("DB-MS */ ");
			}
			else if (qe.GetQueryType().Equals("DB2"))
			{
				buf.Append("DB-DB2 */ ");
			}

			return (buf.Append(qe.GetQueryText()).ToString());
		}

		/// <summary>
		/// Discards every cataloged query; call Init again before the next GetQuery.
		/// </summary>
		public virtual void UnInit()
		{
			qTbl = new XPHashtable();
		}
	}
}
