using System;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory.providers;
using com.dalrilia.server.marshalers;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.directory.providers
{
	/// <summary>
	/// Stub provider for tests: most members return fixed values; the card name comes from the
	/// document location kept by AttachToDocument, the file extension and index file from the
	/// repository bag kept by Initialize.
	/// </summary>
	public class DummyProvider : PTBase, IPTDataSourceProvider
	{
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof (DummyProvider));
		public const string PT_PROPBAG_DUMMY_BREADTH_CONTAINERS = "PTC_DUMMY_CONTAINERS";
		public const string PT_PROPBAG_DUMMY_BREADTH_DOCS = "PTC_DUMMY_DOCS";
		public const string PT_PROPBAG_DUMMY_INDEX_FILE = "PTC_INDEX_FILE";
		public const string PT_PROPBAG_DUMMY_INDEX_EXTENSION = "PTC_INDEX_EXTENSION";
		public const string IDS_DUMMY_FIELD_NAME_1 = "Dummy Field Name 1";
		public const string IDS_DUMMY_FIELD_NAME_2 = "Dummy Field Name 2";
		public const string IDS_DUMMY_FIELD_DESC_1 = "Dummy Field Desc 1";
		public const string IDS_DUMMY_FIELD_DESC_2 = "Dummy Field Desc 2";
		public const string IDS_DOCTYPEMAP_SECTION_DUMMY_NAME = "File";
		public const string IDS_DOCTYPEMAP_SECTION_DUMMY_DESC = "The File section is used to map documents by File Extension or Name.";
		protected bool m_bInitialized, m_bAttached;
		protected IPTSession m_spSession;
		protected IXPPropertyBag m_spIPBagRepository;
		protected IXPPropertyBag m_spIPBagDocumentLocation;
		public DummyProvider()
		{
			m_bInitialized = false;
			m_bAttached = false;
			m_spSession = null;
		}
		/**
		 * Initializes a data source provider object.
		 */
		public virtual void Initialize(IXPPropertyBag pBagRepositoryInfo, 
			IPTSession Session, int lWebServiceID)
		{
			try 
			{
				// Keeps the bag by reference; GetSuggestedCardName, GetFileExtension and
				// WriteIndexingFile read it later, so they require Initialize to have run first.
				m_spIPBagRepository = pBagRepositoryInfo;
			} 
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.Initialize", 
					"pBagRepositoryInfo", pBagRepositoryInfo, "Session", Session, 
					"lWebServiceID", lWebServiceID);
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
		 * Attaches to a document, doing any necessary initialization.
		 */
		public virtual void AttachToDocument(IXPPropertyBag pBagDocumentLocation, String AccessorID)
		{
			// Attaching only keeps the document location, whose PTC_UNIQUE names the card.
			try 
			{
				m_spIPBagDocumentLocation = pBagDocumentLocation;
			} 
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.AttachToDocument", 
					"pBagDocumentLocation", pBagDocumentLocation, "AccessorID", AccessorID);
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

        /**
         * Returns a description for a datasource
         * @return         The dummy description string
         * @param          pbagConfigurationInfo
         */
        public virtual String SpecificDataSourceDescription(IXPPropertyBag pbagConfigurationInfo)
        {
            try 
            {
                // A null bag is rejected even though the description returned does not depend on
                // it, so callers still get the argument check.
                XPAssert.AssertArgumentNotNull("Error: Null parameter!", pbagConfigurationInfo);
                String sdesc = "Dummy description of data source";
                return sdesc;
            }
            catch (Exception e)
            {
                string exstr = Global.DescribeFuncForError(e, "DummyProvider.SpecificDataSourceDescription", 
                    "pbagConfigurationInfo", pbagConfigurationInfo);
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
            }
        }

		/**
		 * Retrieves the list of fields that this provider supports.
		 */
		public virtual object[][] GetFields()
		{
			try
			{
				// Two rows of one column: row 0 holds the field name and row 1 its value, so
				// dd[0][0] and dd[1][0] describe one field.
				object[][] dd = new Object[2][];
				for(int i = 0; i < 2; i++)
					dd[i] = new object[1];
				dd[0][0] = "Dummy Field Name";
				dd[1][0] = "Dummy Field Value";

				return dd;
			}
			catch(Exception e)
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetFields");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
		 * Retrieves the document's suggested card name.
		 */
		public virtual string GetSuggestedCardName()
		{
			try
			{
				// Reads "PTC_UNIQUE" from the document location; a null bag here means
				// AttachToDocument was not called and ends up as an XPException.
				string uiName = (string)m_spIPBagDocumentLocation.ReadAsString("PTC_UNIQUE");
				return uiName;
			}
			catch(Exception e)
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetSuggestedCardName");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
		* Retrieves the document summary.
		*/
		public virtual string DocumentSummary()
		{
			try
			{
				string uiSummary = "Dummy Document Summary"; 
				return uiSummary;
			}
			catch(Exception e)
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.DocumentSummary");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
		 * Retrieves the document signature.
		 */
		public virtual string GetDocumentSignature()
		{
			try
			{
				string uiSignature = "Dummy Document Signature";
				return uiSignature;
			}
			catch(Exception e)
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetDocumentSignature");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

        /**
         * Returns the UUID of the document image.
         */
		public virtual string GetDocumentImageUUID()
		{
            try
            {
                string sImageUUID = "{47C7EA11-7B19-11D2-88CB-006008168DE5}";
                return sImageUUID;
            }
            catch(Exception e)
            {
                string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetDocumentImageUUID");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
            }
		}

		/**
		* This method retrieves the File Extension that this provider watches.
        */
		public virtual string GetFileExtension()
		{
			try 
			{
				// Extension comes from the PTC_INDEX_EXTENSION property of the repository bag set
				// in Initialize.
				string sFileExtension = (string)m_spIPBagRepository.ReadAsString(PT_PROPBAG_DUMMY_INDEX_EXTENSION);
				return sFileExtension;
			}
			catch(Exception e) 
			{
                string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetFileExtension");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

        /**
        * This method takes care of writing the indexing file.
        */
		public virtual void WriteIndexingFile(string FullFilePath)
		{
			try 
			{
				// The source path comes from the PTC_INDEX_FILE property; the whole file is copied
				// to FullFilePath rather than generated.
				string sIndexFile = m_spIPBagRepository.ReadAsString(PT_PROPBAG_DUMMY_INDEX_FILE);
				// Copy the file to the target directory.
				CopyFile(sIndexFile, FullFilePath);
			}
			catch(Exception e) 
			{
                string exstr = Global.DescribeFuncForError(e, "DummyProvider.WriteIndexingFile", 
                    "FullFilePath", FullFilePath);
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
		* Returns a number in this provider that can be used to construct a URL to natively access the document.
		*/
		public virtual string GetURLInfo()
		{
			try 
			{
				string sURLInfo = "123";
				return sURLInfo;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetURLInfo");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
        * This method returns the name of the provider.
		 */
		public virtual string GetName() 
		{
			try 
			{
				string uiname = "Dummy Provider";
				return uiname;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetName");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
		* This method returns the provider's description.
		 */
		public virtual string GetDescription() 
		{
			try 
			{
				string uiDescription = "Dummy Provider Description";
				return uiDescription;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetDescription");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
		* The implementation of this method in the provider indicates the CLSID of the provider object.
		 */
		public virtual string GetDataSourceProviderCLSID()
		{
			try 
			{
				string uiCLSID = "58CA6B64-9804-11D5-B0F3-0001023F6204";
				return uiCLSID;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetDataSourceProviderCLSID");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
		* The implementation of this method in the provider indicates the CLSID of an IPTDataSourceBrowser object for this provider.
		 */
		public virtual string GetDataSourceBrowserCLSID()
		{
			try 
			{
				string uiCLSID = "NONE";
				return uiCLSID;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetDataSourceBrowserCLSID");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Returns the CLSID of the CrawlProvider object that this provider uses to perform crawls.
 */
		public virtual string GetDataSourceCrawlProviderCLSID()
		{
			try 
			{
				return "{DUMMY}";
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetDataSourceCrawlProviderCLSID");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Retrieves the capabilities that this provider supports.
 */
		public virtual int QueryCapability(int QueryCapability)
		{
			try
			{
				// Only capability IDs 0 and 1 are valid; anything outside [0, 2) throws with code
				// 0x80044006, so the switch default is never reached.
				if(0 > QueryCapability
					|| 2 <= QueryCapability)
				{
					String szError = "Error in DummyProvider::QueryCapability, An invalid capability ID was passed in.";
					// The thrown error is caught below and wrapped again, so callers see an
					// XPException that contains it.
					throw ThrowException(szError, unchecked((int) 0x80044006));
				}

				int dwCapability;
				switch(QueryCapability)
				{
						// Indicates document URL points to files on disk
					case 0 :
						// Both supported capabilities report 1 (supported).
						dwCapability = 1;
						break;
					case 1 :
						dwCapability = 1;
						break;
					default :
						dwCapability = 0;
						break;
				}
				return dwCapability;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError
					(e, "DummyProvider.QueryCapability",
					"QueryCapability", QueryCapability);
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Retrieves list of common fields that this provider supports.
 */
		public virtual Object[][] GetCommonFields()
		{
			try
			{
				int lNumCommonFields = 2;
				// Row 0 holds field names and row 1 the matching descriptions, one column per
				// field; with lNumCommonFields = 2, ddFields[0][1] is "Dummy Field Name 2".
				object[][] ddFields = new object[2][];
				for(int i = 0; i < 2; i++)
					ddFields[i] = new object[lNumCommonFields];

				string[] psNames = {IDS_DUMMY_FIELD_NAME_1, IDS_DUMMY_FIELD_NAME_2};
				string[] psDesc = {IDS_DUMMY_FIELD_DESC_1, IDS_DUMMY_FIELD_DESC_2};
				for(int j = 0; j < lNumCommonFields; j++)
				{
					ddFields[0][j] = psNames[j];
					ddFields[1][j] = psDesc[j];
				}
				return ddFields;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetCommonFields");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Returns the CLSID of the Image that this provider uses.
 */
		public virtual string GetImageUUID()
		{
			try 
			{
				string uiCLSID = "58CA6B64-9804-11D5-B0F3-0001023F6204";
				return uiCLSID;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetImageUUID");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Returns list of Document Type Map Sections for this Provider
 */
		public virtual Object[][] GetDocumentTypeMapSections()
		{
			try
			{
				int lNumSections = 1;
				// Five rows, each one column per section; with one section, column 0 holds 1000,
				// 4000, the name, the description and 0, in that order.
				object[][] ddSections = new object[5][];
				for(int i = 0; i < 5; i++)
					ddSections[i] = new object[lNumSections];

				for(int j = 0; j < lNumSections; j++)
				{
					// Section ID 1000 is the same one the suggested type-map entries point at.
					ddSections[0][j] = 1000;
					ddSections[1][j] = 4000;
					ddSections[2][j] = IDS_DOCTYPEMAP_SECTION_DUMMY_NAME;
					ddSections[3][j] = IDS_DOCTYPEMAP_SECTION_DUMMY_DESC;
					ddSections[4][j] = 0;
				}
				return ddSections;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, 
					"DummyProvider.GetDocumentTypeMapSections");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Returns list of Document Type Map entries for this Provider
 */
		public virtual Object[][] GetSuggestedDocumentTypeMapEntries()
		{
			try
			{
				int lNumEntries;
				lNumEntries = 2;
				// Same five-row layout as the sections, but only rows 0 (section ID) and 1
				// (pattern) are filled; rows 2 to 4 stay null.
				object[][] ddEntries = new object[5][];
				for(int i = 0; i < 5; i++)
					ddEntries[i] = new object[lNumEntries];

				ddEntries[0][0] = 1000;
				ddEntries[1][0] = "*.txt";

				ddEntries[0][1] = 1000;
				ddEntries[1][1] = "*.log";
				
				return ddEntries;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, 
					"DummyProvider.GetSuggestedDocumentTypeMapEntries");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Returns the desired file name that should be displayed.
 */
		public virtual String GetDisplayFileName()
		{
			try
			{
				String strFileName;
				strFileName = "DummyDisplayFileName";
				return strFileName;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetDisplayFileName");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Returns the ACL the Provider has access to
 */
		public virtual Object GetACL(int lAclImportType)
		{
			try
			{
				// Three rows by two entries: row 0 domain, row 1 name, row 2 type; entry 0 is a
				// group with type 2 and entry 1 a user with type 1.
				object[][] ddAcls = new object[3][];
				for(int i = 0; i < 3; i++)
					ddAcls[i] = new object[2];

				ddAcls[0][0] = "Dummy Domain";
				ddAcls[1][0] = "Dummy Group Name";
				ddAcls[2][0] = 2;
				ddAcls[0][1] = "Dummy Domain";
				ddAcls[1][1] = "Dummy User Name";
				ddAcls[2][1] = 1;

				return ddAcls;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetACL",
					"lAclImportType", lAclImportType);
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Returns aCL Capabilities that we support
 */
		public virtual int QueryACLCapability(int lAclCapabilities)
		{
			try
			{
				// Returns 1 whatever capability is asked for.
				int dwCapabilities = 1;
				return dwCapabilities;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.QueryACLCapability", 
					"lAclCapabilities", lAclCapabilities);
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Returns the gateway URL (not escaped)
 */
		public virtual string GetGatewayURL()
		{
			try
			{
				string archiveOutputURL = "c:\\test.txt";
				return archiveOutputURL;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetGatewayURL");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Returns the class id that will be loaded to make the object
 */
		public virtual int GetGatewayClassID()
		{
			try
			{
				int ID_HDL_FILE_SYSTEM_GATEWAY = 47;
				return ID_HDL_FILE_SYSTEM_GATEWAY;
			}
			catch(Exception e) 
			{
				string exstr = Global.DescribeFuncForError(e, "DummyProvider.GetGatewayClassID");
                logger.Warn(e, exstr);
                throw XPException.GetInstance(exstr, e);
			}
		}

		/**
 * Helper function that copies a file.
 */
		public static void CopyFile(string inputFile, string outputFile)
		{
			try
			{
				// Streams are closed only on the success path; an exception skips the closes and
				// is rethrown as a PTException with code 0x80004005.
				XPFileInputStream oFileStream = new XPFileInputStream(inputFile);
				XPFileOutputStream ostream = new XPFileOutputStream(outputFile);

				// Copies in 4096-byte chunks.
				byte[] buf = new byte[4096];

				// copy data in chunks of 4096 bytes
				int nRead;
				while((nRead = oFileStream.Read(buf)) > 0)
				{
					// Each pass writes only the count Read returned; a count of 0 or less ends
					// the loop.
					ostream.Write(buf, 0, nRead);
				}
				//close the streams
				oFileStream.Close();
				ostream.Flush();
				ostream.Close();
			}
			catch(Exception e) 
			{
				throw new PTException("CopyFile failed: " + e.ToString(), unchecked((int) 0x80004005));
			}
		}

		public virtual void  Shutdown()
		{
		}
	}
}
