/*
 * Answers queries about a fixed, built-in set of data source providers, and about document type
 * map sections through the owning session's database connection. Provider data lives in code
 * rather than in storage: GetProviderInfo, GetRegisteredProviders and
 * GetRegisteredCrawlingProviders all route to InternalGetProviderInfo, which fills a
 * field-by-record array for the matching provider IDs. GetCommonFields builds its per-provider
 * field lists the same way. Register and UnRegister always fail, so the set cannot change at run
 * time. Each public method catches any exception, logs it as a warning with the method name and
 * argument, and rethrows it wrapped in an XPException.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory.providers
{
	public class PTDataSourceProviderRegistry : IPTDataSourceProviderRegistry
	{
		////////////////////////////////////////////////
		private const String CLSID_PROVIDER_SOAP = "{E9C41937-42FB-41DC-B6C6-59A118F8E9CA}";
		private const String CLSID_PROVIDER_WEB = "{C0DD5910-8ADA-11D2-A0C6-0060979C42D8}"; 
		/// <summary>
		/// Recognised by InternalGetProviderInfo only when this exact ID is requested,
		/// case-insensitively. It is never included in the list returned for a null ID, and
		/// GetCommonFields gives it no fields.
		/// </summary>
		private const String CLSID_PROVIDER_DUMMY = "{DUMMY}";

		/// <summary>
		/// Set once by the constructor and used only by the two document type map methods, which
		/// refuse to run while it is null; every other method works without it.
		/// </summary>
		private InternalSession m_InternalSession = null;
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTDataSourceProviderRegistry));

		//////////////////////////////////////////////////////////////////////
		// Purpose:		Creates an instance of a PTDataSourceProviderRegistry	
		//
		// Inputs:		InternalSession internalSession - the owning session
		//
		// Outputs:		None
		//
		// Returns:		PTDataSourceProviderRegistry 
		//
		public PTDataSourceProviderRegistry(InternalSession internalSession) 
		{
			// A null session is accepted here; the failure appears later as the not-initialized
			// error from the document type map methods.
			m_InternalSession = internalSession;
		}

		//////////////////////////////////////////////////////////////////////
		// Purpose:		Registers a data source provider with the system
		//
		// Inputs:		IPTDataSourceProvider pDataSourceProvider - a data source provider object
		//
		// Outputs:		None
		//
		// Returns:		Nothing 
		//
		public virtual void Register( IPTDataSourceProvider pDataSourceProvider ) 
		{
			try {
				// Throwing inside the try sends the not-implemented exception through the same
				// catch as every other method. Callers therefore always receive it logged and
				// wrapped in an XPException rather than raw.
				throw new XPNotImplementedException( "PTDataSourceProviderRegistry is read-only, new providers cannot be registered." );
			}
			catch ( Exception e ) {
				String description = Global.DescribeFuncForError( e,
					"PTDataSourceProviderRegistry.Register",
					"pDataSourceProvider",
					pDataSourceProvider );

                logger.Warn(e, description);
				throw XPException.GetInstance( description, e );
			}
		}	// end Register()

		//////////////////////////////////////////////////////////////////////
		// Purpose:		Unregisters a data source provider with the system
		//
		// Inputs:		String bstrDataSourceProviderCLSID - data source provider class id
		//
		// Outputs:		None
		//
		// Returns:		Nothing 
		//
		public virtual void UnRegister( String bstrDataSourceProviderCLSID ) 
		{
			try {
				// Same pattern as Register: the call fails for any ID, including null, after a
				// warning is logged.
				throw new XPNotImplementedException( "PTDataSourceProviderRegistry is read-only, providers cannot be unregistered." );
			}
			catch ( Exception e ) {
				String description = Global.DescribeFuncForError( e,
					"PTDataSourceProviderRegistry.UnRegister",
					"bstrDataSourceProviderCLSID",
					bstrDataSourceProviderCLSID );

                logger.Warn(e, description);
				throw XPException.GetInstance( description, e );
			}
		}

		//////////////////////////////////////////////////////////////////////
		// Purpose:		Retrieves an array of strings which each contain the fields supported
		//				by a data source provider. 
		//
		// Inputs:		String bstrDataSourceProviderCLSID - data source provider class id
		//
		// Outputs:		None
		//
		// Returns:		IPTQueryResult 
		//
		public virtual IPTQueryResult GetCommonFields( String bstrDataSourceProviderCLSID ) 
		{
			try {
				// Each entry in colTypes describes the array at the same index in commonFields, so
				// commonFields always has exactly two outer arrays. The first holds field names
				// and the second their descriptions, with one inner slot per field.
				int [] colTypes = new int[]
				{
					268435456,						// Field Name
					536870912,						// Description
				};

				object[][] commonFields = null;

				// IDs match case-insensitively, so a lower-case form of the SOAP ID also selects
				// this list. For SOAP the second array repeats the names, so each field's
				// description equals its name.
				if ( XPStringUtility.EqualsIgnoreCase( bstrDataSourceProviderCLSID, PTDataSourceProviderRegistry.CLSID_PROVIDER_SOAP ) ) {
					commonFields = new object[2][]
						{
							new object[] { "Name",
								"Description",
								"File Name",
								"Content Type",
								"URL",
								"Image UUID",
							},
							new object[] { "Name",
								"Description",
								"File Name",
								"Content Type",
								"URL",
								"Image UUID",
							},
						};
				}
				else if ( XPStringUtility.EqualsIgnoreCase( bstrDataSourceProviderCLSID, PTDataSourceProviderRegistry.CLSID_PROVIDER_WEB ) ) {
					// The web list gives eight records, and field k's description sits at index k
					// of the second array; for example, index 2 pairs Content Type with the MIME
					// type text.
					commonFields = new object[2][]
						{
							new object[] { "Content Description",
								"Content Transfer Encoding",
								"Content Type",
								"Expires",
								"Frameset URL",
								"Language",
								"Last Modified",
								"URL",
							},
							new object[] { "A description of the document.",
								"Encodings (such as TAR or GZIP) applied to the document.",
								"The MIME type of the document.",
								"The Datetime and time after which the document is considered stale",
								"The URL of the Frameset containing this document as a Frame",
								"The natural language(s) of the intended audience for the document",
								"The Datetime and time at which the document was last modified",
								"The Uniform Resource Locator of the document",
							},
						};
				}
				
				// Any other ID, including null or the dummy ID, reaches here with nothing
				// assigned. It gets two empty arrays, so the result has zero records instead of
				// failing.
				if ( null == commonFields ) {
					commonFields = new object[2][];	// two rows

					for ( int i = 0; i < 2; i++ ) {
						commonFields[i] = new object[0];	// both empty
					}
				}

				return new PTQueryResult( colTypes, commonFields );
			}
			catch ( Exception e ) {
				String description = Global.DescribeFuncForError( e,
					"PTDataSourceProviderRegistry.GetCommonFields",
					"bstrDataSourceProviderCLSID",
					bstrDataSourceProviderCLSID );

                logger.Warn(e, description);
				throw XPException.GetInstance( description, e );
			}
		}

		//////////////////////////////////////////////////////////////////////
		// Purpose:		Retrieves an array of strings which each contain the information
		//				about a given data source provider.  If bstrDataSourceProviderCLSID is null,
		//				returns a list of all registered providers.
		//
		//		wcsDataSourceProviderCLSID
		//		wcsName
		//		wcsDescription
		//		wcsDataSourceProviderClassID
		//		wcsTypeID
		//		wcsIconURL
		//		lIsVisible
		//		lTemplateSupported
		//
		// Inputs:		String bstrDataSourceProviderCLSID - data source provider class id
		//
		// Outputs:		None
		//
		// Returns:		IPTQueryResult 
		//
		private IPTQueryResult InternalGetProviderInfo( String bstrDataSourceProviderCLSID ) 
		{
			// The eight type codes pair by position with the eight outer arrays below. Each outer
			// array is one field, and each inner index is one provider record.
			int [] colTypes = new int[]
			{
				1048576,		// wcsDataSourceProviderCLSID
				2097152,		// wcsName
				4194304,		// wcsDescription
				8388608,		// wcsDataSourceProviderClassID
				16777216,		// wcsTypeID
				67108864,		// wcsIconURL
				33554432,		// lIsVisible
				134217728,		// lTemplateSupported
			};

			object[][] dataSourceProviderInfo = null;

			// A null ID means list all, so two record slots are made, one each for SOAP and WEB.
			// Any specific ID gets one slot, which the matching branch below fills at index 0.
			if ( null == bstrDataSourceProviderCLSID ) {
				dataSourceProviderInfo = new object[8][];	// 8 rows

				for ( int i = 0; i < 8; i++ ) {
					dataSourceProviderInfo[i] = new object[2];	// 2 for SOAP and WEB currently
				}
			}
			else {
				dataSourceProviderInfo = new object[8][];	// 8 rows

				for ( int i = 0; i < 8; i++ ) {
					dataSourceProviderInfo[i] = new object[1];	// 1
				}
			}

			// colIndex is the next free record slot; each branch that runs writes into that slot
			// and then advances it. For a null ID, SOAP lands at index 0 and WEB at index 1; for
			// the WEB ID alone, the SOAP branch is skipped and WEB lands at index 0.
			int colIndex = 0;

			if ( null == bstrDataSourceProviderCLSID ||
					XPStringUtility.EqualsIgnoreCase( bstrDataSourceProviderCLSID, PTDataSourceProviderRegistry.CLSID_PROVIDER_SOAP ) ) {
				// The provider ID is written to fields 0, 3 and 4, so the ID, class ID and type ID
				// are all the same string for SOAP.
				dataSourceProviderInfo[0][colIndex] = PTDataSourceProviderRegistry.CLSID_PROVIDER_SOAP;
				dataSourceProviderInfo[1][colIndex] = "SOAP Accessor";
				dataSourceProviderInfo[2][colIndex] = "Uses SOAP over HTTP to import documents from a remote Accessor";
				dataSourceProviderInfo[3][colIndex] = PTDataSourceProviderRegistry.CLSID_PROVIDER_SOAP;
				dataSourceProviderInfo[4][colIndex] = PTDataSourceProviderRegistry.CLSID_PROVIDER_SOAP;
				dataSourceProviderInfo[5][colIndex] = "soapopen.asp";
				dataSourceProviderInfo[6][colIndex] = "1";		// visible
				dataSourceProviderInfo[7][colIndex] = "3";		// template supported.  3 is a bitmask for both hardcoded and ptstml
				colIndex++;
			}

			if ( null == bstrDataSourceProviderCLSID ||
					XPStringUtility.EqualsIgnoreCase( bstrDataSourceProviderCLSID, PTDataSourceProviderRegistry.CLSID_PROVIDER_WEB ) ) {
				dataSourceProviderInfo[0][colIndex] = PTDataSourceProviderRegistry.CLSID_PROVIDER_WEB;
				dataSourceProviderInfo[1][colIndex] = "Web";
				dataSourceProviderInfo[2][colIndex] = "The Web Provider provides access to documents available on " +
					" the World Wide Web.";
				dataSourceProviderInfo[3][colIndex] = PTDataSourceProviderRegistry.CLSID_PROVIDER_WEB;
				dataSourceProviderInfo[4][colIndex] = PTDataSourceProviderRegistry.CLSID_PROVIDER_WEB;
				dataSourceProviderInfo[5][colIndex] = "WebOpen.asp";
				dataSourceProviderInfo[6][colIndex] = "1";	// visible
				dataSourceProviderInfo[7][colIndex] = "0";	// template not supported.  0 is a bitmask
				colIndex++;
			}

			// The null check keeps the dummy provider out of the full list. Requesting it by ID
			// gives a single record whose type ID is NONE and whose visible flag is 0.
			if ( null != bstrDataSourceProviderCLSID &&
					XPStringUtility.EqualsIgnoreCase( bstrDataSourceProviderCLSID, PTDataSourceProviderRegistry.CLSID_PROVIDER_DUMMY ) ) {
				dataSourceProviderInfo[0][colIndex] = PTDataSourceProviderRegistry.CLSID_PROVIDER_DUMMY;
				dataSourceProviderInfo[1][colIndex] = "Dummy";
				dataSourceProviderInfo[2][colIndex] = "The Dummy Provider is a temporary hack.";
				dataSourceProviderInfo[3][colIndex] = PTDataSourceProviderRegistry.CLSID_PROVIDER_DUMMY;
				dataSourceProviderInfo[4][colIndex] = "NONE";
				dataSourceProviderInfo[5][colIndex] = "DummyOpen.asp";
				dataSourceProviderInfo[6][colIndex] = "0";	// not visible
				dataSourceProviderInfo[7][colIndex] = "0";	// template not supported.  0 is a bitmask
				colIndex++;
			}

			if ( null == dataSourceProviderInfo ) {
				throw PTBase.ThrowExceptionStatic( "The Data Source Provider specified does not exist in the system.", -2147205120 );
			}

			return new PTQueryResult( colTypes, dataSourceProviderInfo );
		}	// end InternalGetProviderInfo()

		/// <summary>
		/// The public lookup for one provider; passing null gives the same two-record list as
		/// GetRegisteredProviders.
		/// </summary>
		public virtual IPTQueryResult GetProviderInfo( String bstrDataSourceProviderCLSID ) 
		{
			try {
				return InternalGetProviderInfo( bstrDataSourceProviderCLSID );
			}
			catch ( Exception e ) {
				String description = Global.DescribeFuncForError( e,
					"PTDataSourceProviderRegistry.GetProviderInfo",
					"bstrDataSourceProviderCLSID",
					bstrDataSourceProviderCLSID );

                logger.Warn(e, description);
				throw XPException.GetInstance( description, e );
			}
		}	// end GetProviderInfo()

		public virtual IPTQueryResult GetRegisteredProviders() 
		{
			try {
				return InternalGetProviderInfo( null );
			}
			catch ( Exception e ) {
				String description = Global.DescribeFuncForError( e,
					"PTDataSourceProviderRegistry.GetRegisteredProviders" );

                logger.Warn(e, description);
				throw XPException.GetInstance( description, e );
			}
		}	// end GetRegisteredProviders()

		/// <summary>
		/// Returns exactly the same list as GetRegisteredProviders; no crawling-specific filtering
		/// is applied here.
		/// </summary>
		public virtual IPTQueryResult GetRegisteredCrawlingProviders() 
		{
			try {
				return InternalGetProviderInfo( null );
			}
			catch ( Exception e ) {
				String description = Global.DescribeFuncForError( e,
					"PTDataSourceProviderRegistry.GetRegisteredCrawlingProviders" );

				logger.Warn(e, description);
				throw XPException.GetInstance( description, e );
			}
		}	// end GetRegisteredCrawlingProviders()

		//////////////////////////////////////////////////////////////////////
		// Purpose:		Retrieves the suggested identifiers of a document type map section
		//
		// Inputs:		int lSectionID - the section id
		//
		// Outputs:		None
		//
		// Returns:		object[][] 
		//
		public virtual object[][] GetDocumentTypeMapSuggestedIdentifiers( int lSectionID ) 
		{
			try {
				 // Without a session there is no connection to run the query on, so the call fails
				 // with the not-initialized error code before any database work.
				 if (m_InternalSession == null) 
				{
					 throw PTBase.ThrowExceptionStatic("Error in CPTDataSourceProviderRegistry::get_DocumentTypeMapSuggestedIdentifiers, we have not been initialized yet, returning PT_E_NOTINITIALIZED",-2147205117) ;
				}
				// The SQL text is looked up by key rather than written here. Its single parameter,
				// at position 0, is bound to the section ID before the cursor is opened.
				String sQuery = DirPkgSQL.GetQuery("QUERY_SUGGESTED_IDENTIFIERS");
				IOKDBCursor pCursor = m_InternalSession.CreateCursor(sQuery);

				// set input parameters
				pCursor.SetInt( 0, lSectionID );

				// Execute the query
				IOKDBResultSet pRS = pCursor.Open(-1);

				// Unlike GetDocumentTypeMapSections, this method returns the converted arrays
				// directly without column type codes, so callers get a bare object[][].
				object [][] returnRS = Global.InvertToPortalResultSet(pRS);

			    return returnRS; 		
			}
			catch ( Exception e ) {
				String description = Global.DescribeFuncForError( e,
					"PTDataSourceProviderRegistry.GetDocumentTypeMapSuggestedIdentifiers",
					"lSectionID",
					lSectionID );

				logger.Warn(e, description);
				throw XPException.GetInstance( description, e );
			}
		}	// end GetDocumentTypeMapSuggestedIdentifiers()

		//////////////////////////////////////////////////////////////////////
		// Purpose:		Retrieves the document type map sections
		//
		// Inputs:		None
		//
		// Outputs:		None
		//
		// Returns:		IPTQueryResult 
		//
		public virtual IPTQueryResult GetDocumentTypeMapSections() 
		{
			try {
				if ( null == m_InternalSession ) {
					throw PTBase.ThrowExceptionStatic( "Error in CPTDataSourceProviderRegistry::get_DocumentTypeMapSections, we have not been initialized yet, returning PT_E_NOTINITIALIZED", -2147205117 );
				}

				// This query takes no parameters, so the cursor is opened straight after creation.
				String sQuery = DirPkgSQL.GetQuery("QUERY_SECTIONS");
				IOKDBCursor pCursor = m_InternalSession.CreateCursor(sQuery);

				IOKDBResultSet pRS = pCursor.Open(-1);

				object [][] returnRS = Global.InvertToPortalResultSet(pRS);

				// These five codes are paired by position with the converted query result when
				// PTQueryResult is built, so their order follows the order of the arrays
				// InvertToPortalResultSet produces.
				int [] colTypes = new int[]
								  {
									  65536,
									  131072,
									  262144,
									  524288,
									  1048576,
								  };

				return new PTQueryResult( colTypes, returnRS );
			}
			catch ( Exception e ) {
				String description = Global.DescribeFuncForError( e,
							"PTDataSourceProviderRegistry.GetDocumentTypeMapSections" );

				logger.Warn(e, description );
				throw XPException.GetInstance( description, e );
			}
		}	// end GetDocumentTypeMapSections()
	}
}
