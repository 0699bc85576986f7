/*
 * Sends portlet migration calls to a remote service over SOAP. Each public method resets a shared
 * envelope through SetActionAndMethod, writes the portal and portlet UUIDs and the preference
 * arrays, invokes the web service at the given URL, and reads one string parameter from the reply.
 * The community variants add a community UUID and community preferences but use the same remote
 * method names. The Begin methods return the reply string, and the End methods read it and drop
 * it. Any failure is described with the call's arguments, logged as a warning and rethrown wrapped
 * in an XPException.
 */
namespace com.dalrilia.server.impl.migration
{
    using com.dalrilia.openkernel.http;
    using com.dalrilia.openlog;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.server.impl.soap;
    using System;

    /// <summary>
    /// Plain holder that copies its three constructor arguments into public fields; it has no
    /// behaviour of its own.
    /// </summary>
    internal class MigrationClassInfo
    {
        public int nClassID;
        public string strTagName;
        public bool bHasFolder;
        public MigrationClassInfo(int _nClassID, string _strTagName, bool _bHasFolder)
        {
            this.nClassID = _nClassID;
            this.strTagName = _strTagName;
            this.bHasFolder = _bHasFolder;
        }
    }

    /// <summary>
    /// Plain holder that pairs an integer ID with a column string, both set once by the
    /// constructor.
    /// </summary>
    internal class MigrationPropInfo
    {
        public int nPropID;
        public string strColumn;
        public MigrationPropInfo(int _nPropID, string _strColumn)
        {
            this.nPropID = _nPropID;
            this.strColumn = _strColumn;
        }
    }

    /// <summary>
    /// The HTTP session, web service, current action and envelope are all instance fields, so every
    /// call on one instance passes through the same objects and calls must not overlap.
    /// </summary>
    public class PTRemoteMigrationContext : com.dalrilia.server.IPTRemoteMigrationContext
    {
        private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.Migration, typeof(com.dalrilia.server.impl.migration.PTRemoteMigrationContext));

        public PTRemoteMigrationContext(com.dalrilia.server.IPTWebService ptWebService) {
            // The session is created once here and reused by every call, so all requests from one
            // context share it.
            this.m_pHttpSession = com.dalrilia.server.impl.core.InternalSession.GetHttpService().CreateHttpSession();
            // The interface is cast to the concrete PTWebService through object, so any other
            // implementation fails here with an InvalidCastException rather than later during
            // Invoke.
            this.m_ptWebService = (com.dalrilia.server.impl.webservice.PTWebService)(object)ptWebService;
            
            this.m_Envelope = (com.dalrilia.server.impl.soap.ISOAPEnvelope)new com.dalrilia.server.impl.soap.SOAPEnvelope();
            // The envelope is created once and cleared for every call, so one instance carries
            // one request at a time and is not meant for concurrent use.
            this.m_Envelope.SetRPCEncoded(3);
        }

