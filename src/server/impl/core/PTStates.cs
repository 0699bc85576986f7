/*
 * Keeps one IPTState per integer mode in a hashtable. Add, remove and lookup each run under the
 * lock from GetSynchronizeLock, and any failure is logged and rethrown through
 * XPException.GetInstance.
 */
using System;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using com.dalrilia.openkernel;

namespace com.dalrilia.server.impl.core 
{ 
	public class PTStates:PTBase,IPTStates
	{ 
		private XPHashtable m_mapObjects = new XPHashtable(); 
		public PTStates()
		{
		}
	
		/// <summary>
		/// Stores pState under the mode key. Neither the mode value nor pState is checked first.
		/// </summary>
		public virtual void Add(int lMode, IPTState pState)
		{
			String strErrDesc;
			try
			{
				lock(GetSynchronizeLock())
				{
					m_mapObjects.PutElement(lMode,pState);
				}
			}
			catch(System.Exception e)
			{
				strErrDesc=Global.DescribeFuncForError(e,"PTStates.Add",
					"lMode",lMode,
					"pState",pState);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual void Remove(int lMode)
		{
			String strErrDesc;
			try
			{
				lock(GetSynchronizeLock())
				{
					m_mapObjects.RemoveElement(lMode);
				}
			}
			catch(System.Exception e)
			{
				strErrDesc=Global.DescribeFuncForError(e,"PTStates.Remove",
					"lMode",lMode);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}

		public virtual IPTState Get(int lMode)
		{
			String strErrDesc;
			try
			{
				lock(GetSynchronizeLock())
				{
					// The stored value is cast back to IPTState. A mode that was never added gives
					// whatever GetElement returns for a missing key, and a null passes through the
					// cast unchanged.
					return (IPTState)m_mapObjects.GetElement(lMode);
				}
			}
			catch(System.Exception e)
			{
				strErrDesc=Global.DescribeFuncForError(e,"PTStates.Get",
					"lMode",lMode);
				logger.Warn(e,strErrDesc);
				throw XPException.GetInstance(strErrDesc,e);
			}
		}
		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Core, typeof(PTStates));
	} 
}
