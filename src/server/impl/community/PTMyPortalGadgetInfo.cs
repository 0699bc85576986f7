/*
 * Wraps one gadget placed on a page and gives it read and write access to preference values at
 * four scopes: the current user, the gadget in its container, the community that holds the page,
 * and the session. A constructor fills the object once with the gadget, the session, the user
 * taken from that session, the page, and the container class and object IDs, and every later call
 * reads those fields. Writes and lookups go through the shared PrefsCache.INSTANCE, most of them
 * under the base class's lock. The bulk assign methods all lead into AssignPreferencesEx, which
 * runs its deletes and inserts inside one database transaction. Community methods first require
 * the container class to be 512, and every public method logs a failure and rethrows it wrapped in
 * an XPException.
 */
namespace com.dalrilia.server.impl.community
{

    using System;

    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openlog;
    using com.dalrilia.openkernel.exceptions;
    using com.dalrilia.openkernel.log;
    using com.dalrilia.openkernel.search;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.server.impl.core;

    /// <summary>
    /// No method outside the two constructors assigns a field, so the IDs used as preference keys
    /// stay fixed for the life of the object. The container class ID chooses the storage path. With
    /// 512 the community methods are allowed and GetCommunityID returns the container object ID.
    /// With 518 gadget preferences go through the per-user gadget cache calls, and the container
    /// part of the bulk delete key is zeroed.
    /// </summary>
    public class PTMyPortalGadgetInfo : PTBase, IPTGadgetInfo
    {
        //================Start class members
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community,
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        //================Private variables

        /**
		 * Object Model of gadget being wrapped.
		 */
        private IPTGadget m_Gadget;

        /**
		 * Object id of gadget being wrapped.
		 */
        private int m_nGadgetID;

        /**
		 * Object id of user who added the gadget.
		 */
        private int m_nUserID;

        /**
		 * Object id of page containing this gadget.
		 */
        private int m_nPageID;

        /**
		 * Container class type for gadget.
		 */
        private int m_nPageContainerClassID;

        /**
		 * Container object id for gadget.
		 */
        private int m_nPageContainerObjectID;

        /**
		 * Store an InternalSession.
		 */
        private InternalSession m_InternalSession;

        /**
		 * Localized name of the gadget.
		 */
        private String m_strLocalizedPortletName;

        /**
		 * Alignment of the gadget on the page.
		 */
        private int m_nAlignment;

        //================Public interface

        /**
		 * Create a gadget in the context of a community.
		 *
		 * @param ptpage object model
		 */
        public PTMyPortalGadgetInfo(IPTGadgetCacheSite ptGadgetCacheSite, InternalSession internalSession, int nPageID,
                                    int nPageContainerClassID, int nPageContainerObjectID, int nAlignment)
        {
            // The gadget ID and the gadget object both come from the cache site. The gadget is
            // cast to IPTGadget here and to IPTLocalizable a few lines below, so a cache site
            // whose gadget lacks either interface makes construction itself fail.
            m_nGadgetID = ptGadgetCacheSite.GetGadgetID();
            m_Gadget = (IPTGadget)(ptGadgetCacheSite.GetGadget());
            // The user ID is read from the session only once, here. Personal and user-gadget
            // preferences are keyed by this stored value for the life of the object, even if the
            // session's current user changes later.
            m_nUserID = internalSession.GetSessionInfo().GetCurrentUserID();
            m_nPageID = nPageID;
            m_nPageContainerClassID = nPageContainerClassID;
            m_nPageContainerObjectID = nPageContainerObjectID;
            m_InternalSession = internalSession;
            // The gadget's own name goes to the cached localized-name lookup together with the
            // gadget ID and the same session. The result is stored, so GetLocalizedPortletName
            // later returns it without another lookup.
            String strDefaultLocalizedName = ((IPTLocalizable)m_Gadget).GetName();
            m_strLocalizedPortletName = PTLocalizable.GetLocalizedNameFromCacheStatic(43,
                m_nGadgetID, true, m_InternalSession, strDefaultLocalizedName);
            // Only this constructor sets the alignment and the localized name. The other
            // constructor leaves them at null and 0, and GetLocalizedPortletName and GetAlignment
            // then return those values.
            m_nAlignment = nAlignment;
        }

        /**
		 * Created a PTPortletInfo based on the passed, already instantiated
		 * objects.
		 * <b>For internal use only,not public</b>
		 * @param nGadgetID Gadget id
		 * @param ptGadget Corresponding object for the gadget.
		 * @param ptpage Page the gadget is on.
		 */

