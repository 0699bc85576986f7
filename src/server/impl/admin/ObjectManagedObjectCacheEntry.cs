using System;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.util;
namespace com.dalrilia.server.impl.admin
{
	/// <summary>
	/// Caches an object's ACL and primary name and description. Localized text is resolved per
	/// session when it is read.
	/// </summary>
	public class ObjectManagedObjectCacheEntry : DalriliaObjectCacheEntry
	{
		private const int E_UNEXPECTED = -2147418113;

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(ObjectManagedObjectCacheEntry));
		private int m_iClassID;
		private String m_sPrimaryName;
		private String m_sPrimaryDesc;
		private bool m_bIsLocalized;
		private IPTAccessList m_ACL;
		/// <summary>
		/// Can be called only once per entry. A second call throws E_UNEXPECTED because the ID is
		/// no longer -1.
		/// </summary>
		public virtual bool Initialize(int iObjectID,  int iClassID, InternalSession internalsession) {
			// paranoia checks; this should never happen
			if(-1 != m_iObjectID) {
				throw ThrowException("Error initializing cache entry: entry already initialized", E_UNEXPECTED);
			}
			// Opening through the session's object manager applies that session's access rights.
			// An access-denied error propagates to the cache, which turns it into a null entry.
			IPTObjectManager sOM = internalsession.GetSession().GetObjectManagers(iClassID);
			IPTObject sManagedObject = (IPTObject)sOM.Open(iObjectID, false);
			// Don't use try/finally here...we don't want to release if there's an error
			// because we don't want to return the partially initialized object.

			// Retrieve the needed properties
			m_ACL = sManagedObject.GetACL();
			// IPTLocalizable will always return the primary name/description if the
			// object isn't localized.
			IPTLocalizable oManagedObject = sManagedObject;
			m_sPrimaryName = oManagedObject.GetName();
			m_sPrimaryDesc = oManagedObject.GetDescription();
			m_bIsLocalized = oManagedObject.GetIsLocalized();

			// Set this last so that we know it's finished
			m_iObjectID = iObjectID;
			// The ID is assigned only after every property has been read. If any read throws, the
			// entry keeps -1 and is not treated as initialized.
			m_iClassID = iClassID;
			return true;
		}

		/// <summary>
		/// secedes the entire AC_ entity to an initialization: used to create sycnthetic entries,
		/// not really reccomended, and checking security isn't going to give you the correct results
		/// </summary>
		/// <param name="iObjectID"></param>
		/// <param name="iClassID"></param>
		/// <param name="ACL"></param>
		/// <param name="strPrimaryName"></param>
		/// <param name="strPrimaryDesc"></param>
		/// <param name="bIsLocalized"></param>
		/// <returns></returns>
		public virtual bool Initialize(int iObjectID, int iClassID, IPTAccessList ACL, string strPrimaryName, string strPrimaryDesc, bool bIsLocalized) 
		{            
			// This overload sets fields directly, with no already-initialized check and no object
			// open. Security checks on it use only the ACL passed in.
			m_ACL = ACL;
			m_sPrimaryName = strPrimaryName;
			m_sPrimaryDesc = strPrimaryDesc;
			m_bIsLocalized = bIsLocalized;
			m_iObjectID = iObjectID;
			m_iClassID = iClassID;
			return true;
		}
			
        /// <summary>
        /// -1 marks an entry that has not been initialized yet.
        /// </summary>
        private int m_iObjectID = -1;

        public override int GetObjectID()
        {
            return m_iObjectID;
        }

        public override string GetName(InternalSession internalsession)
        {
            // Passes the class ID, object ID, localized flag and primary name, so the localized
            // lookup has a fallback value.
            return PTLocalizable.GetLocalizedNameFromCacheStatic(m_iClassID, m_iObjectID, m_bIsLocalized, internalsession, m_sPrimaryName);
        }

        public override string GetDescription(InternalSession internalsession)
        {
            string strReturnValue = PTLocalizable.GetLocalizedDescriptionFromCacheStatic(m_iClassID, m_iObjectID, m_bIsLocalized, internalsession, m_sPrimaryDesc);
            return strReturnValue;
        }

        public override IPTAccessList GetACL()
        {
            return m_ACL;
        }

        public override string GetPrimaryName()
        {
            return m_sPrimaryName;
        }
	}
}
