/*
 * Wraps QueryHelperImpl and forwards Init and GetQuery to it, converting any exception to an
 * XPException. Init must run before GetQuery, since the query catalog is empty until then and
 * every lookup fails as not found.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.impl.db;

namespace com.dalrilia.openkernel.util
{
	public class OpenQueryHelper
	{
		private QueryHelperImpl helperImpl;
		public OpenQueryHelper(IOKDatabaseService dbSrv, System.String[][] ptQueries, System.String packageName)
		{
			helperImpl = new QueryHelperImpl(dbSrv, ptQueries, packageName);
		}

		public virtual void Init()
		{
			try
			{
				helperImpl.Init();
			}
			catch (System.Exception e)
			{
				throw XPException.GetInstance(e);
			}
		}

        public virtual string GetQuery(string key)
        {
            try
            {
                return GetQuery(key, false);
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        public virtual System.String GetQuery(System.String id, bool omitHeader)
        {
            try
            {
                return helperImpl.GetQuery(id, omitHeader);
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }
	}
}
