using System;

namespace com.dalrilia.server.impl.migration.providers
{
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;
	using InternalSession = com.dalrilia.server.impl.core.InternalSession;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
	using PTBase = com.dalrilia.server.impl.core.PTBase;
	using SOAPEnvelope = com.dalrilia.server.impl.soap.SOAPEnvelope;
	using ISOAPEnvelope = com.dalrilia.server.impl.soap.ISOAPEnvelope;
	using PTWebService = com.dalrilia.server.impl.webservice.PTWebService;
	using WebServiceConstants = com.dalrilia.server.impl.webservice.WebServiceConstants;
	using IOKHttpSession = com.dalrilia.openkernel.http.IOKHttpSession;
	using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;
	using XPAssert = com.dalrilia.openfoundation.util.XPAssert;
	using XPConvert = com.dalrilia.openfoundation.util.XPConvert;

	/// <summary> Encapsulation of interaction with Portal Server's deployment migration web service.
	/// 
	/// This object manages export/import of a package to be migrated.  Another portal running at a remote host
	/// acts as the migration server, and the Portal Migration tool acts as the client.  This class handles the
	/// communication between the two.
	/// </summary>
	public class MWSProvider : PTBase, IPTMigrationProvider
	{
		private void  InitBlock()
		{
			m_bMWSInitialized = false;
		}
		
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(MWSProvider));
		
		private const System.String MWS_NAMESPACE = "urn:dalrilia-com:MigrationProvider";
		
		// The namespace of the xui containing the above element types.
		private const System.String MWS_XUI_NAMESPACE_SCHEMA = "http://www.dalrilia.com/xmlschemas/api/MigrationWebServiceAPI.wsdl";
		
		private static readonly System.String MWS_ACTION_EXPORT = MWS_NAMESPACE + ".ExportPackage";
		private const System.String MWS_METHOD_EXPORT = "ExportPackage";
		private const System.String MWS_METHODARG_MIGRATIONINFO = "MigrationInfo";
		private const System.String MWS_METHODARG_CLASSIDS = "ClassIDs";
		private const System.String MWS_METHODARG_OBJECTIDS = "ObjectIDs";
		
		private static readonly System.String MWS_ACTION_IMPORT = MWS_NAMESPACE + ".ImportPackage";
		private const System.String MWS_METHOD_IMPORT = "ImportPackage";
		private const System.String MWS_METHODARG_PACKAGEDATA = "PackageData";
		
		// Define the return value of the SOAP call.  Used as a client to parse the result of the call.
		private const System.String MWS_EXPORT_RETURN_ARG = "exportPackageReturn";
		private const System.String MWS_IMPORT_RETURN_ARG = "importPackageReturn";
		
		private PTWebService webService;
		
		private int encoding;
		
		private System.String m_sMWSURL;
		
		private System.Boolean m_bMWSInitialized;
		
