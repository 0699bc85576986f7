/*
 * Stores named values of mixed types in one hashtable, wrapping each value in a private entry
 * record that can carry an expiry. All the typed Add overloads pass into AddInternal. All the
 * typed getters pass through GetAsObject, then convert or cast its result. Every public method
 * except InternalCloneState catches any exception, logs a description of its arguments and
 * rethrows it through XPException.GetInstance. Table reads and writes in these methods take the
 * lock from GetSynchronizeLock.
 */
using System;

using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;

namespace com.dalrilia.server.impl.core 
{ 
	public class PTState:PTBase,IPTState
	{
		public PTState()
		{ 
			// The table exists from construction, so no method checks m_mapObjects for null before
			// using it.
			m_mapObjects = new XPHashtable(); 
		}

		/// <summary>
		/// Each Add overload only fixes the static type of the item and the argument names used in
		/// the error text. AddInternal does the storing, so value types such as byte, int, float
		/// and double end up boxed as object. A failure inside AddInternal is already logged and
		/// wrapped there, and it is logged and wrapped a second time here under this overload's
		/// argument names.
		/// </summary>
		public virtual void Add(String strItemName,IPTState Item,int lSecs, bool bRefreshOnAccess) 
		{
			try
			{ 
				AddInternal(strItemName, Item, lSecs, bRefreshOnAccess); 
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.Add",
					"strItemName",strItemName,
					"Item",Item,
					"lSecs",lSecs,
					"bRefreshOnAccess",bRefreshOnAccess);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual void Add(String strItemName,XPDateTime ptdtItem,int lSecs, bool bRefreshOnAccess) 
		{
			try
			{ 
				AddInternal(strItemName, ptdtItem, lSecs, bRefreshOnAccess); 
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.Add",
					"strItemName",strItemName,
					"ptdtItem",ptdtItem,
					"lSecs",lSecs,
					"bRefreshOnAccess",bRefreshOnAccess);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual void Add(String strItemName, String strItem, int lSecs, bool bRefreshOnAccess)
		{			
			try
			{ 
				AddInternal(strItemName, strItem, lSecs, bRefreshOnAccess); 
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.Add",
					"strItemName",strItemName,
					"strItem",strItem,
					"lSecs",lSecs,
					"bRefreshOnAccess",bRefreshOnAccess);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual void Add(String strItemName, byte Item, int lSecs, bool bRefreshOnAccess)
		{
			
			try
			{ 
				AddInternal(strItemName, Item, lSecs, bRefreshOnAccess); 
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.Add",
					"strItemName",strItemName,
					"Item",Item,
					"lSecs",lSecs,
					"bRefreshOnAccess",bRefreshOnAccess);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual void Add(String strItemName, byte[] Item,int lSecs, bool bRefreshOnAccess)
		{
			try
			{ 
				AddInternal(strItemName, Item, lSecs, bRefreshOnAccess); 
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.Add",
					"strItemName", strItemName,
					"Item",Item,
					"lSecs",lSecs,
					"bRefreshOnAccess",bRefreshOnAccess);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual void Add(String strItemName, double dItem,int lSecs, bool bRefreshOnAccess)
		{
			try
			{ 
				AddInternal(strItemName, dItem, lSecs, bRefreshOnAccess); 
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.Add",
					"strItemName",strItemName,
					"dItem",dItem,
					"lSecs",lSecs,
					"bRefreshOnAccess",bRefreshOnAccess);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual void Add(String strItemName,float fItem,int lSecs,bool bRefreshOnAccess)
		{
			try
			{ 
				AddInternal(strItemName, fItem, lSecs, bRefreshOnAccess); 
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.Add",
					"strItemName",strItemName,
					"fItem",fItem,
					"lSecs",lSecs,
					"bRefreshOnAccess",bRefreshOnAccess);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual void Add(String strItemName,int nItem,int lSecs,bool bRefreshOnAccess)
		{
			try
			{ 
				AddInternal(strItemName, nItem, lSecs, bRefreshOnAccess); 
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.Add",
					"strItemName",strItemName,
					"nItem",nItem,
					"lSecs",lSecs,
					"bRefreshOnAccess",bRefreshOnAccess);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual void Add(String strItemName, Object oItem, int lSecs, bool bRefreshOnAccess)
		{ 
			try
			{
				AddInternal(strItemName, oItem, lSecs, bRefreshOnAccess);
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.Add",
					"strItemName",strItemName,
					"oItem",oItem,
					"lSecs",lSecs,
					"bRefreshOnAccess",bRefreshOnAccess);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual void Clear()
		{
			String strErrDesc;
			try
			{
				lock(GetSynchronizeLock())
				{
					m_mapObjects.Clear();
				}
			}
			catch(System.Exception e)
			{
				strErrDesc=Global.DescribeFuncForError(e,"PTState.Clear");
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}			
		}

		/// <summary>
		/// Reports presence only. It never compares dateExpire with the current time, so an entry
		/// past its expiry still counts as existing. Like GetAsObject, a hit on an expiring entry
		/// with refresh-on-access set pushes its expiry forward, so checking existence also extends
		/// that entry.
		/// </summary>
		public virtual bool Exists(String strItemName) 
		{
			String bstrItemName;
			CPTStateEntry spEntry;
			bool bfoundExists;
			String strErrDesc;
			try
			{
				bstrItemName = strItemName;
				bfoundExists = false;
			
				lock(GetSynchronizeLock())
				{
					spEntry = (CPTStateEntry)m_mapObjects.GetElement(bstrItemName);
					if (null != spEntry)
					{
						bfoundExists = true;
						if(spEntry.m_bExpires)
						{
							if(spEntry.m_ExpiresAt.bRefreshOnAccess)
							{
								// The new deadline is now plus the stored span; for example, a
								// span of 60 at a current time of 5,000 ms gives 65,000 ms.
								spEntry.m_ExpiresAt.dateExpire = 
									new XPDateTime(XPSystem.GetCurrentTimeMilliSec() 
									+ (spEntry.m_ExpiresAt.dateSpanSeconds*1000));
							}
						}
					}
				}
			
				return bfoundExists;
			}
			catch(System.Exception e)
			{
				strErrDesc=Global.DescribeFuncForError(e,"PTState.Exists",
					"strItemName",strItemName);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}		
		}

		/// <summary>
		/// The typed getters share one path: GetAsObject finds the value, or null when the name is
		/// absent, and a Global conversion helper turns it into the requested type. An error from
		/// either step is logged and wrapped here.
		/// </summary>
		public virtual byte GetAsByte(String strItemName)
		{
			try
			{ 
				return Global.GetAPIMethodValueAsByte(GetAsObject(strItemName));
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.GetAsByte",
					"strItemName",strItemName);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual byte[] GetAsByte1DArray(String strItemName)
		{
			try
			{ 
				// This is a direct cast. A missing name returns null, while a value stored as
				// another type throws InvalidCastException, which the catch turns into an
				// XPException.
				return ((byte[])(GetAsObject(strItemName)));
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.GetAsByte1DArray",
					"strItemName",strItemName);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual double GetAsDouble(String strItemName)
		{
			try
			{ 
				return Global.GetAPIMethodValueAsDouble(GetAsObject(strItemName));
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.GetAsDouble",
					"strItemName",strItemName);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual float GetAsFloat(String strItemName)
		{
			try
			{ 
				return Global.GetAPIMethodValueAsFloat(GetAsObject(strItemName));
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.GetAsFloat",
					"strItemName",strItemName);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual IPTState GetAsIPTState(String strItemName)
		{
			try
			{ 
				// Same cast rule as the byte-array getter: null for an absent name, and an
				// exception when the stored value does not implement IPTState.
				return (IPTState)(GetAsObject(strItemName));
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.GetAsIPTState",
					"strItemName",strItemName);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual int GetAsInt(String strItemName)
		{
			try
			{ 
				return Global.GetAPIMethodValueAsInt(GetAsObject(strItemName));
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.GetAsInt",
					"strItemName",strItemName);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		/// <summary>
		/// The only read path to stored values; every GetAs method calls it. The lookup, the
		/// optional expiry refresh and the read of m_varValue happen under one lock, so another
		/// thread's Remove or Add on the same name cannot land between them.
		/// </summary>
		public virtual Object GetAsObject(String strItemName)
		{
			String bstrItemName;
			Object spobjResult;
			CPTStateEntry spEntry;
			String strErrDesc;
			try
			{
				bstrItemName = strItemName;
				spobjResult = null;
			
				lock(GetSynchronizeLock())
				{
					spEntry = (CPTStateEntry)m_mapObjects.GetElement(bstrItemName);
					if (null != spEntry)
					{
						if(spEntry.m_bExpires)
						{
							if(spEntry.m_ExpiresAt.bRefreshOnAccess)
							{
								spEntry.m_ExpiresAt.dateExpire = 
									new XPDateTime(XPSystem.GetCurrentTimeMilliSec() 
									+ (spEntry.m_ExpiresAt.dateSpanSeconds*1000));
							}
						}
						spobjResult = spEntry.m_varValue;
					}
				}
			
				return spobjResult;
			}
			catch(System.Exception e)
			{
				strErrDesc=Global.DescribeFuncForError(e,"PTState.GetAsObject",
					"strItemName",strItemName);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}		
		}

		public virtual XPDateTime GetAsXPDateTime(String strItemName)
		{
			try
			{ 
				return Global.GetAPIMethodValueAsXPDateTime(GetAsObject(strItemName));
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.GetAsXPDateTime",
					"strItemName",strItemName);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual String GetAsString(String strItemName)
		{
			
			try
			{ 
				return Global.GetAPIMethodValueAsString(GetAsObject(strItemName));
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.GetAsString",
					"strItemName",strItemName);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		/// <summary>
		/// Counts every entry in the table, including any whose deadline has passed, because
		/// nothing here removes expired entries.
		/// </summary>
		public virtual int GetCount() 
		{
			String strErrDesc;
			try
			{
				lock(GetSynchronizeLock())
				{
					return m_mapObjects.GetSize();
				}
			}
			catch(System.Exception e)
			{
				strErrDesc=Global.DescribeFuncForError(e,"PTState.GetCount");
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}		
		}

		/// <summary>
		/// Yields item names, which are the table's keys, not values; read each value with
		/// GetAsObject or a typed getter.
		/// </summary>
		public virtual IXPEnumerator GetEnumerator() 
		{
			try
			{ 
				return m_mapObjects.GetKeys();
			}
			catch(System.Exception e)
			{
				String strErrDesc;strErrDesc=Global.DescribeFuncForError(e,"PTState.GetEnumerator");
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual void Remove(String bstrItemName)
		{
			String strErrDesc;
			try
			{
				String strItemName;strItemName = bstrItemName;
				lock(GetSynchronizeLock())
				{
					m_mapObjects.RemoveElement(strItemName);
				}
			}
			catch(System.Exception e)
			{
				strErrDesc=Global.DescribeFuncForError(e,"PTState.Remove",
					"bstrItemName",bstrItemName);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}		
		}
        /// <summary>
        /// Wraps each stored value. m_bExpires decides whether m_ExpiresAt is consulted at all, and
        /// the constructor sets it to false and leaves m_ExpiresAt unassigned.
        /// </summary>
        private class CPTStateEntry
        {
            public object m_varValue; public bool m_bExpires;
            /// <summary>
            /// Read only when m_bExpires is true. Code that sets m_bExpires must also assign this
            /// field, because the readers dereference it without a null check.
            /// </summary>
            public CExpireInterval m_ExpiresAt;
            public CPTStateEntry(Object varValue)
            { 
				m_bExpires = false; 
				m_varValue = varValue; 
			}
        }
        /// <summary>
        /// Expiry settings for one entry: dateExpire is the absolute deadline, and dateSpanSeconds
        /// is the length used to recompute that deadline when bRefreshOnAccess is true.
        /// </summary>
        private class CExpireInterval
        {
            public XPDateTime dateExpire = null;
            public int dateSpanSeconds = 0;
            public bool bRefreshOnAccess = true;
        }
		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Core, typeof(PTState));

		/// <summary>
		/// Removes entries whose deadline has passed. Keys are gathered into spReaping during
		/// enumeration and removed only after the loop, so the table is not changed while its key
		/// enumerator is in use. An entry survives only while its deadline is strictly later than
		/// now; a deadline equal to the current millisecond is reaped.
		/// </summary>
		void CleanMap()
		{
			IXPEnumerator spEnum;
			XPArrayList spReaping;
			String strKey;
			CPTStateEntry spEntry;
			int nindexReaping;
			
			lock(GetSynchronizeLock())
			{
				spEnum = m_mapObjects.GetKeys();
				spReaping = new XPArrayList();
				while(spEnum.MoveNext())
				{
					strKey = (String) spEnum.GetCurrent();
					spEntry = (CPTStateEntry) m_mapObjects.GetElement(strKey);
					if(spEntry.m_bExpires)
					{
						if(!(spEntry.m_ExpiresAt.dateExpire.GetTimeInMilliSeconds() > XPSystem.GetCurrentTimeMilliSec()))
						{
							spReaping.Add(strKey);
						}
					}
				}
				for(nindexReaping = 0;nindexReaping < spReaping.GetSize();nindexReaping++)
				{
					m_mapObjects.RemoveElement(spReaping.GetElement(nindexReaping));
				}
			}
		}
		/// <summary>
		/// Every entry is built through the CPTStateEntry constructor, so it is stored with
		/// m_bExpires false whatever lSecs and bRefreshOnAccess hold. A non-zero lSecs only
		/// produces the warning below.
		/// </summary>
		void AddInternal(String bstrItemName,Object vItem, int lSecs, bool bRefreshOnAccess)
		{
			String strItemName;
			Object objItem;
			CPTStateEntry spEntry;
			String strErrDesc;
			try
			{
				strItemName = bstrItemName;
				objItem = vItem; 
				if( 0 != lSecs)
				{
					logger.Warn("The expiration feature of IPTState has been deprecated.  Your expiration argument (lSecs) to the Add function will be ignored.");
				}
				lock(GetSynchronizeLock())
				{
					// A fresh wrapper is built on each call, so storing again under an existing
					// name hands PutElement a new entry instead of editing the old one.
					spEntry = new CPTStateEntry(objItem);
					m_mapObjects.PutElement(strItemName,spEntry);
				}
			}
			catch(System.Exception e)
			{
				strErrDesc=Global.DescribeFuncForError(e,"PTState.AddInternal",
					"bstrItemName",bstrItemName,
					"vItem",vItem,
					"lSecs",lSecs,
					"bRefreshOnAccess",bRefreshOnAccess);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}		
			
		}
		/// <summary>
		/// Keys are item names and values are CPTStateEntry wrappers, not raw items, so code that
		/// reads the table directly must unwrap m_varValue.
		/// </summary>
		XPHashtable m_mapObjects;

		/// <summary>
		/// The clone's empty table from its constructor is replaced by a Clone of this instance's
		/// table. Whether the two instances then share entry wrappers depends on XPHashtable.Clone.
		/// </summary>
		public virtual PTState InternalCloneState() {
			PTState clonedState = new PTState();
			clonedState.m_mapObjects = (XPHashtable)this.m_mapObjects.Clone();
			return clonedState;
		}
	} 
}