        public PTMyPortalGadgetInfo(int nGadgetID, IPTGadget ptGadget, InternalSession internalSession, int nPageID,
                                    int nPageContainerClassID, int nPageContainerObjectID)
        {
            // Builds the wrapper from a gadget ID and a gadget object the caller already holds,
            // with no cache site and no name lookup. Both are stored as given, with no check that
            // the ID belongs to that object.
            m_nGadgetID = nGadgetID;
            m_Gadget = ptGadget;
            m_nUserID = internalSession.GetSessionInfo().GetCurrentUserID();
            m_nPageID = nPageID;
            m_nPageContainerClassID = nPageContainerClassID;
            m_nPageContainerObjectID = nPageContainerObjectID;
            m_InternalSession = internalSession;
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AddCommunitySetting(String strCommunitySetting, System.Object objValue)
        {
            // Sends a loosely typed value to one of the four typed overloads by its runtime type,
            // and that overload stores it as a community preference. The community check runs here
            // and again inside the chosen overload. A null value takes the string branch. A value
            // of any other type, such as a long or a bool, goes to ThrowException with the
            // invalid-argument code. Each typed overload catches, logs and wraps its own failure,
            // so on this path one error is logged at both levels.
            try
            {
                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                // The is-tests run in order and match exact boxed types. A boxed long does not
                // match the Int32 branch, and a boxed float does not match the Double branch.
                if (objValue is System.Int32)
                {
                    AddCommunitySetting(strCommunitySetting, XPConvert.ToInteger(objValue));
                }
                else if (objValue is System.Double)
                {
                    AddCommunitySetting(strCommunitySetting, XPConvert.ToDouble(objValue));
                }
                else if (objValue == null || objValue is System.String)
                {
                    AddCommunitySetting(strCommunitySetting, XPConvert.ToString(objValue));
                }
                else if (objValue is XPDateTime)
                {
                    AddCommunitySetting(strCommunitySetting, (XPDateTime)objValue);
                }
                else
                {
                    ThrowException("PTMyPortalGadgetInfo.AddCommunitySetting: Invalid argument type.", -2147024809);
                }
            }
            catch (Exception e)
            {
                // Only the setting name goes into the error text. The value is replaced by the
                // literal "[NOT TRACED]", so logs show which setting failed but not what was being
                // written. The original exception is passed to XPException.GetInstance along with
                // the message.
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AddCommunitySetting", "strCommunitySetting", strCommunitySetting, "objValue", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AddCommunitySetting(String strCommunitySetting, com.dalrilia.openfoundation.util.XPDateTime dtValue)
        {
            // Stores a date as a community-wide preference. The community ID is the container
            // object ID, and CheckIsContainedByCommunity requires the container class to be 512
            // before anything is written. The date is turned into text and passed with type code
            // 7. The sibling overloads pass 8 for strings, 5 for doubles and 3 for ints.
            try
            {

                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    // The last argument is null here. AssignPreferencesEx instead passes its open
                    // transaction to the same cache layer, so this write is not tied to any batch.
                    PrefsCache.INSTANCE.AddCommPref(m_nPageContainerObjectID, strCommunitySetting,
                        XPConvert.ToString(dtValue), 7, true, m_InternalSession, null);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AddCommunitySetting", "strCommunitySetting", strCommunitySetting, "dtValue", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AddCommunitySetting(String strCommunitySetting, String strValue)
        {
            // The string is passed through unchanged with type code 8. A null string goes to the
            // cache as is, with no conversion or check in this method.
            try
            {

                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    PrefsCache.INSTANCE.AddCommPref(m_nPageContainerObjectID, strCommunitySetting, strValue, 8, true, m_InternalSession, null);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AddCommunitySetting", "strCommunitySetting", strCommunitySetting, "strValue", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AddCommunitySetting(String strCommunitySetting, double dblValue)
        {
            // The double is converted to text by XPConvert.ToString before it is stored, and type
            // code 5 is sent with it. No gadget ID takes part in the key, only the community ID
            // and the setting name.
            try
            {

                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    PrefsCache.INSTANCE.AddCommPref(m_nPageContainerObjectID, strCommunitySetting, XPConvert.ToString(dblValue), 5, true, m_InternalSession, null);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AddCommunitySetting", "strCommunitySetting", strCommunitySetting, "dblValue", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AddCommunitySetting(String strCommunitySetting, int nValue)
        {
            // The int is converted to text and stored with type code 3, under the community ID
            // held in the container object ID.
            try
            {

                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    PrefsCache.INSTANCE.AddCommPref(m_nPageContainerObjectID, strCommunitySetting, XPConvert.ToString(nValue), 3, true, m_InternalSession, null);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AddCommunitySetting", "strCommunitySetting", strCommunitySetting, "nValue", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AddPersonalSetting(String strPersonalSetting, System.Object objValue)
        {
            // Uses the same runtime-type dispatch as the object overload of AddCommunitySetting,
            // but writes the current user's personal preferences. There is no community check
            // here, so it works for gadgets in any kind of container. Null again takes the string
            // branch, and unsupported types go to ThrowException.
            try
            {
                if (objValue is System.Int32)
                {
                    AddPersonalSetting(strPersonalSetting, XPConvert.ToInteger(objValue));
                }
                else if (objValue is System.Double)
                {
                    AddPersonalSetting(strPersonalSetting, XPConvert.ToDouble(objValue));
                }
                else if (objValue == null || objValue is System.String)
                {
                    AddPersonalSetting(strPersonalSetting, XPConvert.ToString(objValue));
                }
                else if (objValue is XPDateTime)
                {
                    AddPersonalSetting(strPersonalSetting, (XPDateTime)objValue);
                }
                else
                {
                    ThrowException("PTMyPortalGadgetInfo.AddPersonalSetting: Invalid argument type.", -2147024809);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AddPersonalSetting", "strPersonalSetting", strPersonalSetting, "objValue", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AddPersonalSetting(String strPersonalSetting, com.dalrilia.openfoundation.util.XPDateTime dtValue)
        {
            // Personal settings are keyed only by the user ID captured at construction and the
            // setting name. No gadget, page or container ID is passed, so the same name written
            // from two different gadgets goes to the same user key.
            try
            {
                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, XPConvert.ToString(dtValue),
                        7, true, m_InternalSession, null);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AddPersonalSetting", "strPersonalSetting", strPersonalSetting, "dtValue", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AddPersonalSetting(String strPersonalSetting, String strValue)
        {
            // The string is passed unchanged with type code 8, under the stored user ID.
            try
            {
                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, strValue,
                        8, true, m_InternalSession, null);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AddPersonalSetting", "strPersonalSetting", strPersonalSetting, "strValue", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AddPersonalSetting(String strPersonalSetting, double dblValue)
        {
            // The double is stored as its XPConvert text with type code 5, under the stored user
            // ID.
            try
            {
                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, XPConvert.ToString(dblValue), 5, true, m_InternalSession, null);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AddPersonalSetting", "strPersonalSetting", strPersonalSetting, "dblValue", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AddPersonalSetting(String strPersonalSetting, int nValue)
        {
            // The int is stored as its XPConvert text with type code 3, under the stored user ID.
            try
            {
                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    PrefsCache.INSTANCE.AddUserPref(m_nUserID, strPersonalSetting, XPConvert.ToString(nValue), 3, true, m_InternalSession, null);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AddPersonalSetting", "strPersonalSetting", strPersonalSetting, "nValue", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AssignCommunityGadgetSettings(System.Object[][] arrSettings)
        {
            // Always asks AssignCommunityGadgetSettingsEx to clear old values first. The bulk
            // delete in AssignPreferencesEx therefore removes this gadget's rows in the community
            // before the new ones are added, so names missing from arrSettings do not survive. A
            // failure is logged by the inner method and again here.
            try
            {
                AssignCommunityGadgetSettingsEx(arrSettings, true);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AssignCommunityGadgetSettings", "arrSettings", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AssignCommunityGadgetSettingsEx(System.Object[][] arrSettings, bool bDeleteOldPrefs)
        {
            // Calls AssignPreferencesEx with bIsUserPreference false, so rows are written with
            // user ID 0. The check above requires class 512, so the 518 branches of
            // AssignPreferencesEx are never taken from here. Every row therefore lands under
            // container class 512 and this container object ID.
            try
            {
                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                AssignPreferencesEx(arrSettings, false, bDeleteOldPrefs);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AssignCommunityGadgetSettingsEx", "arrSettings", "[NOT TRACED]", "bDeleteOldPrefs", bDeleteOldPrefs);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AssignGadgetSettings(System.Object[][] arrSettings)
        {
            // Same as AssignGadgetSettingsEx with bDeleteOldPrefs true: the gadget's existing rows
            // for this user and container are bulk-deleted before the array is written.
            try
            {
                AssignGadgetSettingsEx(arrSettings, true);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AssignGadgetSettings", "arrSettings", "[NOT TRACED]");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void AssignGadgetSettingsEx(System.Object[][] arrSettings, bool bDeleteOldPrefs)
        {
            // Gadget settings are written as user preferences. AssignPreferencesEx keys them by
            // the stored user ID, the gadget ID and the container class and object. When the
            // container class is 518 it uses the per-user gadget calls instead. No community check
            // applies, so this works for any container class.
            try
            {
                AssignPreferencesEx(arrSettings, true, bDeleteOldPrefs);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AssignGadgetSettingsEx", "arrSettings", "[NOT TRACED]", "bDeleteOldPrefs", bDeleteOldPrefs);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated Use GetClassID.
		 */

        public  virtual int GetClassID()
        {
            try
            {
                // The class ID comes from the wrapped gadget, not from the page or its container.
                // If the gadget object does not implement IPTObject, the cast fails and the catch
                // below wraps the error.
                return ((IPTObject)m_Gadget).GetClassID();
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.GetClassID");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated Use GetObjectID.
		 */

        public  virtual int GetCommunityID()
        {
            try
            {
                // For container class 512 and container object ID 200 the result is 200. For any
                // other container class, including 518, the result is 0 whatever the container
                // object ID is.
                if (512 == m_nPageContainerClassID)
                {
                    return m_nPageContainerObjectID;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.GetCommunityID");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual int GetPageContainerClassID()
        {
            try
            {
                // Returns the value fixed at construction. It is compared against 512 and 518
                // elsewhere in this class to choose the storage path.
                return m_nPageContainerClassID;
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.GetPageContainerClassID");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual int GetPageContainerObjectID()
        {
            try
            {
                return m_nPageContainerObjectID;
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.GetPageContainerObjectID");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated Use GetObjectID.
		 */

        public  virtual int GetObjectID()
        {
            try
            {
                // Returns the wrapped gadget's ID, not the page ID. Preferences written through
                // this object are keyed by this value.
                return m_nGadgetID;
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.GetObjectID");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual int GetPageID()
        {
            try
            {
                // Returns the page ID given to the constructor. No preference call in this class
                // uses it as a key.
                return m_nPageID;
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.GetPageID");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupAdminGadgetSettings(System.Object objSetting)
        {
            try
            {
                // Admin settings are read from the gadget object itself, not from PrefsCache. No
                // lock and no community check apply. If the gadget does not implement
                // IPTAdminSettings, the cast fails and is wrapped like any other error.
                IPTAdminSettings gadget = (IPTAdminSettings)m_Gadget;
                return gadget.LookupAdminGadgetSettings(objSetting);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupAdminGadgetSettings", "objSetting", objSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupAdminGadgetSettings(String strSetting)
        {
            try
            {
                // Same route as the object overload: the string key goes straight to the gadget's
                // own admin settings.
                IPTAdminSettings gadget = (IPTAdminSettings)m_Gadget;
                return gadget.LookupAdminGadgetSettings(strSetting);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupAdminGadgetSettings", "strSetting", strSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupAdminGadgetSettings(String[] arrSettings)
        {
            try
            {
                // The whole name array goes to the gadget in one call, and the gadget's result is
                // returned unchanged.
                IPTAdminSettings gadget = (IPTAdminSettings)m_Gadget;
                return gadget.LookupAdminGadgetSettings(arrSettings);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupAdminGadgetSettings", "arrSettings", arrSettings);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupCommunityGadgetSettings(System.Object objSetting)
        {
            try
            {

                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                // Turns the key into a string array with PrefsCache.GetStringArrayFromObject and
                // passes it to the array overload, which repeats the community check. A failure
                // there is logged by both methods.
                return LookupCommunityGadgetSettings(PrefsCache.GetStringArrayFromObject(objSetting));
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupCommunityGadgetSettings", "objSetting", objSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupCommunityGadgetSettings(String strSetting)
        {
            try
            {

                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                // Same conversion and hand-off as the object overload, for a single string key.
                return LookupCommunityGadgetSettings(PrefsCache.GetStringArrayFromObject(strSetting));
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupCommunityGadgetSettings", "strSetting", strSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupCommunityGadgetSettings(String[] arrSettings)
        {
            try
            {

                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                // Fetches the cached preference set for this gadget within the community, keyed by
                // gadget ID and container object ID. GetSelectedPrefsFromArray then keeps only the
                // names in arrSettings. The object and string overloads end up here.
                PrefsCache.PrefsCacheObj cachePreferences = PrefsCache.INSTANCE.FindCommGadgetPrefs(m_nGadgetID, m_nPageContainerObjectID, m_InternalSession);
                return PrefsCache.GetSelectedPrefsFromArray(cachePreferences.arrPrefs, arrSettings);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupCommunityGadgetSettings", "arrSettings", arrSettings);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupCommunitySettings(System.Object objSetting)
        {
            try
            {

                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                // Converts the key to a string array and passes it to the array overload, which
                // checks the community again.
                return LookupCommunitySettings(PrefsCache.GetStringArrayFromObject(objSetting));
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupCommunitySettings", "objSetting", objSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupCommunitySettings(String strSetting)
        {
            try
            {

                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                // Same conversion for a single string key before the array overload is called.
                return LookupCommunitySettings(PrefsCache.GetStringArrayFromObject(strSetting));
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupCommunitySettings", "strSetting", strSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupCommunitySettings(String[] arrSettings)
        {
            try
            {
                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                // The cache is looked up by community ID alone. Unlike
                // LookupCommunityGadgetSettings, no gadget ID is passed, which matches the keys
                // AddCommunitySetting writes.
                PrefsCache.PrefsCacheObj cachePreferences = PrefsCache.INSTANCE.FindCommPrefs(m_nPageContainerObjectID, m_InternalSession);

                // Only the requested names are kept from the cached set. This community lookup
                // takes no lock, unlike the gadget and personal lookups.
                return PrefsCache.GetSelectedPrefsFromArray(cachePreferences.arrPrefs, arrSettings);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupCommunitySettings", "arrSettings", arrSettings);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupGadgetSettings(System.Object objSetting)
        {
            try
            {
                // Normalises the key with GetStringArrayFromObject and uses the array overload, so
                // the 518 branching happens only in that one place.
                return LookupGadgetSettings(PrefsCache.GetStringArrayFromObject(objSetting));
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupGadgetSettings", "objSetting", objSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupGadgetSettings(String strSetting)
        {
            try
            {
                // Same normalisation for a single string key.
                return LookupGadgetSettings(PrefsCache.GetStringArrayFromObject(strSetting));
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupGadgetSettings", "strSetting", strSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupGadgetSettings(String[] arrSettings)
        {
            try
            {
                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    PrefsCache.PrefsCacheObj cachePreferences;
                    // Chooses the cache lookup by container class. For 518 it reads by user and
                    // gadget only, so the container object ID plays no part. For any other class,
                    // for example 512 with object 200, the key is the user, the gadget, 512 and
                    // 200. RemoveGadgetSetting and AssignPreferencesEx branch on 518 the same way,
                    // so reads hit the rows they write.
                    if (518 == m_nPageContainerClassID)
                    {
                        cachePreferences = PrefsCache.INSTANCE.FindUserGadgetPrefs(m_nUserID, m_nGadgetID, m_InternalSession);
                    }
                    else
                    {
                        cachePreferences = PrefsCache.INSTANCE.FindPrefs(m_nUserID, m_nGadgetID, m_nPageContainerClassID,
				                        m_nPageContainerObjectID, m_InternalSession);
                    }

                    // The filter runs inside the lock, so the cached set is read and narrowed to
                    // arrSettings before the lock is released.
                    return PrefsCache.GetSelectedPrefsFromArray(cachePreferences.arrPrefs, arrSettings);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupGadgetSettings", "arrSettings", arrSettings);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupPersonalSettings(System.Object objSetting)
        {
            try
            {
                // Converts the key to a string array and hands it to the array overload, which
                // takes the lock.
                return LookupPersonalSettings(PrefsCache.GetStringArrayFromObject(objSetting));
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupPersonalSettings", "objSetting", objSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupPersonalSettings(String strSetting)
        {
            try
            {
                // Same conversion for a single string key.
                return LookupPersonalSettings(PrefsCache.GetStringArrayFromObject(strSetting));
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupPersonalSettings", "strSetting", strSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual System.Object[][] LookupPersonalSettings(String[] arrSettings)
        {
            try
            {
                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    // Reads every preference of the stored user. No gadget or container ID takes
                    // part, which matches the keys AddPersonalSetting writes.
                    PrefsCache.PrefsCacheObj cachePreferences = PrefsCache.INSTANCE.FindUserPrefs(m_nUserID, m_InternalSession);

                    return PrefsCache.GetSelectedPrefsFromArray(cachePreferences.arrPrefs, arrSettings);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupPersonalSettings", "arrSettings", arrSettings);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void RemoveCommunityGadgetSetting(String strCommunityGadgetSetting)
        {
            try
            {

                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    // Deletes one name from the community gadget settings, keyed by gadget ID and
                    // community ID, the same pair LookupCommunityGadgetSettings reads. The null
                    // last argument means no transaction is used.
                    PrefsCache.INSTANCE.DeleteCommGadgetPref(m_nGadgetID, m_nPageContainerObjectID,
                        strCommunityGadgetSetting, m_InternalSession, null);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.RemoveCommunityGadgetSetting", "strCommunityGadgetSetting", strCommunityGadgetSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void RemoveCommunitySetting(String strCommunitySetting)
        {
            try
            {

                //This method can only be called from a gadget in a community page if the CommunityID was not passed in
                CheckIsContainedByCommunity();

                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    // Deletes one community-wide setting keyed by community ID and name, the key
                    // AddCommunitySetting writes and LookupCommunitySettings reads.
                    PrefsCache.INSTANCE.DeleteCommPref(m_nPageContainerObjectID, strCommunitySetting, m_InternalSession, null);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.RemoveCommunitySetting", "strCommunitySetting", strCommunitySetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void RemoveGadgetSetting(String strGadgetSetting)
        {
            try
            {
                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    // Uses the same branch as LookupGadgetSettings so a delete hits the key a
                    // lookup reads: user and gadget for 518, otherwise user, gadget, container
                    // class and container object.
                    if (518 == m_nPageContainerClassID)
                    {
                        PrefsCache.INSTANCE.DeleteUserGadgetPref(m_nUserID, m_nGadgetID, strGadgetSetting, m_InternalSession, null);
                    }
                    else
                    {
                        PrefsCache.INSTANCE.DeletePref(m_nUserID, m_nGadgetID, m_nPageContainerClassID, m_nPageContainerObjectID,
                                                            strGadgetSetting, m_InternalSession, null);
                    }
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.RemoveGadgetSetting", "strGadgetSetting", strGadgetSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */

        public  virtual void RemovePersonalSetting(String strPersonalSetting)
        {
            try
            {
                //uses the session so that it can validate the session
                lock (GetSynchronizeLock())
                {
                    // Deletes by stored user ID and name only, matching AddPersonalSetting and
                    // LookupPersonalSettings.
                    PrefsCache.INSTANCE.DeleteUserPref(m_nUserID, strPersonalSetting, m_InternalSession, null);
                }
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.RemovePersonalSetting", "strPersonalSetting", strPersonalSetting);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @param aobjPreferences Two dimensional array of preference names and values.
		 * 		<p>
		 * 		aobjPreferences[0][n] <BR>
		 * 		aobjPreferences[1][n]<BR>
		 * 		Where <I>n</I> is the number of preferences being set.
		 * @param bIsUserPreference True=the preference is a user preference, false=the preference is a gadget preference.
		 * @param bDeleteOldPrefs True=Delete the values for all prefs in the array first and then add the ones from the
		 *                         array.
		 *                        False =Delete only the ones that will be overwritten
		 *
		 * @deprecated As of release 6.1.
		 */

        private void AssignPreferencesEx(System.Object[][] aobjPreferences, bool bIsUserPreference, bool bDeleteOldPrefs)
        {
            // Shared body of the four assign methods. It first checks the names and copies them
            // into two parallel lists. Then, under the lock and inside one transaction, it may run
            // a bulk delete, then deletes each listed name's old value when no bulk delete ran,
            // adds the new value, and finally commits. Row 0 holds the names and row 1 holds the
            // values, column by column. For example, {{"a","b"},{1,"x"}} sets a to 1 and b to "x".
            string strError;
            try
            {
                bool bInvalidInput = false;

                // A null array or an empty name row is not rejected, it only leaves both lists
                // empty. The transaction still opens, and when bDeleteOldPrefs is true the bulk
                // delete still clears the existing rows while nothing is added.
                if (aobjPreferences == null || aobjPreferences[0].Length == 0)
                {
                    //Empty input array
                    bInvalidInput = true;
                }

                //Break array into names and values for simpler indexing which is needed to be sure that it
                //doesn't contain any duplicates
                XPArrayList listNames = new XPArrayList();
                // listNames and listValues stay parallel: index i in each comes from column i of
                // the input, and the add loop reads them in pairs.
                XPArrayList listValues = new XPArrayList();

                if (!bInvalidInput)
                {
                    // The hashtable serves only as a seen-set. Names are stored with an
                    // empty-string value, and only ContainsKey is ever consulted.
                    XPHashtable uniqueNameHash = new XPHashtable();

                    for (int i = 0; i < aobjPreferences[0].Length; i++)
                    {

                        // The cast expects every name to be a string. Any other object raises an
                        // invalid cast, which the outer catch wraps. Row 1 must be at least as
                        // long as row 0, since each value is read at the same column index as its
                        // name.
                        String strPreferenceName = (String)aobjPreferences[0][i];
                        if (strPreferenceName == null || strPreferenceName.Length == 0)
                        {
                            // These checks run before the lock and the transaction are taken. For
                            // names {"a","","b"} the empty-name message points to column 1.
                            ThrowException("Invalid empty name in array at column " + i, -2147467259);
                        }
                        if (uniqueNameHash.ContainsKey(strPreferenceName))
                        {
                            // Duplicates are found by the hashtable's key equality. For {"a","a"}
                            // the second occurrence, at column 1, is the one reported.
                            ThrowException("Invalid duplicate preference name at column " + i, -2147467259);
                        }
                        Object objValue = aobjPreferences[1][i];
                        listNames.Add(strPreferenceName);
                        listValues.Add(objValue);
                        // The name is recorded as seen only after both checks on it have run.
                        uniqueNameHash.PutElement(strPreferenceName, "");
                    }
                }

                //get status lock
                lock (GetSynchronizeLock())
                {
                    //Prepare transaction
                    IOKDBTransaction kdbTrans = null;
                    try
                    {
                        // Every delete and add below receives kdbTrans, so they are committed
                        // together at the end or rolled back together in the catch.
                        kdbTrans = m_InternalSession.BeginTrans();

                        // nParam numbers the positional parameters of the bulk delete query in the
                        // order user, gadget, container class, container object. The four SetInt
                        // calls must follow that order.
                        int nParam = 0;

                        if (bDeleteOldPrefs)
                        {
                            IOKDBCommand piDeleteAll = m_InternalSession.CreateCommand(CommPkgSQL.GetQuery("PREFSQL_DELETE_PREFS_BY_GADGETID"));

                            if (bIsUserPreference)
                            {
                                // User preferences are deleted for the stored user. Gadget-wide
                                // rows use user ID 0, the same value the delete and add calls
                                // below pass when bIsUserPreference is false.
                                piDeleteAll.SetInt(nParam++, m_nUserID);
                            }
                            else piDeleteAll.SetInt(nParam++, 0);

                            piDeleteAll.SetInt(nParam++, m_nGadgetID);
                            // For container class 518 the container part of the key is 0 and 0, to
                            // match the 518 cache calls below, which take no container IDs.
                            // Example: user 7, gadget 42, class 512, object 200 and
                            // bIsUserPreference false give the parameters 0, 42, 512, 200.
                            if (518 == m_nPageContainerClassID)
                            {
                                piDeleteAll.SetInt(nParam++, 0);
                                piDeleteAll.SetInt(nParam++, 0);
                            }
                            else
                            {
                                piDeleteAll.SetInt(nParam++, m_nPageContainerClassID);
                                piDeleteAll.SetInt(nParam++, m_nPageContainerObjectID);
                            }
                            // Runs inside the transaction, so if a later add fails the bulk delete
                            // is undone with it.
                            piDeleteAll.Execute(kdbTrans);
                        }

                        //Make any changes to the preferences necessary within the transaction
                        for (int i = 0; i < listNames.GetSize(); i++)
                        {
                            // When no bulk delete ran, each listed name is deleted just before it
                            // is added. Names not in the array keep their stored values.
                            if (!bDeleteOldPrefs)
                            {
                                //Delete previous value of preference
                                if (518 == m_nPageContainerClassID)
                                {
                                    // In the 518 case the per-user gadget delete uses the stored
                                    // user ID whatever bIsUserPreference is.
                                    PrefsCache.INSTANCE.DeleteUserGadgetPref(m_nUserID, m_nGadgetID, (String)listNames.GetElement(i), m_InternalSession,
                                         kdbTrans);
                                }
                                else
                                {
                                    if (bIsUserPreference)
                                    {
                                        // Removes the current user's old value for this name in
                                        // this gadget and container, so the add below writes the
                                        // only row for it.
                                        PrefsCache.INSTANCE.DeletePref(m_nUserID, m_nGadgetID, m_nPageContainerClassID,
                                                                                       m_nPageContainerObjectID, (String)listNames.GetElement(i),
                                                                                       m_InternalSession, kdbTrans);
                                    }
                                    else
                                    {
                                        // Gadget-wide rows use user ID 0 here, matching the bulk
                                        // delete parameters and the add below.
                                        PrefsCache.INSTANCE.DeletePref(0, m_nGadgetID, m_nPageContainerClassID,
                                                                                    m_nPageContainerObjectID, (String)listNames.GetElement(i),
                                                                                    m_InternalSession, kdbTrans);
                                    }
                                }
                            }
                            // Each value is stored as its XPConvert text together with a type code
                            // that Global.GetVariantObjectType derives from the same value. In {1,
                            // "x"} the two values are therefore written with different codes. As
                            // with the delete, the 518 path uses the stored user ID whatever
                            // bIsUserPreference is.
                            if (518 == m_nPageContainerClassID)
                            {
                                //Insert new user preference
                                PrefsCache.INSTANCE.AddUserGadgetPref(m_nUserID, m_nGadgetID, (String)listNames.GetElement(i),
                                             XPConvert.ToString(listValues.GetElement(i)),
                                             Global.GetVariantObjectType(listValues.GetElement(i)),
                                             false, m_InternalSession, kdbTrans);
                            }
                            else
                            {
                                //Insert new preference
                                if (bIsUserPreference)
                                {
                                    PrefsCache.INSTANCE.AddPref(m_nUserID, m_nGadgetID, m_nPageContainerClassID,
                                                            m_nPageContainerObjectID, (String)listNames.GetElement(i),
                                                            XPConvert.ToString(listValues.GetElement(i)),
                                                            Global.GetVariantObjectType(listValues.GetElement(i)),
                                                            false, m_InternalSession, kdbTrans);
                                }
                                else
                                {
                                    PrefsCache.INSTANCE.AddPref(0, m_nGadgetID, m_nPageContainerClassID,
                                                                m_nPageContainerObjectID, (String)listNames.GetElement(i),
                                                                XPConvert.ToString(listValues.GetElement(i)),
                                                                Global.GetVariantObjectType(listValues.GetElement(i)),
                                                                false, m_InternalSession, kdbTrans);
                                }
                            }
                        }

                        // The commit is reached only if every delete and add above succeeded.
                        m_InternalSession.CommitTrans((IOKDBTransaction)kdbTrans);

                    }
                    catch (Exception e)
                    {
                        // Rolls back before logging and rethrowing. The outer catch then adds its
                        // own description, so one failure produces two warnings, both under the
                        // PTPage.AssignPreferencesEx label.
                        m_InternalSession.RollbackTrans((IOKDBTransaction)kdbTrans);
                        logger.Warn("Caught exception in PTPage.AssignPreferencesEx: "+ XPException.ExceptionToString(e));
                        throw com.dalrilia.openfoundation.util.XPException.GetInstance(e);
                    }
                }
            }
            catch (Exception e)
            {
                // The description records only bDeleteOldPrefs, not the array contents or the
                // scope flag.
                strError = Global.DescribeFuncForError(e, "PTPage.AssignPreferencesEx", "bDeleteOldPrefs", bDeleteOldPrefs);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        public virtual void AddSessionPreference(String strSessionPreference, String strValue)
        {
            try
            {
                // Session preferences skip PrefsCache and the lock and go straight to the session
                // info of the stored session. No user, gadget or container ID takes part.
                m_InternalSession.GetSessionInfo().AddSessionPreference(strSessionPreference, strValue);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.AddSessionPreference", "strSessionPreference", strSessionPreference);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        public virtual void RemoveSessionPreference(String strSessionPreference)
        {
            try
            {
                // Removes the name through the same session info object that AddSessionPreference
                // writes to.
                m_InternalSession.GetSessionInfo().RemoveSessionPreference(strSessionPreference);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.RemoveSessionPreference", "strSessionPreference", strSessionPreference);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        public virtual String[][] LookupSessionPreferences(String[] astrPreferenceNames)
        {
            try
            {
                // The lookup and the shape of its result are entirely up to the session info
                // object, and the answer is returned unchanged.
                return m_InternalSession.GetSessionInfo().LookupSessionPreferences(astrPreferenceNames);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupSessionPreferences", "astrPreferenceNames", astrPreferenceNames);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        public virtual String[][] LookupSessionPreference(String strSessionPreferenceName)
        {
            try
            {
                // Single-name form of the session lookup, also passed straight through.
                return m_InternalSession.GetSessionInfo().LookupSessionPreference(strSessionPreferenceName);
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.LookupSessionPreference", "strSessionPreferenceName", strSessionPreferenceName);
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */
        public virtual String GetLocalizedPortletName()
        {
            try
            {
                // Returns the name stored by the cache-site constructor, or null for an object
                // built with the other constructor.
                return m_strLocalizedPortletName;
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.GetPortletName");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * @deprecated As of release 6.1.
		 */
        public virtual int GetAlignment()
        {
            try
            {
                // Returns the alignment given to the cache-site constructor, or 0 for an object
                // built with the other constructor.
                return m_nAlignment;
            }
            catch (Exception e)
            {
                string strError = Global.DescribeFuncForError(e, "PTMyPortalGadgetInfo.GetAlignment");
                logger.Warn(e, strError);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strError, e);
            }
        }

        /**
		 * Throw an exception if called for a gadget that is not in a community page
		 *
		 * @deprecated As of release 6.1.
		 */

        private void CheckIsContainedByCommunity()
        {
            // Every community method calls this first. It tests only the container class held by
            // this object, not whether the container object exists. The value returned by
            // ThrowException is thrown here with the not-implemented code, and the calling
            // method's catch then logs and wraps it.
            if (512 != m_nPageContainerClassID)
            {
                throw ThrowException("Not implemented for pages not in communities.", -2147467263);
            }
        }
    }
}
