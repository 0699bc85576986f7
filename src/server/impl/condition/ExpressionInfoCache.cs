/*
 * Keeps one process-wide cache of expression entries that ExpressionEngine reads through
 * CACHE_INSTANCE when it loads and evaluates expressions. InitSingletons must run before any such
 * read, because the field starts as null. On a miss, InternalCreateObject builds a new entry and
 * fills it from the expression store.
 */
using System;
using com.dalrilia.server;
using com.dalrilia.server.condition;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.server.impl.condition
{
	/// <summary>Title: ExpressionInfo Cache<p>
	/// Description: Cache for Expression objects<p>
	/// </p></summary>
	/// <version> 10.0 </version>
	public class ExpressionInfoCache:DalriliaObjectCache
	{
		public const int PT_EXPRESSIONINFO_OBJECTSTOCACHE = 5000;
		public static ExpressionInfoCache CACHE_INSTANCE = null;
		
		public static void  InitSingletons()
		{
			ExpressionInfoCache.CACHE_INSTANCE = new ExpressionInfoCache();
		}
		
		public ExpressionInfoCache() : base(PT_EXPRESSIONINFO_OBJECTSTOCACHE, "ExpressionInfo Cache", Int32.MaxValue)
		{
		}
		
		protected override DalriliaObjectCacheEntry InternalCreateObject(int nObjectID, InternalSession internalsession)
		{
			DalriliaObjectCacheEntry objP;
			try
			{
				objP = new ExpressionInfoCacheEntry();
				((ExpressionInfoCacheEntry) objP).Initialize(nObjectID, internalsession);
			}
			catch (PTException ptexception)
			{
				// Only this error code becomes a null result, which EvaluateExpression logs and
				// turns into its own exception; every other PTException goes on to the caller.
				if (ptexception.GetErrorCode() == -2147024891)
				{
					return null;
				}
				throw ptexception;
			}
			return objP;
		}
	}
}