        public virtual string BeginMigrationAtSource(string strURL, string strPortalUUID, string strPortletUUID, object[][] oaAdminSettings) {
            string[] strAttrNames;
            string[][] strAttrValues;
            string strErrorFuncDesc;
            try {
                // This must come first because it clears the envelope, and every parameter written
                // below depends on that cleared state.
                this.SetActionAndMethod("OnBeginMigrationAtSource");
                // The settings rows are written together with these two attribute names, name
                // first and then value, so each converted row must keep that order.
                strAttrNames = new string[] { "name", "value" };
                strAttrValues = com.dalrilia.server.impl.core.Global.ConvertObjectArrayToStringArray(oaAdminSettings);
                // Parameters are written in a fixed order: PortalUUID, PortletUUID, then
                // AdminPrefs.
                this.m_Envelope.WriteStringParameter("PortalUUID", strPortalUUID);
                this.m_Envelope.WriteStringParameter("PortletUUID", strPortletUUID);
                this.m_Envelope.WriteArrayOfStruct("AdminPrefs", "Pref", "PTPref", strAttrNames, strAttrValues);
                // The action set by SetActionAndMethod is sent with the request, and the reply is
                // restored into the same envelope, so the read below sees the response and not the
                // request.
                this.m_ptWebService.Invoke(this.m_Envelope, strURL, this.m_strAction, this.m_pHttpSession);
                // The return value is the single string found under the response element named
                // after the method plus "Response".
                return this.m_Envelope.ReadStringParameter("OnBeginMigrationAtSourceResponse");
            }
            catch (System.Exception ex) {
                // The settings arrays are logged only as "[NOT TRACED]", while the URL and UUIDs
                // are logged as passed.
                strErrorFuncDesc = com.dalrilia.server.impl.core.Global.DescribeFuncForError(ex, new object[] { "PTRemoteMigrationContext.BeginMigrationAtSource", "strURL", strURL, "strPortalUUID", strPortalUUID, "strPortletUUID", strPortletUUID, "oaAdminSettings", "[NOT TRACED]" });
                logger.Warn(ex, strErrorFuncDesc);
                // Callers always receive an XPException built from the description and the
                // original exception, never the original exception type.
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strErrorFuncDesc, ex);
            }
        }

        /// <summary>
        /// Same sequence as BeginMigrationAtSource, with the portlet data written as the last
        /// parameter. The response parameter is read, but its value is discarded because the method
        /// returns nothing.
        /// </summary>
        public virtual void EndMigrationAtDestination(string strURL, string strPortalUUID, string strPortletUUID, object[][] oaAdminSettings, string strData) {
            string[] strAttrNames;
            string[][] strAttrValues;
            string strErrorFuncDesc;
            try {
                this.SetActionAndMethod("OnEndMigrationAtDestination");
                strAttrNames = new string[] { "name", "value" };
                strAttrValues = com.dalrilia.server.impl.core.Global.ConvertObjectArrayToStringArray(oaAdminSettings);
                this.m_Envelope.WriteStringParameter("PortalUUID", strPortalUUID);
                this.m_Envelope.WriteStringParameter("PortletUUID", strPortletUUID);
                this.m_Envelope.WriteArrayOfStruct("AdminPrefs", "Pref", "PTPref", strAttrNames, strAttrValues);
                this.m_Envelope.WriteStringParameter("PortletData", strData);
                this.m_ptWebService.Invoke(this.m_Envelope, strURL, this.m_strAction, this.m_pHttpSession);
                this.m_Envelope.ReadStringParameter("OnEndMigrationAtDestinationResponse");
            }
            catch (System.Exception ex) {
                // Unlike the settings arrays, strData goes into the error description in full.
                strErrorFuncDesc = com.dalrilia.server.impl.core.Global.DescribeFuncForError(ex, new object[] { "PTRemoteMigrationContext.EndMigrationAtDestination", "strURL", strURL, "strPortalUUID", strPortalUUID, "strPortletUUID", strPortletUUID, "oaAdminSettings", "[NOT TRACED]", "strData", strData });
                logger.Warn(ex, strErrorFuncDesc);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strErrorFuncDesc, ex);
            }
        }

        public virtual string BeginMigrationAtSourceForCommunity(string strURL, string strPortalUUID, string strPortletUUID, string strCommunityUUID, object[][] oaAdminSettings, object[][] oaCommunitySettings) {
            string[] strAttrNames;
            string[][] strAttrValuesAdmin;
            string[][] strAttrValuesCommunity;
            string strErrorFuncDesc;
            try {
                // The community variant sends the same remote method name as the plain one and is
                // distinguished only by the extra CommunityUUID and CommunityPrefs parameters.
                this.SetActionAndMethod("OnBeginMigrationAtSource");
                strAttrNames = new string[] { "name", "value" };
                strAttrValuesAdmin = com.dalrilia.server.impl.core.Global.ConvertObjectArrayToStringArray(oaAdminSettings);
                // Both settings arrays are converted with the same helper and written with the
                // same name and value attribute names.
                strAttrValuesCommunity = com.dalrilia.server.impl.core.Global.ConvertObjectArrayToStringArray(oaCommunitySettings);
                this.m_Envelope.WriteStringParameter("PortalUUID", strPortalUUID);
                this.m_Envelope.WriteStringParameter("PortletUUID", strPortletUUID);
                this.m_Envelope.WriteArrayOfStruct("AdminPrefs", "Pref", "PTPref", strAttrNames, strAttrValuesAdmin);
                // The community parameters follow AdminPrefs, giving the order PortalUUID,
                // PortletUUID, AdminPrefs, CommunityUUID, CommunityPrefs.
                this.m_Envelope.WriteStringParameter("CommunityUUID", strCommunityUUID);
                this.m_Envelope.WriteArrayOfStruct("CommunityPrefs", "Pref", "PTPref", strAttrNames, strAttrValuesCommunity);
                this.m_ptWebService.Invoke(this.m_Envelope, strURL, this.m_strAction, this.m_pHttpSession);
                return this.m_Envelope.ReadStringParameter("OnBeginMigrationAtSourceResponse");
            }
            catch (System.Exception ex) {
                strErrorFuncDesc = com.dalrilia.server.impl.core.Global.DescribeFuncForError(ex, new object[] { "PTRemoteMigrationContext.BeginMigrationAtSourceForCommunity", "strURL", strURL, "strPortalUUID", strPortalUUID, "strPortletUUID", strPortletUUID, "strCommunityUUID", strCommunityUUID, "oaAdminSettings", "[NOT TRACED]", "oaCommunitySettings", "[NOT TRACED]" });
                logger.Warn(ex, strErrorFuncDesc);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strErrorFuncDesc, ex);
            }
        }

        public virtual void EndMigrationAtDestinationForCommunity(string strURL, string strPortalUUID, string strPortletUUID, string strCommunityUUID, object[][] oaAdminSettings, object[][] oaCommunitySettings, string strData) {
            string[] strAttrNames;
            string[][] strAttrValuesAdmin;
            string[][] strAttrValuesCommunity;
            string strErrorFuncDesc;
            try {
                // The remote method matches the one used by EndMigrationAtDestination. PortletData
                // is written last, after both preference arrays.
                this.SetActionAndMethod("OnEndMigrationAtDestination");
                strAttrNames = new string[] { "name", "value" };
                strAttrValuesAdmin = com.dalrilia.server.impl.core.Global.ConvertObjectArrayToStringArray(oaAdminSettings);
                strAttrValuesCommunity = com.dalrilia.server.impl.core.Global.ConvertObjectArrayToStringArray(oaCommunitySettings);
                this.m_Envelope.WriteStringParameter("PortalUUID", strPortalUUID);
                this.m_Envelope.WriteStringParameter("PortletUUID", strPortletUUID);
                this.m_Envelope.WriteArrayOfStruct("AdminPrefs", "Pref", "PTPref", strAttrNames, strAttrValuesAdmin);
                this.m_Envelope.WriteStringParameter("CommunityUUID", strCommunityUUID);
                this.m_Envelope.WriteArrayOfStruct("CommunityPrefs", "Pref", "PTPref", strAttrNames, strAttrValuesCommunity);
                this.m_Envelope.WriteStringParameter("PortletData", strData);
                this.m_ptWebService.Invoke(this.m_Envelope, strURL, this.m_strAction, this.m_pHttpSession);
                this.m_Envelope.ReadStringParameter("OnEndMigrationAtDestinationResponse");
            }
            catch (System.Exception ex) {
                // Both settings arrays are logged as "[NOT TRACED]", while strData is logged in
                // full.
                strErrorFuncDesc = com.dalrilia.server.impl.core.Global.DescribeFuncForError(ex, new object[] { "PTRemoteMigrationContext.EndMigrationAtDestinationForCommunity", "strURL", strURL, "strPortalUUID", strPortalUUID, "strPortletUUID", strPortletUUID, "strCommunityUUID", strCommunityUUID, "oaAdminSettings", "[NOT TRACED]", "oaCommunitySettings", "[NOT TRACED]", "strData", strData });
                logger.Warn(ex, strErrorFuncDesc);
                throw com.dalrilia.openfoundation.util.XPException.GetInstance(strErrorFuncDesc, ex);
            }
        }

        /// <summary>
        /// Builds the action from a fixed namespace prefix and the method name, for example
        /// "com.dalrilia.remote.services.migration.OnBeginMigrationAtSource".
        /// </summary>
        private void SetActionAndMethod(string strMethod) {
            string strAction = "com.dalrilia.remote.services.migration.";
            strAction += strMethod;
            // The action is kept in a field because Invoke reads it later. It keeps the last
            // method's value until the next call replaces it.
            this.m_strAction = strAction;

            // Invoke restores the reply into the envelope, which makes it read-only: each call
            // starts from a cleared one.
            this.m_Envelope.Clear();
            // The method is set after Clear, so the cleared envelope carries the new method name
            // for the parameters written next.
            this.m_Envelope.SetMethod(strMethod);
        }

        private com.dalrilia.openkernel.http.IOKHttpSession m_pHttpSession;
        private com.dalrilia.server.impl.webservice.PTWebService m_ptWebService;
        /// <summary>
        /// This stays null until the first SetActionAndMethod call. Every public method calls
        /// SetActionAndMethod before Invoke, so Invoke never receives null.
        /// </summary>
        private string m_strAction = null;
        private com.dalrilia.server.impl.soap.ISOAPEnvelope m_Envelope;
    }
}
