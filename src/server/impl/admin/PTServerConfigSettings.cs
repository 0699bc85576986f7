/*
 * Reads and writes server configuration parameters held by the session. Every read goes through
 * GetSettingAsObject, and the typed getters convert the returned object through Global helpers.
 * Each typed SetSetting overload boxes its value and delegates to the object overload, which
 * checks the caller's rights, rejects null and stores the value's string form. Every public method
 * catches, logs a warning and rethrows an XPException, so a failure raised in an inner call is
 * wrapped again at each layer it passes through; for example, SetSetting(int, int) wraps the
 * exception already thrown by SetSetting(int, object).
 */
namespace com.dalrilia.server.impl.admin {
    using System;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.server.impl.users;
    using com.dalrilia.openlog;

    public class PTServerConfigSettings : PTBase, IPTServerConfigSettings {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(PTServerConfigSettings));

        /// <summary>
        /// Session supplied at construction; all reads, writes and rights checks go through it.
        /// </summary>
        private InternalSession m_InternalSession;
        public PTServerConfigSettings(InternalSession session) {
            this.m_InternalSession = session;
        }

        /// <summary>
        /// Every typed getter and both GetSettings overloads call this method, so a lookup failure
        /// surfaces wrapped twice: once here and once in the caller's catch.
        /// </summary>
        public virtual object GetSettingAsObject(int lSettingID)
        {
            try
            {
                object result = m_InternalSession.GetServerConfigParameter(lSettingID);
                return result;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.GetSettingAsObject", "lSettingID", lSettingID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual string GetSettingAsString(int lSettingID)
        {
            try
            {
                object vSetting = GetSettingAsObject(lSettingID);
                return Global.GetAPIMethodValueAsString(vSetting);
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.GetSettingAsString", "lSettingID", lSettingID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        /// <summary>
        /// Returns one two-element row per requested ID, shaped [ID, value] and kept in request
        /// order; for example, {7, 9} gives {{7, v7}, {9, v9}}. Duplicate IDs give duplicate rows,
        /// an empty array gives an empty result, and a single failed lookup fails the whole call
        /// with no partial result.
        /// </summary>
        public virtual object[][] GetSettings(int[] arSettingIDs)
        {
            try
            {
                object[][] result = null;

                // A null array is reported as an invalid argument instead of producing a null
                // result.
                if (null != arSettingIDs)
                {
                    result = new object[arSettingIDs.Length][];
                    // All rows are allocated before any lookup, so the indexing in the second loop
                    // always has a row to fill.
                    for (int j = 0; j < arSettingIDs.Length; j++)
                    {
                        result[j] = new object[2];
                    }

                    for (int i = 0; i < arSettingIDs.Length; i++)
                    {
                        int settingID = arSettingIDs[i];
                        Object vSetting = GetSettingAsObject(settingID);

                        result[i][0] = settingID;
                        result[i][1] = vSetting;
                    }
                }
                else
                {
                    ThrowException("Empty Settings List", PT_RESULTCODES.PT_E_INVALIDARG);
                }

                return result;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.GetSettings", "arSettingIDs",
                        arSettingIDs);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual void SetSetting(int lSettingID, int intValue)
        {
            try
            {
                // Boxing selects the object overload, where the rights check and the null check
                // happen; the string, XPDateTime and double overloads rely on the same path.
                Object vValue = intValue;
                SetSetting(lSettingID, vValue);
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.SetSetting", "lSettingID", lSettingID,
                        "intValue", intValue);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual void SetSetting(int lSettingID, string strValue)
        {
            try
            {
                Object vValue = strValue;
                SetSetting(lSettingID, vValue);
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.SetSetting", "lSettingID", lSettingID,
                        "strValue", strValue);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual void SetSetting(int lSettingID, object vValue)
        {
            try {
                // Group membership (group ID 1, which the error messages call Administrators) is
                // evaluated for every setting before the switch, including settings that can also
                // be allowed through an activity right.
                bool bIsUserAdmin = PTUser.IsUserInGroupHierarchical(m_InternalSession,
                    m_InternalSession.GetSessionInfo().GetCurrentUserID(), 1);

                // Check if user has proper rights before setting the value
                switch (lSettingID)
                {
                    // Settings 30, 31 and 72 also accept a caller who is not in the group but
                    // holds activity right 42; every other setting ID requires membership.
                    case 30:
                    case 31:
                    case 72:
                        if (!bIsUserAdmin && !m_InternalSession.GetSessionInfo().CheckForActivityRight(42))
                        {
                            this.ThrowException("Error in CPTServerConfigSettings::SetSetting. You must be a member of the " +
                                       "Administrators group or have the PT_ACTIVITY_RIGHT_ACCESS_SEARCH_SERVER_TUNING " +
                                       "activity right to set setting " +
                                       XPConvert.ToString(lSettingID) + ".", -2147024891);
                        }
                        break;

                    default:
                        if (!bIsUserAdmin)
                        {
                            this.ThrowException("Error in CPTServerConfigSettings::SetSetting. You must be a member of the Administrators " +
                                       "group to set setting " +
                                       XPConvert.ToString(lSettingID) + ".", -2147024891);
                        }
                        break;
                }

                // The null check comes after the rights check, so a caller without rights who
                // passes null gets the rights error first.
                if (null == vValue)
                {
                    this.ThrowException("Value is NULL", PT_RESULTCODES.PT_E_INVALIDARG);
                }

                // Whatever type was passed in, only its XPConvert string form is stored; for
                // example, the int 10 is stored as "10".
                m_InternalSession.SetServerConfigParameter(lSettingID, XPConvert.ToString(vValue));
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.SetSetting", "lSettingID", lSettingID,
                        "vValue", vValue);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual int GetSettingAsInt(int lSettingID)
        {
            try
            {
                object vSetting = GetSettingAsObject(lSettingID);
                // Conversion to int is left to the Global helper, applied to whatever object the
                // session returned.
                return Global.GetAPIMethodValueAsInt(vSetting);
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.GetSettingAsInt", "lSettingID", lSettingID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual XPDateTime GetSettingAsXPDateTime(int lSettingID)
        {
            try
            {
                object vSetting = GetSettingAsObject(lSettingID);
                return Global.GetAPIMethodValueAsXPDateTime(vSetting);
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.GetSettingAsXPDateTime", "lSettingID", 
                        lSettingID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual void SetSetting(int lSettingID, XPDateTime dateValue)
        {
            try
            {
                object vValue = dateValue;
                SetSetting(lSettingID, vValue);
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.SetSetting", "lSettingID", lSettingID,
                        "dateValue", dateValue);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual object[][] GetSettings(int lSettingID)
        {
            try
            {
                // The single ID is wrapped in a one-element array, so the result has exactly one
                // [ID, value] row.
                int[] arSettingIDs = { lSettingID };
                return GetSettings(arSettingIDs);
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.GetSettings", 
                        "lSettingID", lSettingID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual void SetSetting(int lSettingID, double doubleValue)
        {
            try {
                // Boxing the double routes it through the same rights and null checks in the
                // object overload.
                object vValue = doubleValue;
                SetSetting(lSettingID, vValue);
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.SetSetting", "lSettingID", lSettingID,
                        "doubleValue", doubleValue);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public virtual double GetSettingAsDouble(int lSettingID)
        {
            try
            {
                object vSetting = GetSettingAsObject(lSettingID);
                return Global.GetAPIMethodValueAsDouble(vSetting);
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError(e, "PTServerConfigSettings.GetSettingAsDouble", 
                        "lSettingID", lSettingID);
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }
    }
}
