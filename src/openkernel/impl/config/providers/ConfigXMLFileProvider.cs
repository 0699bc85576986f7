using System;
using System.Globalization;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.xml.dom;

using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.openkernel.impl.config.providers
{
	/// <summary> Provider for the Configuration Service used to load and save 
    /// data from properly formed OpenConfig XML data files.
    /// </summary>
    public class ConfigXMLFileProvider : IOKConfigProvider
    {
        #region PRIVATE CONSTANT DATA
        /// <summary>Internal Class used to store String Constants</summary>
        class PROV
        {   
            /// <summary>Namespace for all OpenConfig elements</summary>
            public const String NS_CONFIG = "http://www.dalrilia.com/xmlschemas/config/1.0";

            /// <summary>Namespace for all OpenConfig type attributes</summary>
            public const String NS_XSI = "http://www.w3.org/2001/XMLSchema-instance";

            /// <summary>Name for the root elment of all XML Configuration files</summary>
            public const String E_DOCUMENT_ELEMENT = "OpenConfig";

            /// <summary>Name for the context tag in the XML Configuration files</summary>
            public const String E_CONTEXT = "context";

            /// <summary>Name for the component tag in the XML Configuration files</summary>
            public const String E_COMPONENT = "component";

            /// <summary>Name for the setting tag in the XML Configuration files</summary>
            public const String E_SETTING = "setting";

            /// <summary>Name for the clients tag in the XML Configuration files</summary>
            public const String E_CLIENTS = "clients";

            /// <summary>Name for the client tag in the XML Configuration files</summary>
            public const String E_CLIENT = "client";

            /// <summary>Name for the value tag in the XML Configuration files</summary>
            public const String E_VALUE = "value";
    
            /// <summary>Name for the name attribute in the XML Configuration files</summary>
            public const String A_NAME = "name";

            /// <summary>Name for the type attribute in the XML Configuration files</summary>
            public const String A_TYPE = "type";

            /// <summary>Name for the  OpenConfig type attribute in the XML Configuration files</summary>
            public const String A_TYPE_COMPONENT = "type";

            /// <summary>Name for the XSI type attribute in the XML Configuration files</summary>
            public const String A_TYPE_XSI = "xsi:type";

            /// <summary>Value for the boolean OpenConfig type attribute in the XML Configuration files</summary>
            public const String VALUE_TYPE_BOOLEAN = "xsd:boolean";

            /// <summary>Value for the integer OpenConfig type attribute in the XML Configuration files</summary>
            public const String VALUE_TYPE_INTEGER = "xsd:integer";

            /// <summary>Value for the float OpenConfig type attribute in the XML Configuration files</summary>
            public const String VALUE_TYPE_FLOAT = "xsd:float";

            /// <summary>Value for the string OpenConfig type attribute in the XML Configuration files</summary>
            public const String VALUE_TYPE_STRING = "xsd:string";

            /// <summary>Value for the date OpenConfig type attribute in the XML Configuration files</summary>
            public const String VALUE_TYPE_DATE = "xsd:date";

            /// <summary>Value for the encrypted string OpenConfig type attribute in the XML Configuration files</summary>
            public const String VALUE_TYPE_ENCRYPTEDSTRING = "xsd:encryptedString";

            /// <summary>Internal delimiter used to hold two String values in one string</summary>
            public const String INTERNAL_DELIMITER = "\n";

            /// <summary>Logical path separator in source tokens</summary>
            public const String LOGICAL_PATH_SEPARATOR = "/";

            /// <summary>File extension for OpenConfig XML files</summary>
            public const String EXTENSION_XML = ".xml";

            /// <summary>The default XML document encoding for all OpenConfig files</summary>
            public const String DEFAULT_ENCODING = "UTF-8";

            /// <summary>Prefix for attribute namespace</summary>
            public const String NAMESPACE_ATTRIBUTE = "xmlns";

            /// <summary>Prefix for type attribute namespace</summary>
            public const String NAMESPACE_ATTRIBUTE_XSI = "xmlns:xsi";

            /// <summary>The default source (configuration.xml) for all settings and contexts</summary>
            public const String DEFAULT_SOURCE = "configuration";
			
            /// <summary>String value for the exceptions message</summary>
            public const String EXCEPTIONS_FORMAT = ": illegal format for this setting type. ";

            /// <summary>String value for the exceptions message</summary>
            public const String EXCEPTIONS_UNSUPPORTED = ": Unsupported datatype: ";

            /// <summary>String value for the exceptions message</summary>
            public const String EXCEPTIONS_MULTIPLE_VALUE = "Multiple <value> tags defined in setting: ";

            /// <summary>String value for the exceptions message</summary>
            public const String EXCEPTIONS_MISSING_VALUE = "Missing <value> tags for setting: ";

            /// <summary>String value for the exceptions message</summary>
            public const String EXCEPTIONS_ILLEGAL_CLIENTS = "Component must have exactly one <clients> tag: ";

            /// <summary>String value for the exceptions message</summary>
            public const String EXCEPTIONS_XML_READ = "Error while parsing XML file {0}";

            /// <summary>String value for the exceptions message</summary>
            public const String EXCEPTIONS_APPLICATION_READ = "Error while parsing application data in file: ";

            /// <summary>String value for the exceptions message</summary>
            public const String EXCEPTIONS_COMPONENT_READ = "Error while parsing component data in file: ";

            /// <summary>String value for the exceptions message</summary>
            public const String EXCEPTIONS_DOCUMENT_DELETE = "Error while attempting to delete empty file: ";

			/// <summary>String value for the exceptions message</summary>
            public const String EXCEPTIONS_SAVE_INTEGRITY1 = "An integrity check failed for context ";

            /// <summary>String value for the exceptions message</summary>
            public const String EXCEPTIONS_SAVE_INTEGRITY2 = " which is already subscribed to a component of type ";

            /// <summary>Log message for loading data from each config root</summary>
            public const String MSG_LOAD_ROOT = "Loading config data from {0}";

            /// <summary>Log message for setting up subscription lists</summary>
            public const String MSG_SET_SUBSCRIPTIONS = "Setting subscription data.";

            /// <summary>Log message for loading data from each directory</summary>
            public const String MSG_LOAD_CURRENT = "Loading setting data from directory {0}";

            /// <summary>Log message for loading data from each source file</summary>
            public const String MSG_LOAD_SOURCE = "Loading setting data from source file {0}";

            /// <summary>Log message for loading all data from each source file</summary>
            public const String MSG_LOAD_SOURCE_CONTEXTS = "Loading Contexts from source {0}.";
            
            /// <summary>Log message for loading all data from each source file</summary>
            public const String MSG_LOAD_SOURCE_COMPONENTS = "Loading Components from source {0}.";
            
            /// <summary>Log message for loading all data from each source file</summary>
            public const String MSG_LOAD_SOURCE_SETTINGS = "Loading Settings from Component {0}.";

            /// <summary>Log message for saving data to each config root</summary>
            public const String MSG_SAVE_ROOT = "Saving config data to {0}";

            /// <summary>Log message for loading data from each directory</summary>
            public const String MSG_DOMLOAD_CURRENT = "Loading setting data from directory {0} into DOM array for save initialization.";

            /// <summary>Log message for loading data from each source file</summary>
            public const String MSG_DOMLOAD_SOURCE = "Loading DOM from source file {0} for save initialization.";

            /// <summary>Contains the current XML DTD</summary>
            public const String DTD_DATA = "<!DOCTYPE OpenConfig " +
                "[<!ELEMENT OpenConfig (application | component)*>" +
                "<!ATTLIST OpenConfig xmlns CDATA #FIXED \"" + NS_CONFIG + "\">" +
                "<!ATTLIST OpenConfig xmlns:xsi CDATA #FIXED \"" + NS_XSI + "\">" +
                "<!ELEMENT application EMPTY>" +
                "<!ATTLIST application name CDATA #REQUIRED>" +
                "<!ELEMENT component (setting+,clients)>" +
                "<!ATTLIST component name CDATA #REQUIRED>" +
                "<!ATTLIST component type CDATA #REQUIRED>" +
                "<!ELEMENT setting (value)>" +
                "<!ATTLIST setting name CDATA #REQUIRED>" +
                "<!ELEMENT value (#PCDATA)>" +
                "<!ATTLIST value xsi:type (" + VALUE_TYPE_BOOLEAN +
                " | " + VALUE_TYPE_INTEGER +
                " | " + VALUE_TYPE_FLOAT +
                " | " + VALUE_TYPE_STRING +
                " | " + VALUE_TYPE_DATE +
                ") #REQUIRED>" +
                "<!ELEMENT clients (client*)>" +
                "<!ELEMENT client EMPTY>" +
                "<!ATTLIST client name CDATA #REQUIRED>]>";
        }
        #endregion

        #region PRIVATE DATA
        /// <summary>The config service root representation in memory during a save operation.</summary>
        private IOKConfig m_config; 

		/// <summary>The config service root that is read from the config root during a save operation.</summary>
        private IOKConfig m_target; 

        /// <summary>The top of the logical path hierarchy</summary>
        private String m_sRoot;

        /// <summary>
        /// Stores the list of all subscriptions between contexts and components.
        /// </summary>
        private XPArrayList m_xpalClientList;

        /// <summary>
        /// Stores a list of documents that are referenced by the source token.
        /// </summary>
        private XPHashtable m_xphtDOMList;

        /// <summary>
        /// The logger object for writing data to the system logs.
        /// </summary>
        private ConfigLogger m_log;

        #endregion 

        #region CONSTRUCTOR
        /// <summary>
        /// Constructs a new provider with initialized arraylist and hashtable data structures.
        /// </summary>
        public ConfigXMLFileProvider(ConfigLogger logger)
        {
            m_xpalClientList = new XPArrayList();
            m_xphtDOMList = new XPHashtable();
            m_log = logger;
        }
        #endregion

        #region PUBLIC FUNCTIONS
        /// <summary>
        /// Gets the log associated with this object.
        /// The log is used to write information to the system logs.
        /// </summary>
        /// <returns>The logger for this object.</returns>
        protected virtual IOKLogger getLogger()
        {
            return m_log.getLogger(this.GetType());
        }

        /// <summary> 
        /// Saves the data in this provider back to the source file
        /// file origins when designated by a call to the "save" function.
        /// </summary>
        /// <param name="config">The config service to retrieve the root data from</param>
        /// <param name="sRoot">The top of the logical path hierarchy</param>
		public virtual void save(IOKConfig config, String sRoot)
        {
            // Load and save both overwrite m_config, m_sRoot and the shared lists, so each runs
            // inside the same monitor on this instance.
            lock(this)
            {
                getLogger().Info(PROV.MSG_SAVE_ROOT, sRoot);
                m_config = config;
                m_sRoot = sRoot;
                // Documents read by an earlier save belong to that save's root.
                m_xphtDOMList.Clear();

                XPDirectory xpd = new XPDirectory(m_sRoot);
                if (! xpd.Exists()) 
                {
                    xpd.Create();
                }
			
                m_target = OKConfigFactory.createConfigInstance(m_sRoot);

                // check for errors
                checkIntegrity();
                // load the DOM list
                loadDOMList(xpd);
                // remove deleted elements from document
                removeDeletedElements();
                // and update the DOM list with the data in the config object
                updateAllElements(config);
                // Trim out any documents that now are empty
                String [] aEmptyDocumentSourceTokens = trimXMLDocumentList();
                // Delete empty source files 
                deleteEmptyFiles(aEmptyDocumentSourceTokens);
                // Write the documents that are left. Save changed settings.
                writeXMLDocumentList();
            }
        }

        /// <summary>
        /// Check for any contradictions that have been entered by a user accidentally
        /// -- for example, a context that is marked as subscribing to and deleting the
        /// same type.
        /// </summary>
        private void checkIntegrity()
        {
            // m_target is a fresh read of what is on disk now. bixRecord is the in-memory config
            // about to be saved. Only m_target is changed by this method.
            IOKConfig current = m_target;
            IOKConfig bixRecord = m_config;

            IOKComponent[] current_components = bixRecord.queryComponents();
            for (int i = 0; i < current_components.Length; i++)
            {
                String name = current_components[i].getName();

                // Components that the record also holds are dropped from the disk copy. The
                // subscriptions compared below then come only from components the record does not
                // know by name.
                if (current.componentExists(name))
                {
                    current.deleteComponent(name);
                }
            }

            IOKContext[] current_contexts = current.queryContexts();
            for (int i = 0; i < current_contexts.Length; i++)
            {
                String name = current_contexts[i].getName();
                if (bixRecord.contextExists(name))
                {
                    IOKComponent [] current_subs = current_contexts[i].getSubscriptions();
                    IOKComponent [] rec_subs = bixRecord.getContext(name).getSubscriptions();

                    XPHashtable subHash = new XPHashtable();
                    for (int j = 0; j < current_subs.Length; j++)
                    {
                        IOKComponent comp = current_subs[j];
                        // The key is the component type. If a disk context subscribes to two
                        // components of one type, the later one replaces the earlier, so only that
                        // one is checked below.
                        subHash.PutElement(comp.getType(), comp);
                    }

                    for (int j = 0; j < rec_subs.Length; j++)
                    {
                        String type_key = rec_subs[j].getType();
                        if (subHash.ContainsKey(type_key))
                        {
                            IOKConfigProviderInfo bixInfo = (IOKConfigProviderInfo) bixRecord;
                            IOKComponent current_sub = (IOKComponent) subHash.GetElement(type_key);

                            // A type clash is allowed only when the record has marked the
                            // disk-side component as deleted. Any other clash means the context
                            // would end up subscribed to two components of the same type.
                            if (!bixInfo.componentIsDeleted(current_sub.getName()))
                            {
                                throw new OKConfigIntegrityException(PROV.EXCEPTIONS_SAVE_INTEGRITY1 + name + PROV.EXCEPTIONS_SAVE_INTEGRITY2 + type_key);      
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remove all records of elements (either contexts or components) that have been marked for deletion.
        /// </summary>
        private void removeDeletedElements()
        {
            String [] contextTokens = ((IOKConfigProviderInfo) m_config).getContextDeletionRecord();
            for (int i = 0; i < contextTokens.Length; i++)
            {
                removeDeletedElementByName(contextTokens[i], true);
            }

            String [] componentTokens = ((IOKConfigProviderInfo) m_config).getComponentDeletionRecord();
            for (int i = 0; i < componentTokens.Length; i++)
            {
                removeDeletedElementByName(componentTokens[i], false);
            }           
        }

        /// <summary>
        /// Removes a deleted element.
        /// </summary>
        /// <param name="sElementName">The name of the context that is to be removed</param>
        /// <param name="bIsContext">Whether this is a context or component</param>
        private void removeDeletedElementByName(String sElementName, bool bIsContext)
        {
            IXPEnumerator xpeCurrent = m_xphtDOMList.GetKeys();
            bool done = false;
            // The search stops at the first document holding the name. If the same name appears in
            // several files, only the first one found loses its element.
            while (xpeCurrent.MoveNext() && ! done)
            {
                String sSourceCurrent = (String) xpeCurrent.GetCurrent();
                XPDocument docCurrent = (XPDocument) (m_xphtDOMList.GetElement(xpeCurrent.GetCurrent()));
                XPElement eCurrent = getElementNode(docCurrent, sElementName, bIsContext);
                if (null != eCurrent)
                {
                    done = true;
                    // The element is removed through its parent, so this works at any depth below
                    // the document root.
                    eCurrent.GetParentNode().RemoveChild(eCurrent);
                }
            }
        }

        /// <summary>
        /// Trims the XML document list in preparation for file save operation.
        /// </summary>
        /// <returns>a String array containing information about documents that will
        /// need to be deleted after this save operation.</returns>
        private String [] trimXMLDocumentList()
        {
            // Tokens are collected into a separate list rather than removed from m_xphtDOMList
            // while its keys are being enumerated.
            XPArrayList alEmpty =  new XPArrayList();
            IXPEnumerator xpeCurrent = m_xphtDOMList.GetKeys();
            while (xpeCurrent.MoveNext())
            {
                String sToken = (String) xpeCurrent.GetCurrent();
                XPDocument docToken = (XPDocument) (m_xphtDOMList.GetElement(xpeCurrent.GetCurrent()));

				if (isEmptyDocument(docToken))
                {
                    alEmpty.Add(sToken);
                }
            }

            String [] aDeletionTokens = new String [alEmpty.GetSize()];
            for (int i = 0; i < aDeletionTokens.Length; i++)
            {
                aDeletionTokens[i] = (String) alEmpty.GetElement(i);
            }

            return aDeletionTokens;
        }

        /// <summary>
        /// Checks if a document is empty.
        /// </summary>
        /// <param name="doc">The XPdocument to test</param>
        /// <returns>Whether the document is empty</returns>
        private bool isEmptyDocument(XPDocument doc)
        {
            XPElement eCurrent = doc.GetDocumentElement();
            // Only namespaced context and component elements count. A file whose root holds
            // nothing else is treated as empty.
            XPNodeList nlContexts = eCurrent.GetElementsByTagNameNS(PROV.NS_CONFIG, PROV.E_CONTEXT);
            XPNodeList nlComponents = eCurrent.GetElementsByTagNameNS(PROV.NS_CONFIG, PROV.E_COMPONENT);
			if (0 == nlContexts.GetLength() && 0 == nlComponents.GetLength())
			{
				return true;
			} 
			else
			{
				return false;
			}
		}

        /// <summary>
        /// Deletes empty XML source files.
        /// </summary>
        /// <param name="aEmptyDocumentSourceTokens">An array of source tokens (logical paths). </param>
        private void deleteEmptyFiles(String [] aEmptyDocumentSourceTokens)
        {
            for (int i = 0; i < aEmptyDocumentSourceTokens.Length; i++)
            {
                // A token may already be missing from the list; the check keeps RemoveElement from
                // being called for an absent key.
                if (m_xphtDOMList.ContainsKey(aEmptyDocumentSourceTokens[i]))
                {
                    m_xphtDOMList.RemoveElement(aEmptyDocumentSourceTokens[i]);
                }

                String sFullPath = getSystemPath(aEmptyDocumentSourceTokens[i]);

                try {
                    XPFile xpf = new XPFile(sFullPath);
                    xpf.Delete();
                } 
                catch(Exception)
                {
                    getLogger().Warn(PROV.EXCEPTIONS_DOCUMENT_DELETE + sFullPath);
                }
            }
        }

        /// <summary>
        /// Creates XML files if they don't already exist, and then writes the data into them
        /// through the DOM save feature.
        /// </summary>
        private void writeXMLDocumentList()
        {
            IXPEnumerator xpeCurrent = m_xphtDOMList.GetKeys();
            while (xpeCurrent.MoveNext())
            {
                String sFullPath = getSystemPath((String) xpeCurrent.GetCurrent());
                XPDocument docToken = (XPDocument) (m_xphtDOMList.GetElement(xpeCurrent.GetCurrent()));
                // Each document is set to UTF-8 right before writing, including documents that
                // were loaded with a different declared encoding.
                docToken.SetEncoding(PROV.DEFAULT_ENCODING);

                // Every remaining document is written back, whether or not it changed. Files that
                // were read but never touched are rewritten as well.
                XPBuilder.SaveDocument(sFullPath, docToken, true);
            }
        }

        /// <summary>
        /// Updates the DOM list with the data from the config.
        /// </summary>
        /// <param name="config">The config to retrieve the root data from.</param>
        private void updateAllElements(IOKConfig config)
        {
            IOKContext [] aCurrent = config.queryContexts();
			for (int i = 0; i < aCurrent.Length; i++)
			{
				// Every context and component is cast to IOKMappedPersistence; an element that
				// does not implement it fails with an invalid cast. Those with getPersist false
				// are left as they are in their files.
				IOKMappedPersistence tempPersist = (IOKMappedPersistence) aCurrent[i];
				if (tempPersist.getPersist())
				{
					// For a context, only the element's existence is needed. A context node
					// carries nothing but its name attribute.
					XPElement eCurrentUpdate = getUpdateElement(verifySource(tempPersist));
				}
			}

            IOKComponent [] aComponents = config.queryComponents();
			for (int i = 0; i < aComponents.Length; i++)
			{
				IOKMappedPersistence tempPersist = (IOKMappedPersistence) aComponents[i];
				if (tempPersist.getPersist())
				{
					// verifySource runs first, so a source that cannot be created is already
					// switched to the default when getUpdateElement picks the document.
					XPElement eCurrentUpdate = getUpdateElement(verifySource(tempPersist));
					updateComponent(eCurrentUpdate, aComponents[i]);
				}
			}
        }

        /// <summary>
        /// verifySource checks to ensure that the source referenced by the mapped persisted
        /// object actually exists. If it does not and cannot be created, it changes it to the default source.
        /// </summary>
        /// <param name="mpCheck">The mapped persistance object to check</param>
        /// <returns>The corrected mappedPersistance object</returns>
        private IOKMappedPersistence verifySource(IOKMappedPersistence mpCheck)
        {
            // skip if already default
            if (! mpCheck.getUseDefaultSource())
            {
                // The logical source token, for example "/a/b", maps to <root>\a\b.xml.
                String sFullPath = getSystemPath(mpCheck.getSource());
                XPFile xpf = new XPFile(sFullPath);
                if (! xpf.Exists())
                {
                    try {
                        // This creates an empty file so the path exists, and closes it again. It
                        // is not parsed into the DOM list; getUpdateElement creates a new document
                        // for that token, and that document is written over the empty file.
                        xpf.CreateText().Close();
                    } 
                    catch(Exception)
                    {
                        // When the file cannot be created, the element is redirected to the
                        // default source instead of failing the save.
                        mpCheck.setSourceToDefault();
                    }
                }
            }

            return mpCheck;
        }

        /// <summary>
        /// Updates the DOM representation of a single component 
        /// with the data supplied from the config service.
        /// </summary>
        /// <param name="eUpdate">The node to update</param>
        /// <param name="cCurrent">The current source of data</param>
        private void updateComponent(XPElement eUpdate, IOKComponent cCurrent)
        {
            // The type on disk is always overwritten with the record's type, even when the node
            // already existed.
            eUpdate.SetAttribute(PROV.A_TYPE, cCurrent.getType());

            XPNodeList nlClients = eUpdate.GetElementsByTagName(PROV.E_CLIENTS);
            // A clients element must exist before settings are inserted, because getInsertNode
            // falls back to inserting before it. It also must exist before step 4 reads Item(0).
            if (0 == nlClients.GetLength()) {
                XPElement eNewClients = eUpdate.GetOwnerDocument().CreateElementNS(PROV.NS_CONFIG, PROV.E_CLIENTS);
                eUpdate.AppendChild(eNewClients);
            }

            // 1. Create hashtable entries for all setting nodes in the DOM.
            XPHashtable xphtSettings = new XPHashtable();
            XPArrayList alNewSettings = new XPArrayList();
            XPHashtable xpaDeletedSettings = new XPHashtable();

            XPNodeList nlSettings = eUpdate.GetElementsByTagName(PROV.E_SETTING);
            for (int i = 0; i < nlSettings.GetLength(); i++)
            {
                XPElement eCurrent = (XPElement) nlSettings.Item(i);

                String sSettingName = eCurrent.GetAttributeNode(PROV.A_NAME).GetValue();
                if (cCurrent.settingExists(sSettingName))
                {
                    // The position in nlSettings is stored, not the node. Existing settings are
                    // updated before any new ones are inserted, so these positions still point at
                    // the same nodes.
                    xphtSettings.PutElement(sSettingName, i);
                }
                else
                {
                    // Settings on disk that the record no longer has are kept for step 3. They are
                    // removed only after the inserts, so the rank search still sees the full
                    // original order.
                    xpaDeletedSettings.PutElement(sSettingName,eCurrent);
                }
            }

            // 2. Update all existing settings and create all new settings.
            IOKSetting [] aSettings = cCurrent.querySettings();
            for (int i = 0; i < aSettings.Length; i++)
            {
                String sSettingName = aSettings[i].getName();
                if (xphtSettings.ContainsKey(sSettingName))
                {
                    // The stored value is a boxed int, so it goes back through XPConvert.
                    int index = XPConvert.ToInteger(xphtSettings.GetElement(sSettingName));
                    XPElement eCurrentSetting = (XPElement) nlSettings.Item(index);
                    setSettingData(aSettings[i], eCurrentSetting);
                }
                else
                {
                    alNewSettings.Add(aSettings[i]);
                }
            }

            IXPEnumerator ixpEnumerator = alNewSettings.GetEnumerator();
            while(ixpEnumerator.MoveNext())
            {
                IOKSetting isCurrentSettting = (IOKSetting) ixpEnumerator.GetCurrent();

                // 2.Begin
                // First, create a <Setting> node.
                //
                // <setting name="foo">
                //      <value xsi:type="zzz">bar</value>
                // </setting>

                // add setting element tag
                XPElement eNewSetting = eUpdate.GetOwnerDocument().CreateElementNS(PROV.NS_CONFIG, PROV.E_SETTING);
                eNewSetting.SetAttribute(PROV.A_NAME, isCurrentSettting.getName());

                // add value tag
                XPElement eValue = eNewSetting.GetOwnerDocument().CreateElementNS(PROV.NS_CONFIG, PROV.E_VALUE);

                // Create text node and add it to the parent. (Must create text to be able to insert data.)
                XPText xptText = eNewSetting.GetOwnerDocument().CreateTextNode("");
                // The empty text node lets setSettingData fill the value by overwriting the node
                // instead of appending one.
                eValue.AppendChild(xptText);
                eNewSetting.AppendChild(eValue);

                // Second, find the proper insertion point
                XPNode xpnInsertionPoint = getInsertNode(eUpdate, aSettings, isCurrentSettting);

                // Third, insert <Setting>
                eUpdate.InsertBefore(eNewSetting, xpnInsertionPoint);
                // 2.End
               
                setSettingData(isCurrentSettting, eNewSetting);
            }

            // 3. Delete all extra settings.
            IXPEnumerator ixpeNotFromRecord = xpaDeletedSettings.GetKeys();
            while(ixpeNotFromRecord.MoveNext())
            {
                XPElement eNotFound = (XPElement) xpaDeletedSettings.GetElement(ixpeNotFromRecord.GetCurrent());
                // Deleted settings are removed as direct children of the component. A setting
                // nested deeper than that would not be a child of eUpdate.
                eUpdate.RemoveChild(eNotFound);
            }

            // 4. Add clients from the record that are not already subscribed.
            XPHashtable xpaClientHashTable = new XPHashtable();
            XPHashtable xpaNewClientTable = new XPHashtable();
            nlClients = eUpdate.GetElementsByTagName(PROV.E_CLIENTS);
            // Exactly one clients element is assumed. The load side rejects any other count, and
            // one is created above when none exists.
            XPElement eClients = (XPElement) nlClients.Item(0);

            XPNodeList nlClientsList = eClients.GetElementsByTagName(PROV.E_CLIENT);

            for (int i = 0; i < nlClientsList.GetLength(); i++)
            {
                XPElement eCurrent = (XPElement) nlClientsList.Item(i);
                String sClientName = eCurrent.GetAttribute(PROV.A_NAME);
                // The key is the client name. Duplicate client elements with one name leave only
                // the last in the table, so the earlier duplicates are neither removed nor
                // compared.
                xpaNewClientTable.PutElement(sClientName, eCurrent);
            }

            IOKContext [] aSubscribers = cCurrent.getSubscribers();
            for (int i = 0; i < aSubscribers.Length; i++)
            {
                String sClientName = aSubscribers[i].getName();
                if (! xpaNewClientTable.ContainsKey(sClientName)) 
                {
                    // create a new element as we didn't find it
                    XPElement eClientNode = eClients.GetOwnerDocument().CreateElementNS(PROV.NS_CONFIG, PROV.E_CLIENT);
                    eClientNode.SetAttribute(PROV.A_NAME, sClientName);
                    eClients.AppendChild(eClientNode);
                }
            }

            // 5. Delete all unsubscribed contexts.

            // First, collect the names of all current subscribers
            XPHashtable xpaSubscriberHashTable = new XPHashtable();
			for (int i = 0; i < aSubscribers.Length; i++)
			{
				String sClientName = aSubscribers[i].getName();
				// A null value is stored, because the table is only used as a set of names.
				xpaSubscriberHashTable.PutElement(sClientName, null);
			}

            IXPEnumerator ixpeExtraClients = xpaNewClientTable.GetKeys();
            while(ixpeExtraClients.MoveNext())
            {
                XPElement xpeClient = (XPElement) xpaNewClientTable.GetElement(ixpeExtraClients.GetCurrent());

                String sElementName = xpeClient.GetAttribute(PROV.A_NAME); 
                // A client element whose name is no longer among the component's subscribers is
                // removed.
                if (! xpaSubscriberHashTable.ContainsKey(sElementName))
                {
                    xpeClient.GetParentNode().RemoveChild(xpeClient);
                }
            }
        }

        /// <summary>
        /// Find the insert point for a new setting in an existing component.
        /// 
        /// The OpenConfig Setting functions require order preservation of settings and clients.
        /// </summary>
        /// <param name="eComponent">The component node</param>
        /// <param name="aSettings">The source array of settings</param>
        /// <param name="newSetting">The setting that we want to insert</param>
        /// <returns>
        /// The Node insertion point
        /// </returns>
        private XPNode getInsertNode(XPElement eComponent, IOKSetting [] aSettings, IOKSetting newSetting)
        {
            // This falls back to inserting before the clients element, which places a setting
            // after all existing settings.
            XPNode xpnLastNode = eComponent.GetElementsByTagName(PROV.E_CLIENTS).Item(0);

            // Rank is the index in the record's setting array. For example, with record order [a,
            // b, c] and a DOM holding a and c, inserting b (rank 1) stops at c (rank 2) and goes
            // before it.
            int newRank = getSettingRank(aSettings, newSetting.getName());


            XPNodeList xpnl = eComponent.GetElementsByTagName(PROV.E_SETTING);
            for (int i = 0; i < xpnl.GetLength(); i++)
            {
                XPElement xpnl_Node = (XPElement) xpnl.Item(i);
                String sNodeSettingName = xpnl_Node.GetAttribute(PROV.A_NAME);
                // Settings on disk that the record no longer has rank -1. They never exceed
                // newRank, so they are never chosen as an insertion point.
                int settingRank = getSettingRank(aSettings, sNodeSettingName);

                if (settingRank > newRank)
                {
                    // We found a setting that should come AFTER our new setting
                    return xpnl_Node;
                }
            }

            // if we couldn't find a setting that came after ours, insert before clients ... default
            return xpnLastNode;
        }

        /// <summary>
        /// Retrieves the rank of a setting in an array of setting.
        /// </summary>
        /// <param name="aSettings">an array of settings for reference</param>
        /// <param name="sSettingName">a setting for comparison</param>
        /// <returns>the numeric 'rank' of a given setting in the array given. -1 is returned if
        /// the setting is not found</returns>
        private int getSettingRank(IOKSetting [] aSettings, String sSettingName)
        {
            for (int i = 0; i < aSettings.Length; i++)
            {
                // The comparison is an exact name match through XPStringUtility.Compare; only a
                // result of 0 counts.
                if (0 == XPStringUtility.Compare(aSettings[i].getName(), sSettingName))
                {
                    return (i);
                }
            }

            // -1 marks a name that is absent from the array. Callers treat it as lower than every
            // real rank.
            return -1;
        }
      

        /// <summary>
        /// Updates the DOM representation of a setting node with
        /// the data supplied from the Config service.
        /// </summary>
        /// <param name="setting">Supplied IOK setting provides update data</param>
        /// <param name="eSettingNode">Element node to alter</param>
        private void setSettingData(IOKSetting setting, XPElement eSettingNode)
        {
            XPNodeList nlValues = eSettingNode.GetElementsByTagName(PROV.E_VALUE);
            // The first value element is used. New settings built by updateComponent always have
            // exactly one.
            XPElement eValue = (XPElement) nlValues.Item(0);

            bool done = false;
            String tempString;
            switch (setting.getDataType())
            {
                case OKConfigDataTypes.TYPE_BOOLEAN:
                    eValue.SetAttribute(PROV.A_TYPE_XSI, PROV.VALUE_TYPE_BOOLEAN);
                    tempString = XPConvert.ToString(setting.getBooleanValue());
                    break;
                case OKConfigDataTypes.TYPE_INTEGER:
                    eValue.SetAttribute(PROV.A_TYPE_XSI, PROV.VALUE_TYPE_INTEGER);
                    tempString = XPConvert.ToString(setting.getIntValue());
                    break;
                case OKConfigDataTypes.TYPE_FLOAT:
                    eValue.SetAttribute(PROV.A_TYPE_XSI, PROV.VALUE_TYPE_FLOAT);
                    tempString = XPConvert.ToString(setting.getFloatValue());
                    break;
                case OKConfigDataTypes.TYPE_STRING:
                    eValue.SetAttribute(PROV.A_TYPE_XSI, PROV.VALUE_TYPE_STRING);
                    tempString = setting.getStringValue();
                    break;
                case OKConfigDataTypes.TYPE_DATE:
                    eValue.SetAttribute(PROV.A_TYPE_XSI, PROV.VALUE_TYPE_DATE);
                    // A date is written with XPDateTime.ToString(), culture-invariant M/d/yyyy
                    // h:mm:ss AM/PM; load parses that same layout in the invariant culture.
                    tempString = setting.getDateValue().ToString();
                    break;
                default:
                    getLogger().Warn(PROV.EXCEPTIONS_UNSUPPORTED + setting.getName());
                    // For an unsupported type, done is set early, so the text loop and the append
                    // below are skipped and the existing value text stays as it is.
                    done = true;
                    tempString = "";
                    break;
            }

            XPNodeList xpnlTextList = eValue.GetChildNodes();
            // Only the first text child is overwritten. Any further text children keep their old
            // content.
            for (int i = 0; i < xpnlTextList.GetLength() && ! done; i++)
            {
                XPNode xpnTextChild = xpnlTextList.Item(i);
                if (xpnTextChild.IsTextNode())
                {
                    xpnTextChild.SetNodeValue(tempString);
                    done = true;
                }
            }

            if (! done)
            {
                // A text node is appended only when the value had none. An empty string adds no
                // node at all.
                if (tempString.Length > 0)
                {
                    // create the data if not successfully updated.
                    XPNode xpntDefaultText = eValue.GetOwnerDocument().CreateTextNode(tempString);
                    eValue.AppendChild(xpntDefaultText);                
                }
            }
        }

        /// <summary>
        /// Retrieves all settings from the source XML file and loads them
        /// into their corresponding DOM objects so that they can be written back
        /// out to the XML later.
        /// </summary>
        /// <param name="xpdCurrent">The current directory under consideration</param>
        private void loadDOMList(XPDirectory xpdCurrent)
        {
            getLogger().Debug(PROV.MSG_DOMLOAD_CURRENT, xpdCurrent.GetName());

            // save creates the root before calling here, so this throws only for a directory that
            // vanishes while the tree is walked.
            if (! xpdCurrent.Exists()) {
                throw new OKConfigProviderReadException("Error in ConfigXMLFileProvider.save- directory '" +
                    xpdCurrent.GetFullPath() + "' not found");
            }

            XPFileSystemObject [] xpfsoChildren = xpdCurrent.GetChildren();
            for (int i = 0; i < xpfsoChildren.Length; i++) 
            {
                if (xpfsoChildren[i].IsDirectory())
                {
                    loadDOMList((XPDirectory) xpfsoChildren[i]);
                } 
                else 
                {
                    String sSourcePath = xpfsoChildren[i].GetFullPath();
                    // Only files ending in ".xml" are considered; other files in the tree are
                    // ignored.
                    if (XPStringUtility.EndsWith(sSourcePath, PROV.EXTENSION_XML))
                    {
                        setDOMListEntry(sSourcePath);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the DOM list with a new DOM entry associated with the provided filename.
        /// </summary>
        /// <param name="sFileNameFullPath">The name of the file that a new entry in the DOM list is being created for</param>
        private void setDOMListEntry(String sFileNameFullPath)
        {
            getLogger().Debug(PROV.MSG_DOMLOAD_SOURCE, sFileNameFullPath);
            
            XPDocument docCurrent = null;
            try {
                // Unlike load, no DTD is supplied here. The documents are parsed as they are, so
                // defaulted attributes are not added to the saved files.
                docCurrent = XPBuilder.LoadDocument(sFileNameFullPath);
            } 
            catch(Exception)
            {
                getLogger().Warn(PROV.EXCEPTIONS_XML_READ, sFileNameFullPath);
                docCurrent = null;
            }

            // If null because of failure, just keep going
            if (null == docCurrent) 
            {
                // A file that fails to parse stays out of the DOM list. It is neither updated nor
                // deleted, and elements whose source it is are created in a new document that
                // overwrites it.
                return;
            } 
            // If the root element is not an OpenConfig element, just keep going
            if (0 != XPStringUtility.Compare(PROV.E_DOCUMENT_ELEMENT, docCurrent.GetDocumentElement().GetNodeName()))
            {
                return;
            }

            String sLogicalPath = getLogicalPath(sFileNameFullPath);
            // The key is the logical path, for example "/a/b", the same form elements keep as
            // their source.
            m_xphtDOMList.PutElement(sLogicalPath, docCurrent);
        }

        /// <summary>
        /// Gets the default XPDocument object, either from the DOM list or by creating a new one.
        /// </summary>
        /// <returns>An XPDocument object</returns>
        private XPDocument getDefaultDocument()
        {
            // The default key is "/configuration", which maps to configuration.xml directly under
            // the root.
            if (m_xphtDOMList.ContainsKey(PROV.LOGICAL_PATH_SEPARATOR + PROV.DEFAULT_SOURCE))
            {
                return (XPDocument) (m_xphtDOMList.GetElement(PROV.LOGICAL_PATH_SEPARATOR + PROV.DEFAULT_SOURCE));
            }
            else
            {
                // createNewDocument registers the new document in the list, so later calls return
                // the same instance.
                return createNewDocument(PROV.LOGICAL_PATH_SEPARATOR + PROV.DEFAULT_SOURCE);
            }
        }

        /// <summary>
        /// Retrieves the update node associated with a component or context, creating
        /// an empty node if none exists yet.
        /// </summary>
        /// <param name="mappedElement">The context or component whose node is looked up.</param>
        /// <returns>An XPElement representation of a context or component source</returns>
        private XPElement getUpdateElement(IOKMappedPersistence mappedElement)
        {
            XPDocument docCurrent;
            XPElement eCurrent;
            if (mappedElement.getUseDefaultSource())
            {
                // re-save the element as default
                mappedElement.setSource(PROV.DEFAULT_SOURCE);
                docCurrent = getDefaultDocument();
                eCurrent = getElementNode(docCurrent, mappedElement.getName(), mappedElement.isContext());
                if (null != eCurrent)
                {
                    return eCurrent;
                }
                else
                {
                    // The default is empty if there was no default element
                    return createEmptyNode(docCurrent, mappedElement);
                }
            }
            else
            {
                String sIndexToken = mappedElement.getSource();
                if (m_xphtDOMList.ContainsKey(sIndexToken))
                {
                    docCurrent = (XPDocument) (m_xphtDOMList.GetElement(sIndexToken));
                    eCurrent = getElementNode(docCurrent, mappedElement.getName(), mappedElement.isContext());
                    if (null != eCurrent)
                    {
                        return eCurrent;
                    }

                    // When the element is not in its declared file, every other file is searched
                    // in turn. An element that was found elsewhere is updated where it already
                    // lives, not moved.
                    XPDocument docSource = docCurrent;
                   
                    IXPEnumerator xpeEnumerator = m_xphtDOMList.GetKeys();
                    while (xpeEnumerator.MoveNext())
                    {
                        String sToken = (String) xpeEnumerator.GetCurrent();
                        if (0 != XPStringUtility.Compare(sToken, sIndexToken))
                        {
                            docCurrent = (XPDocument) (m_xphtDOMList.GetElement(xpeEnumerator.GetCurrent()));
                            eCurrent = getElementNode(docCurrent, mappedElement.getName(), mappedElement.isContext());
                            if (null != eCurrent) 
                            {
                                return eCurrent;
                            } 
                        }
                    }
                
                    // A new node is created only when no file holds the element. It goes into the
                    // declared source document.
                    return createEmptyNode(docSource, mappedElement);
                }
                else
                {
                    IXPEnumerator xpeEnumerator = m_xphtDOMList.GetKeys();
                    while (xpeEnumerator.MoveNext())
                    {
                        String sToken = (String) xpeEnumerator.GetCurrent();
                        docCurrent = (XPDocument) (m_xphtDOMList.GetElement(xpeEnumerator.GetCurrent()));
                        eCurrent = getElementNode(docCurrent, mappedElement.getName(), mappedElement.isContext());
                        if (null != eCurrent) 
                        {
                            return eCurrent;
                        } 
                    }
                
                    // if nothing found, create a new Document and put it into the
                    // DOM list
                    XPDocument docNew = createNewDocument(mappedElement.getSource());
                    return createEmptyNode(docNew, mappedElement);
                }
            }        
        }

        /// <summary>
        /// Creates a new, empty document which is also placed into the DOM list for placement
        /// into an XML file later.
        /// </summary>
        /// <param name="sSourceToken">The logical path reference for the new</param>
        /// <returns>An XPdocument</returns>
		private XPDocument createNewDocument(String sSourceToken)
		{
			XPDocument xpdNew = new XPDocument();
			xpdNew.SetEncoding(PROV.DEFAULT_ENCODING);
			
			// Create the root config node, in the config namespace its xmlns attribute declares.
			XPElement eRoot = xpdNew.CreateElementNS(PROV.NS_CONFIG, PROV.E_DOCUMENT_ELEMENT);
            eRoot.SetAttribute(PROV.NAMESPACE_ATTRIBUTE, PROV.NS_CONFIG);
            eRoot.SetAttribute(PROV.NAMESPACE_ATTRIBUTE_XSI, PROV.NS_XSI);
            xpdNew.AppendChild(eRoot);
            // The document is registered here, so every caller's new document is written out
            // during the save.
            m_xphtDOMList.PutElement(sSourceToken, xpdNew);

			return xpdNew;
		}

        /// <summary>
        /// Gets the node in a document that matches the mapped element.
        /// </summary>
        /// <param name="doc">the document to check</param>
        /// <param name="sElementName">the name of the element to look for</param>
        /// <param name="bIsContext">Whether we are looking for a context or component.</param>
        /// <returns>An element node, if found. Null otherwise.</returns>
		private XPElement getElementNode(XPDocument doc, String sElementName, bool bIsContext)
		{
			XPElement eCurrent = doc.GetDocumentElement();

			String sTagType;
			if (bIsContext)
			{
				sTagType = PROV.E_CONTEXT;
			}
			else
			{
				sTagType = PROV.E_COMPONENT;
			}

			// The lookup is namespace-qualified. Elements outside the config namespace are
			// invisible to it, and so to updates and deletions.
			XPNodeList nl = eCurrent.GetElementsByTagNameNS(PROV.NS_CONFIG, sTagType);
			for (int i = 0; i < nl.GetLength(); i++)
			{
				XPElement eNodeCurrent = (XPElement) nl.Item(i);
				// The first element whose name matches is returned; later duplicates in the same
				// file are ignored.
				String sNodeAttribute = eNodeCurrent.GetAttributeNode(PROV.A_NAME).GetValue();
				if (0 == XPStringUtility.Compare(sNodeAttribute, sElementName))
				{
					return eNodeCurrent;
				}
			}

			return null;
		}

        /// <summary>
        /// Creates an empty new node in a document for a context or component.
        /// </summary>
        /// <param name="doc">the document to check</param>
        /// <param name="mappedElement">Description of an element whose empty node we are creating</param>
        /// <returns>A representation of a new XML element in the DOM</returns>
		private XPElement createEmptyNode(XPDocument doc, IOKMappedPersistence mappedElement)
		{
			XPElement eRoot = doc.GetDocumentElement();
			String sName = mappedElement.getName();
			String sType;

			String sTagType;
			if (mappedElement.isContext())
			{
				sTagType = PROV.E_CONTEXT;
			} 
			else
			{
				sTagType = PROV.E_COMPONENT;
				IOKComponent castComponent = (IOKComponent) mappedElement;
				sType = castComponent.getType();
			}

			XPElement eNew = doc.CreateElementNS(PROV.NS_CONFIG, sTagType);

			XPAttr xpaName = doc.CreateAttribute(PROV.A_NAME);
			xpaName.SetValue(mappedElement.getName()); 
            eNew.SetAttributeNode(xpaName);

			if (! mappedElement.isContext())
			{
				XPAttr xpaType = doc.CreateAttribute(PROV.A_TYPE);
				IOKComponent castComponent = (IOKComponent) mappedElement;
				xpaType.SetValue(castComponent.getType());
			}

			// Contexts go before the first existing child, so they stay ahead of components in the
			// file. Components are appended at the end.
			if (mappedElement.isContext() && (eRoot.GetChildNodes().GetLength() > 0))
			{
				eRoot.InsertBefore(eNew, eRoot.GetFirstChild());
			}
			else
			{
				eRoot.AppendChild(eNew);
			}
            
			return eNew;
		}

        /// <summary>
        /// Load configuration root directories into the config service
        /// </summary>
        /// <param name="config">the root to load in</param>
        /// <param name="sRoot">the directory we are loading from</param>
		public virtual void load(IOKConfig config, String sRoot)
        {
            lock(this)
            {
                getLogger().Info(PROV.MSG_LOAD_ROOT, sRoot);
                m_config = config;
                m_sRoot = sRoot;
                // Subscriptions read by an earlier load belong to that load's config.
                m_xpalClientList.Clear();

                // Unlike save, load does not create a missing root; it throws.
                XPDirectory xpdCurrent = new XPDirectory(m_sRoot);
                if (! xpdCurrent.Exists()) {
                    throw new OKConfigProviderReadException("Error in ConfigXMLFileProvider.load- directory '" 
                        + m_sRoot + "' not found");
                }

                //First load in all of the contexts and the components
                loadDirectories(xpdCurrent);

                //Second, set up all of the subscription references
                getLogger().Info(PROV.MSG_SET_SUBSCRIPTIONS);
                // Each component keeps its subscribers as the client element names it held on
                // load.
                setSubscriptions();
            }
        }

        /// <summary> 
        /// Load configuration root's file system into the config service
        /// </summary>
        /// <param name="xpdCurrent">the root  to load in</param>
        private void loadDirectories(XPDirectory xpdCurrent)
        {
            getLogger().Debug(PROV.MSG_LOAD_CURRENT, xpdCurrent.GetName());

            // The root was already checked in load, so this throws only for a directory that
            // vanishes while the tree is walked.
            if (! xpdCurrent.Exists()) {
                throw new OKConfigProviderReadException("Error in ConfigXMLFileProvider.load- directory '"
                    + xpdCurrent.GetFullPath() + "' not found");
            }

            XPFileSystemObject [] xpfsoChildren = xpdCurrent.GetChildren();
            for (int i = 0; i < xpfsoChildren.Length; i++) 
            {
                if (xpfsoChildren[i].IsDirectory())
                {
                    loadDirectories((XPDirectory) xpfsoChildren[i]);
                } 
                else 
                {
                    String sSourcePath = xpfsoChildren[i].GetFullPath();
                    if (XPStringUtility.EndsWith(sSourcePath, PROV.EXTENSION_XML))
                    {
                        loadSource(sSourcePath);
                    }
                }
            }
        }

        /// <summary> 
        /// Load individual source file into the config service
        /// </summary>
        /// <param name="sSourcePath">the path to the source file</param>
        private void loadSource(String sSourcePath)
        {
            getLogger().Debug(PROV.MSG_LOAD_SOURCE, sSourcePath);

            XPDocument docCurrent = null;
            try {
                // The DTD is supplied here, so the document is validated against it during
                // parsing.
                docCurrent = XPBuilder.LoadDocument(sSourcePath, PROV.DTD_DATA, true);
            } 
            catch(Exception)
            {
                getLogger().Warn(PROV.EXCEPTIONS_XML_READ, sSourcePath);
                docCurrent = null;
            }

            // If error parsing has occured, document will return null.  Return from this
            // file to continue parsing other files.
            if (null == docCurrent) 
            {
                return;
            }
            
            XPElement eRoot = docCurrent.GetDocumentElement();

            // get the logical path for this source ...
            String sLogicalPath = getLogicalPath(sSourcePath);

            // Contexts are created before the file's components. A data error in either one aborts
            // the whole load, not just this file.
            try {
                loadApplications(eRoot, sLogicalPath);
            } 
            catch(Exception e)
            {
                throw new OKConfigProviderReadException(PROV.EXCEPTIONS_APPLICATION_READ + sSourcePath + ": " + e.Message);
            }

            try {
                loadComponents(eRoot, sLogicalPath);
            } 
            catch(Exception e)
            {
                throw new OKConfigProviderReadException(PROV.EXCEPTIONS_COMPONENT_READ + sSourcePath + ": " + e.Message);
            }
        }

        /// <summary>
        /// Load all application data from current source file into the config service
        /// </summary>
        /// <param name="eRoot">the root element of the xmlDocument being read from</param>
        /// <param name="sLogicalPath">the current file being read from in logical path format</param>
        private void loadApplications(XPElement eRoot, String sLogicalPath)
        {
            getLogger().Debug(PROV.MSG_LOAD_SOURCE_CONTEXTS, sLogicalPath);
            XPNodeList nl = eRoot.GetElementsByTagNameNS(PROV.NS_CONFIG, PROV.E_CONTEXT);
            for (int i = 0; i < nl.GetLength(); i++)
            {
                XPElement eCurrent = (XPElement) nl.Item(i);
                String sName = eCurrent.GetAttributeNode(PROV.A_NAME).GetValue();
                // The source token records which file to write this context back to on save.
                m_config.createContext(sName, sLogicalPath);
            }
        }

        /// <summary>
        /// Load all Component data from current source file into the config service
        /// </summary>
        /// <param name="eRoot">the root element of the xmlDocument being read from</param>
        /// <param name="sLogicalPath">the current file being read from in logical path format</param>
        private void loadComponents(XPElement eRoot, String sLogicalPath)
        {
            getLogger().Debug(PROV.MSG_LOAD_SOURCE_COMPONENTS, sLogicalPath);

            XPNodeList nl = eRoot.GetElementsByTagNameNS(PROV.NS_CONFIG, PROV.E_COMPONENT);
            for (int i = 0; i < nl.GetLength(); i++)
            {
                XPElement eCurrent = (XPElement) nl.Item(i);
                String sName = eCurrent.GetAttributeNode(PROV.A_NAME).GetValue();
						
                IOKComponent source = m_config.createComponent(sName, sLogicalPath);
                // The type attribute is read unqualified, unlike the xsi:type on values.
                source.setType(eCurrent.GetAttributeNode(PROV.A_TYPE).GetValue());

                // Settings are read before clients. loadClients requires exactly one clients
                // element, so a component without one aborts the load.
                loadSettings(source, eCurrent);
                loadClients(source, eCurrent);
            }
        }

        /// <summary>
        /// Load all setting data from current component into the config service
        /// </summary>
        /// <param name="icCurrent">The current component</param>
        /// <param name="eComponent">The xmlElement currerntly being read from</param>
        private void loadSettings(IOKComponent icCurrent, XPElement eComponent)
        {
            getLogger().Debug(PROV.MSG_LOAD_SOURCE_SETTINGS, icCurrent.getName());
            XPNodeList nl = eComponent.GetElementsByTagNameNS(PROV.NS_CONFIG, PROV.E_SETTING);
            for (int i = 0; i < nl.GetLength(); i++)
            {
                XPElement eCurrent = (XPElement) nl.Item(i);
                String sName = eCurrent.GetAttributeNode(PROV.A_NAME).GetValue();

                IOKSetting source = icCurrent.createSetting(sName);

                loadValue(source, eCurrent);
            }
        }

        /// <summary>
        /// Load Value data from current source file into the config service
        /// </summary>
        /// <param name="isCurrent">The current setting.</param>
        /// <param name="eSetting">The element currently being read from</param>
        private void loadValue(IOKSetting isCurrent, XPElement eSetting)
        {
            XPNodeList nl = eSetting.GetElementsByTagNameNS(PROV.NS_CONFIG, PROV.E_VALUE);
            // Exactly one value element is required; zero or several throw.
            if (1 == nl.GetLength())
            {
                XPElement eCurrent = (XPElement) nl.Item(0);
                // The type is read as the namespaced xsi type, not as the plain "type" attribute.
                XPAttr xpaValueType = eCurrent.GetAttributeNodeNS(PROV.NS_XSI, PROV.A_TYPE);

                String sValue = "";
                XPNodeList nlTextNodes = eCurrent.GetChildNodes();
                // All direct text children are joined, so a value split across several text nodes
                // still reads as one string.
                for (int i = 0; i < nlTextNodes.GetLength(); i++)
				{
					XPNode xpnChild = nlTextNodes.Item(i);
					if (xpnChild.IsTextNode()) 
					{
						sValue += xpnChild.GetNodeValue();
					} 
                }

                try 
                {
                    if (0 == XPStringUtility.Compare(xpaValueType.GetValue(), PROV.VALUE_TYPE_BOOLEAN))
                    {
                        isCurrent.setValue(XPConvert.ToBoolean(sValue));
                    }
                    else if (0 == XPStringUtility.Compare(xpaValueType.GetValue(), PROV.VALUE_TYPE_INTEGER))
                    {
                        isCurrent.setValue(XPConvert.ToInteger(sValue));
                    }
                    else if (0 == XPStringUtility.Compare(xpaValueType.GetValue(), PROV.VALUE_TYPE_FLOAT))
                    {
                        isCurrent.setValue(XPConvert.ToFloat(sValue));
                    }
                    else if (0 == XPStringUtility.Compare(xpaValueType.GetValue(), PROV.VALUE_TYPE_STRING))
                    {
                        isCurrent.setValue(sValue);
                    }
                    else if (0 == XPStringUtility.Compare(xpaValueType.GetValue(), PROV.VALUE_TYPE_DATE))
                    {
                        // Dates are parsed in the culture-invariant layout that save writes with
                        // XPDateTime.ToString(). A value that cannot be read as a date throws an
                        // XPFormatException, reported below as a format error.
                        XPDateFormat fmtDate = XPDateFormat.GetDateTimeInstance(XPDateFormat.DATETIME_SHORT, XPDateFormat.DATETIME_SHORT, new XPLocale(CultureInfo.InvariantCulture), null);
                        fmtDate.ApplyPattern("M/d/yyyy h:mm:ss a");
                        isCurrent.setValue(fmtDate.Parse(sValue));
                    }
                    else
                    {
                        // An unknown type is only logged. The setting stays created, with no value
                        // set.
                        getLogger().Warn(isCurrent.getName() + PROV.EXCEPTIONS_UNSUPPORTED + xpaValueType.GetValue());
                    }
                }
                catch (XPFormatException xpfe)
                {
                   throw new OKConfigProviderReadException(isCurrent.getName() + PROV.EXCEPTIONS_FORMAT + xpfe.Message);
                }
            }
            else if (1 < nl.GetLength())
            {
                throw new OKConfigProviderReadException(PROV.EXCEPTIONS_MULTIPLE_VALUE + isCurrent.getName());
            }
            else 
            {
                throw new OKConfigProviderReadException(PROV.EXCEPTIONS_MISSING_VALUE + isCurrent.getName());
            }
        }

        // CLIENTS

        /// <summary>
        /// Load all Client data from current source file into the config service and create
        /// the Subscrition object mapping
        /// </summary>
        /// <param name="icCurrent">The current component to load clients into</param>
        /// <param name="eComponent">The element we are currently reading from</param>
        private void loadClients(IOKComponent icCurrent, XPElement eComponent)
        {
            XPNodeList nl = eComponent.GetElementsByTagNameNS(PROV.NS_CONFIG, PROV.E_CLIENTS);
            // A component needs exactly one clients element; zero or several abort the load.
            if (1 == nl.GetLength())
            {
                XPElement eCurrent = (XPElement) nl.Item(0);
                loadClientList(icCurrent, eCurrent);
            }
            else 
            {
                throw new OKConfigProviderReadException(PROV.EXCEPTIONS_ILLEGAL_CLIENTS + icCurrent.getName());
            }
        }

        /// <summary>
        /// Load all Client data from current source file into the config service and create
        /// the Subscrition object mapping
        /// </summary>
        /// <param name="icCurrent">The current component to load clients into</param>
        /// <param name="eClients">The element we are currently reading from</param>
        private void loadClientList(IOKComponent icCurrent, XPElement eClients)
        {
            XPNodeList nl = eClients.GetElementsByTagNameNS(PROV.NS_CONFIG, PROV.E_CLIENT);
            for (int i = 0; i < nl.GetLength(); i++)
            {
                XPElement eCurrent = (XPElement) nl.Item(i);
                String sName = eCurrent.GetAttributeNode(PROV.A_NAME).GetValue();

                // Each subscription is stored as "context\ncomponent" in one string and split
                // again in setSubscriptions. For example, "ctxA\ncompB" links context ctxA to
                // component compB.
                String sSub = sName + PROV.INTERNAL_DELIMITER + icCurrent.getName();

                // check for duplications
                if (! m_xpalClientList.Contains(sSub))
                {
                    m_xpalClientList.Add(sSub);
                }
            }
        }

        /// <summary>
        /// Use the Subscriptions ArrayList to set the subscriptions between contexts and
        /// components.
        /// </summary>
        private void setSubscriptions()
        {
            IXPEnumerator xpeCurrent = m_xpalClientList.GetEnumerator();
            while(xpeCurrent.MoveNext())
            { 
                String sToken = (String) xpeCurrent.GetCurrent();
                XPStringTokenizer strTokCurrent = new XPStringTokenizer(sToken, PROV.INTERNAL_DELIMITER);
                String sContextName = strTokCurrent.GetNextElement();
                // The first token is the context name and the second is the component name, the
                // order in which loadClientList built them.
                String sComponentName = strTokCurrent.GetNextElement();

                IOKContext context = m_config.getContext(sContextName);
                IOKComponent component = m_config.getComponent(sComponentName);
                // A client naming a context that was never loaded depends on what getContext
                // returns for an unknown name.
                context.subscribe(component);
            }
        }
        #endregion 

        #region PRIVATE HELPER FUNCTIONS
		/// <summary>
        /// Gets the logical path from the system path.
        /// </summary>
        /// <param name="sFullPath">the system path</param>
        /// <returns>a logical path</returns>
        private String getLogicalPath(String sFullPath)
        {
            // Strip the root off of the path
            String sSubPath = XPStringUtility.Substring(sFullPath, m_sRoot.Length + 1);

            // Break hierarchy into tokens
            XPStringTokenizer xpStrTok = new XPStringTokenizer(sSubPath, XPFileSystemObject.GetPathSeparator());

            // Rebuild path with new format
            String sBuffer = "";
            // The file system separator is turned into "/". For example, root "C:\cfg" and file
            // "C:\cfg\a\b.xml" give "a\b.xml", then "/a/b.xml", then "/a/b" once the extension is
            // cut.
            while (xpStrTok.HasMoreElements()) 
            {
                sBuffer = sBuffer + PROV.LOGICAL_PATH_SEPARATOR + xpStrTok.GetNextElement();
            }

            // Cut off ".xml" extension
            sBuffer = XPStringUtility.Substring(sBuffer, 0, sBuffer.Length - PROV.EXTENSION_XML.Length);

            return sBuffer;
        }

        /// <summary>
        /// Gets the system path from the logical path.
        /// </summary>
        /// <param name="sLogicalPath">the logical path</param>
        /// <returns>the system path</returns>
        private String getSystemPath(String sLogicalPath)
        {
            // This is the inverse of getLogicalPath. For example, "/a/b" becomes "/a/b.xml", then
            // "\a\b.xml", then the root plus "\a\b.xml".
            String sBuffer = sLogicalPath + PROV.EXTENSION_XML;

            XPStringTokenizer xpStrTok = new XPStringTokenizer(sBuffer, PROV.LOGICAL_PATH_SEPARATOR);

            String sHierarchyBuffer = "";

            while (xpStrTok.HasMoreElements()) 
            {
                sHierarchyBuffer = sHierarchyBuffer + XPFileSystemObject.GetPathSeparator() + xpStrTok.GetNextElement();
            }

            sHierarchyBuffer = m_sRoot + sHierarchyBuffer;

            return sHierarchyBuffer;
        }
        #endregion PRIVATE HELPER FUNCTIONS
    }
}