		public MWSProvider()
		{
			InitBlock();
		}
		
		
		/// <summary> Sets up the provider object to allow package migrations.
		/// This method must be called before any other operation is invoked.
		/// Opens the web service with the given ID and reads the migration service URL from it.
		/// 
		/// </summary>
		/// <param name="pSession">The session object being used for the migration interactions.
		/// </param>
		/// <param name="nWebServiceID">The ID of the web service describing the migration server.
		/// </param>
		public virtual void  Initialize(IPTSession pSession, int nWebServiceID)
		{
			XPAssert.AssertArgumentNotNull("MWSProvider was passed a null session", pSession);
			// A second call only logs a warning and keeps the web service and URL from the first
			// call; it never switches to a different web service ID.
			if (m_bMWSInitialized == true)
			{
				MWSProvider.logger.Warn("*** WARNING *** MWSProvider::Initialize - Initialize is called more than once.");
			}
			else
			{
				IPTSession sessTemp = pSession;
				
				// The web service is opened once here and reused by every later export and import
				// call.
				webService = (PTWebService) sessTemp.GetWebServices().Open(nWebServiceID, false);
				IXPPropertyBag propbag = webService.GetProviderInfo();
				// Encoding mode is chosen from the provider info: a stored value of 0 selects mode
				// 3, any other value selects mode 0. Both export and import pass this mode to the
				// envelope, so it holds for every call made through this provider.
				if (0 == propbag.ReadAsInt("PTC_HTTPSOAP_ENCODED"))
					encoding = 3;
				else
					encoding = 0;
				// Load the URL of the SOAP Server from PTProviderInfo
				m_sMWSURL = webService.GetAbsoluteURL("PTC_HTTPMWS_MWSURL");
				m_bMWSInitialized = true;
			}
		}
		/// <summary>
		/// Sends the migration info as an array of name/value pairs together with the class and
		/// object ID arrays, then returns the remote package string. A null return value is turned
		/// into an empty string.
		/// </summary>
		public virtual System.String ExportPackage(IXPPropertyBag _pbagMigrationInfo, System.Int32[] classIDs, System.Int32[] objectIDs)
		{
			XPAssert.AssertArgumentNotNull("MWSProvider was passed a null migration info property bag", _pbagMigrationInfo);
			// Export is refused until Initialize has succeeded, because the web service, encoding
			// and URL are all unset before then.
			if (false == m_bMWSInitialized)
			{
				throw ThrowException("MWSProvider::ExportPackage() - The Remote Migration Provider is not initialized yet, the provider must be initialized before ExportPackage() can be called.", -2147205117);
			}
			
			// Each call gets its own HTTP session, so no session state is carried between calls.
			IOKHttpSession session = InternalSession.GetHttpService().CreateHttpSession();
			
			var migrationProperties = _pbagMigrationInfo.GetEnumerator();
			// One two-slot row is made for each property, with the name in slot 0 and the value in
			// slot 1. A bag of 3 properties gives a 3x2 array. The enumeration must yield exactly
			// GetCount() names, or the rows will not match the properties.
			System.String[][] migrationInfo = new System.String[_pbagMigrationInfo.GetCount()][];
			int migrationCounter;
			for (migrationCounter = 0; migrationCounter < _pbagMigrationInfo.GetCount(); migrationCounter++)
			{
				migrationInfo[migrationCounter] = new System.String[2];
			}
			int migrationArrayCounter = 0;
			System.String migrationPropertyName, migrationPropertyValue;
			
			while (migrationProperties.MoveNext())
			{
				// Values are read back by name and converted to strings, so every property travels
				// as text whatever its stored type.
				migrationPropertyName = XPConvert.ToString(migrationProperties.GetCurrent());
				migrationPropertyValue = XPConvert.ToString(_pbagMigrationInfo.ReadAsObject(migrationPropertyName));
				
				migrationInfo[migrationArrayCounter][0] = migrationPropertyName;
				migrationInfo[migrationArrayCounter][1] = migrationPropertyValue;
				migrationArrayCounter++;
			}
			System.String strResult = "";
			ISOAPEnvelope soapEnv = new SOAPEnvelope();
			try
			{
				soapEnv.SetRPCEncoded(encoding); // use SOAP encoded data
				soapEnv.SetNamespace(MWS_NAMESPACE); //set Namespace
				soapEnv.SetMethod(MWS_METHOD_EXPORT);
				// The parameter order (migration info, class IDs, object IDs) builds the request
				// body; the remote ExportPackage method reads its arguments by these names.
				soapEnv.WriteArrayOfStruct(MWS_METHODARG_MIGRATIONINFO, "NamedValue", MWS_XUI_NAMESPACE_SCHEMA, WebServiceConstants.PT_SOAP_STRUCT_NAMEDVALUE, migrationInfo);
				soapEnv.WriteIntArrayParameter(MWS_METHODARG_CLASSIDS, classIDs);
				soapEnv.WriteIntArrayParameter(MWS_METHODARG_OBJECTIDS, objectIDs);

				// Invoke fills the same envelope with the response, which is why the return value
				// is read back from soapEnv afterwards.
				webService.Invoke(soapEnv, m_sMWSURL, MWS_ACTION_EXPORT, session);
				
				// Read the returned string value of the call.
				strResult = soapEnv.ReadStringParameter(MWS_EXPORT_RETURN_ARG);
				if (null == strResult)
					strResult = "";
			}
			catch (System.Exception xpe)
			{
				// Any failure while building, sending or reading the call is wrapped into one
				// exception carrying the same message and code, with the cause kept inside it.
				throw ThrowException(xpe, "MWSProvider::ExportPackage, MWS SOAP call failed.", -2147467259);
			}
			return strResult;
		}
		/// <summary>
		/// Sends the migration info and the package data to the remote ImportPackage method and
		/// returns the integer result it reports. Unlike export, no null handling is applied to the
		/// result.
		/// </summary>
		public virtual int ImportPackage(IXPPropertyBag pbagMigrationInfo, System.String strPackageData)
		{
			XPAssert.AssertArgumentNotNull("MWSProvider was passed a null migration info property bag", pbagMigrationInfo);
			if (false == m_bMWSInitialized)
			{
				throw ThrowException("MWSProvider::ImportPackage() - The Remote Migration Provider is not initialized yet, the provider must be initialized before ImportPackage() can be called.", -2147205117);
			}
			// A new HTTP session is created for each call, the same as in export.
			IOKHttpSession session = InternalSession.GetHttpService().CreateHttpSession();
			// Set up the actual import packages info here
			var migrationProperties = pbagMigrationInfo.GetEnumerator();
			System.String[][] migrationInfo = new System.String[pbagMigrationInfo.GetCount()][];
			int migrationCounter;
			for (migrationCounter = 0; migrationCounter < pbagMigrationInfo.GetCount(); migrationCounter++)
			{
				migrationInfo[migrationCounter] = new System.String[2];
			}
			int migrationArrayCounter = 0;
			System.String migrationPropertyName, migrationPropertyValue;
			
			while (migrationProperties.MoveNext())
			{
				migrationPropertyName = XPConvert.ToString(migrationProperties.GetCurrent());
				migrationPropertyValue = XPConvert.ToString(pbagMigrationInfo.ReadAsObject(migrationPropertyName));
				
				migrationInfo[migrationArrayCounter][0] = migrationPropertyName;
				migrationInfo[migrationArrayCounter][1] = migrationPropertyValue;
				migrationArrayCounter++;
			}
			
			System.Int32 iResult;
			
			ISOAPEnvelope soapEnv = new SOAPEnvelope();
			try
			{
				soapEnv.SetRPCEncoded(encoding); // use SOAP encoded data
				soapEnv.SetNamespace(MWS_NAMESPACE); //set Namespace
				soapEnv.SetMethod(MWS_METHOD_IMPORT);
				soapEnv.WriteArrayOfStruct(MWS_METHODARG_MIGRATIONINFO, "NamedValue", MWS_XUI_NAMESPACE_SCHEMA, WebServiceConstants.PT_SOAP_STRUCT_NAMEDVALUE, migrationInfo);
				soapEnv.WriteStringParameter(MWS_METHODARG_PACKAGEDATA, strPackageData);

				webService.Invoke(soapEnv, m_sMWSURL, MWS_ACTION_IMPORT, session);
				// Read the returned integer value of the call.
				iResult = soapEnv.ReadIntegerParameter(MWS_IMPORT_RETURN_ARG);
			}
			catch (System.Exception xpe)
			{
				// Failures are wrapped just as in export, so callers cannot tell a transport error
				// from a bad response.
				throw ThrowException(xpe, "MWSProvider::ImportPackage, MWS SOAP call failed.", -2147467259);
			}
			return iResult;
		}
	}
}
