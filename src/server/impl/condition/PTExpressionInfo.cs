/*
 * Gives read access to one expression, identified by a numeric id and a session that Init stores.
 * GetObjectID returns the stored id directly. Every other getter asks ExpressionInfoCache for the
 * entry for that id and returns one value from it; only GetName and GetDescription pass the
 * session to the entry. Each getter holds the lock from GetSynchronizeLock while it reads. Any
 * exception is logged as a warning and rethrown as an XPException built from a description of the
 * failing function. Init should run before any getter; until then the id is 0 and the session is
 * null.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.condition;
using com.dalrilia.server.impl.core;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.condition
{
	public class PTExpressionInfo:PTBase,IPTExpressionInfo
	{
		public PTExpressionInfo()
		{
		}

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Condition, typeof(PTExpressionInfo));
        /// <summary>
        /// Id of the expression this object reads. It stays 0 until Init runs, so a getter called
        /// earlier looks up id 0 in the cache.
        /// </summary>
        private int m_nExpressionID = 0;
        /// <summary>
        /// Session used for the cache lookup and for the name and description reads. It is null
        /// until Init sets it.
        /// </summary>
        private InternalSession m_ptInternalSession = null;

        /// <summary>
        /// Sets both fields without taking the synchronize lock, while the getters read them under
        /// that lock.
        /// </summary>
        public virtual void Init(int nExpressionID, InternalSession ptInternalSession)
        {
            m_nExpressionID = nExpressionID;

            m_ptInternalSession = ptInternalSession;
        }

        /// <summary>
        /// Reads only the stored field and never touches the cache, so it returns the id even when
        /// the cache has no entry for it.
        /// </summary>
        public virtual Int32 GetObjectID()
        {
            try
            {
                // A lock statement releases the lock when an exception leaves the block, so the
                // catch below runs with the lock already released.
                lock (GetSynchronizeLock())
                {
                    return m_nExpressionID;
                }
            }
            catch (Exception e)
            {
                // The same pattern appears in every getter: describe the failing function, log it
                // as a warning, then throw a wrapping XPException. Callers therefore see
                // XPException and never the raw exception.
                String funcDesc = Global.DescribeFuncForError(e, "PTExpressionInfo.GetObjectID");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }


        /// <summary>
        /// The name and description are read with the stored session passed to the entry; the other
        /// getters read the entry without a session.
        /// </summary>
        public virtual  String GetName()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetExpressionInfoCacheEntry().GetName(m_ptInternalSession);
                }
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e, "PTExpressionInfo.GetName");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }



        public virtual String GetDescription()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetExpressionInfoCacheEntry().GetDescription(m_ptInternalSession);
                }
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e, "PTExpressionInfo.GetDescription");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }



        public virtual Boolean IsCondition()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetExpressionInfoCacheEntry().IsCondition();
                }
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e, "PTExpressionInfo.IsCondition");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }


        /// <summary>
        /// Returns the array exactly as the cache entry hands it over; no copy is made here.
        /// </summary>
        public virtual Int32[] QuerySubExpressionIDs()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetExpressionInfoCacheEntry().QuerySubExpressionIDs();
                }
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e, "PTExpressionInfo.QuerySubExpressionIDs");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }


        public virtual Int32 GetOperatorID()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetExpressionInfoCacheEntry().GetOperatorID();
                }
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e, "PTExpressionInfo.GetOperatorID");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }


        public virtual Int32 GetConditionTypeID()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetExpressionInfoCacheEntry().GetConditionTypeID();
                }
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e, "PTExpressionInfo.GetConditionTypeID()");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }


        /// <summary>
        /// The condition value comes back as the entry's IValue, unconverted.
        /// </summary>
        public virtual IValue GetConditionValue()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetExpressionInfoCacheEntry().GetConditionValue();
                }
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e, "PTExpressionInfo.GetConditionValue");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }



        public virtual Int32 GetActionType()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetExpressionInfoCacheEntry().GetActionType();
                }
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e, "PTExpressionInfo.GetActionType");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }



        public virtual Int32 GetActionValue()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetExpressionInfoCacheEntry().GetActionValue();
                }
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e, "PTExpressionInfo.GetActionValue");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }


        public virtual Int32 GetTopicPos()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return GetExpressionInfoCacheEntry().GetTopicPos();
                }
            }
            catch (Exception e)
            {
                String funcDesc = Global.DescribeFuncForError(e, "PTExpressionInfo.GetTopicPos");
                logger.Warn(e, funcDesc);
                throw XPException.GetInstance(funcDesc, e);
            }
        }


        /// <summary>
        /// Looks the entry up again on every getter call instead of keeping a reference, so a cache
        /// entry removed after a store or delete is re-fetched through FindOrCreateObjectInsecure
        /// on the next read. A result that is not an ExpressionInfoCacheEntry makes the cast throw
        /// InvalidCastException, which the calling getter's catch logs and wraps.
        /// </summary>
        private ExpressionInfoCacheEntry GetExpressionInfoCacheEntry()
        {
            ExpressionInfoCacheEntry vEI = (ExpressionInfoCacheEntry)ExpressionInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nExpressionID, m_ptInternalSession);
            return vEI;
        }
	}
}
