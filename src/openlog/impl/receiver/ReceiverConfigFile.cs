using System;

using com.dalrilia.openkernel.log;
using com.dalrilia.openlog.impl.levels;
using com.dalrilia.openlog.impl.util;
using com.dalrilia.openlog.receiver;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.xml.dom;

namespace com.dalrilia.openlog.impl.receiver
{
	/**
	 * The ReceiverConfigFile class contains methods to asynchronously load from
	 * and to save to an xml configuration file compliant with an internally
	 * defined XML format.
	 */
	public class ReceiverConfigFile
	{

		public const string DOCUMENT_ROOT						= "configuration";
		public const string FILTERS_ELEMENT						= "filters";
		public const string SERVER_NAME_ATTRIBUTE				= "server";

		private const string COMPONENT_ELEMENT					= "component";
		private const string COMPONENT_NAME_ATTRIBUTE			= "name";
		private const string LEVEL_ELEMENT						= "level";
		private const string LEVEL_VALUE_ATTRIBUTE				= "value";
		private const string LEVEL_ENABLED_ATTRIBUTE			= "enabled";
		private const string SERVER_ENABLED_ATTRIBUTE			= "enabled";
		private const string SERVER_RESTRICTED_ATTRIBUTE		= "restrict-to-local";

		/// <summary>
		/// Only one monitoring thread is ever created; later calls to startFileMonitoringThread
		/// retarget it with setFile instead of starting another.
		/// </summary>
		private static XPThread m_fileMonitoringThreadWrapper		= null;
		private static FileMonitoringThread m_fileMonitoringThread	= null;


		//****************************	UTILITY METHODS ****************************

		/**
		 * Save the options to the provided stream writer.
		 */
		public static void saveToOutputStream(XPOutputStreamWriter writer)
		{
			XPDocument xmlDocument = new XPDocument();
			XPElement root = xmlDocument.CreateElement(DOCUMENT_ROOT);
			xmlDocument.AppendChild(root);
			saveToDOM(xmlDocument);
			XMLUtils.WriteDocumentToStream(writer, xmlDocument);
		}


		/**
		 * Save the options to the configuration file.
		 * Note: This method silently ignores errors.
		 */
		public static void saveToConfigFile(string strFileName)
		{
			// A missing or unreadable file is not fatal here: the document stays null and a fresh
			// one with an empty root is built below, so the save still writes a file.
			XPDocument xmlDocument = null;
			try
			{
				xmlDocument = XPBuilder.LoadDocument(strFileName);

			}
			catch (Exception e)
			{
				LogLogger.logMessage(2,
						"Unable to read file. A new configuration file will be written to: "
								+ strFileName + ". " + e.Message);
				// We can ignore this error.
			}

			XPElement root 				= null;

			if(null != xmlDocument)
			{
				root = xmlDocument.GetDocumentElement();
			}

			// Covers both a failed load and a document that parsed without a root element.
			if(null == root)
			{
				xmlDocument = new XPDocument();
				root = xmlDocument.CreateElement(DOCUMENT_ROOT);
				xmlDocument.AppendChild(root);
			}

			// Existing filters elements are stripped before writing so each application appears
			// once; every other child of the root is kept as it was in the file.
			XPNodeList list = root.GetChildNodes();
			int n = (list == null) ? 0 : list.GetLength();
			if (n > 0)
			{
				for (int i = 0; i < list.GetLength(); i++)
				{
					XPNode node = list.Item(i);

					if (node != null && node.IsElementNode())
					{
						XPElement element = (XPElement) node;
						string nodeName = element.GetNodeName();

						if (XPStringUtility.EqualsIgnoreCase(FILTERS_ELEMENT, nodeName))
						{
							root.RemoveChild(node);
							// RemoveChild shortens the live child list, so the index is stepped
							// back to revisit the slot the next sibling moved into. Without this,
							// adjacent filters elements would be skipped and written twice.
							i--;
						}
					}
				}
			}

			// Runs after the old filters are removed, so the file reflects only the applications
			// registered now.
			saveToDOM(xmlDocument);
			// Write failures are logged and swallowed; callers get no signal that the save failed.
			try
			{
				XMLUtils.WriteDocumentToFile(strFileName, xmlDocument);
			}
			catch (Exception e)
			{
				LogLogger.logMessage(2,
						"Exception while writing XML document to file.", e);
			}
		}


		/**
		 * Add the filter elements of all applications to the document root.
		 */
		private static void saveToDOM(XPDocument xmlDocument)
		{
			XPElement filterTypeElement = xmlDocument.GetDocumentElement();

			// A null array from the manager is treated as no applications, which leaves the root
			// with no filters elements.
			SenderApplication[] arrApps = OLReceiveManager.getApplications();
			int nApps = (arrApps == null) ? 0 : arrApps.Length;

			for(int a = 0; a < nApps; a++)
			{
				SenderApplication app = arrApps[a];
				addServerElementToRoot(app, filterTypeElement, xmlDocument);
			}
		}

		/**
		  * Add a server element (and components contained therein) to a parent
		  * xml element, in this case the root of the document.
		  *
		  *
		  * @param server A SenderApplication to add to the xml doc
		  * @param rootElement An xml element to which the server element will be added as a child
		  * @param xmlDocument The xml document which contains the server and root elements
		  */
		 private static XPElement addServerElementToRoot(
				SenderApplication server,
				XPElement rootElement,
				XPDocument xmlDocument)
		 {
			 XPElement serverElement = xmlDocument.CreateElement(FILTERS_ELEMENT);

			 string strName = server.GetApplicationName();

			 serverElement.SetAttribute(SERVER_NAME_ATTRIBUTE, strName);
			 // Written as the enabled attribute on the filters element; when it is read back, a
			 // missing attribute defaults to enabled.
			 serverElement.SetAttribute(SERVER_ENABLED_ATTRIBUTE, XPConvert.ToString(server.IsEnabled()));
			 serverElement.SetAttribute(SERVER_RESTRICTED_ATTRIBUTE, XPConvert.ToString(server.isRestrictedToLocal()));

			 addComponentElementsToServer(server.GetComponents(), serverElement, xmlDocument);
			 rootElement.AppendChild(serverElement);

			 return serverElement;
		 }


		 /**
		  * Add a component element (and the associated level elements contained
		  * therein) to a parent xml element.
		  *
		  * @param arrComponents An array of OpenLogServerComponent objects
		  * @param serverElement An xml element to which the component elements will be added as children
		  * @param doc The xml document which will contain the component elements and the server element
		  */
		 private static void addComponentElementsToServer(
				 		OpenLogServerComponent[] arrComponents,
				 		XPElement serverElement,
					    XPDocument doc)
		 {
			 // Throws if GetComponents returns null; an empty array yields a filters element with
			 // no component children.
			 for(int i = 0; i < arrComponents.Length; ++i)
			 {
				 OpenLogServerComponent component = arrComponents[i];

				 XPElement componentElement = doc.CreateElement(COMPONENT_ELEMENT);
				 componentElement.SetAttribute(COMPONENT_NAME_ATTRIBUTE, component.GetName());
				 serverElement.AppendChild(componentElement);

				 addFlagElementsToComponent(component, componentElement, doc);
			 }
		 }


		/**
		 * Add level elements containing the "enabled" status of each of the OpenLog
		 * logging levels to an xml element for the a component.
		 *
		 *
		 * @param component An instance of an OpenLogServerComponent
		 * @param componentElement An xml element of a component
		 * @param doc The xml document containing the component element
		 */
		 private static void addFlagElementsToComponent(
				 		OpenLogServerComponent component,
				 		XPElement componentElement,
					    XPDocument doc)
		 {
			 // One level element is written for each of the eight standard levels, so a saved file
			 // always states every level explicitly rather than relying on the load default of
			 // false.
			 XPElement debugElement = doc.CreateElement(LEVEL_ELEMENT);
			 debugElement.SetAttribute(LEVEL_VALUE_ATTRIBUTE, StandardLevelUtils.DEBUG_NAME);
			 debugElement.SetAttribute(LEVEL_ENABLED_ATTRIBUTE, XPConvert.ToString(component.IsDebugEnabled()));
			 componentElement.AppendChild(debugElement);

			 XPElement infoElement = doc.CreateElement(LEVEL_ELEMENT);
			 infoElement.SetAttribute(LEVEL_VALUE_ATTRIBUTE, StandardLevelUtils.INFO_NAME);
			 infoElement.SetAttribute(LEVEL_ENABLED_ATTRIBUTE, XPConvert.ToString(component.IsInfoEnabled()));
			 componentElement.AppendChild(infoElement);

			 XPElement warnElement = doc.CreateElement(LEVEL_ELEMENT);
			 warnElement.SetAttribute(LEVEL_VALUE_ATTRIBUTE, StandardLevelUtils.WARN_NAME);
			 warnElement.SetAttribute(LEVEL_ENABLED_ATTRIBUTE, XPConvert.ToString(component.IsWarnEnabled()));
			 componentElement.AppendChild(warnElement);

			 XPElement errorElement = doc.CreateElement(LEVEL_ELEMENT);
			 errorElement.SetAttribute(LEVEL_VALUE_ATTRIBUTE, StandardLevelUtils.ERROR_NAME);
			 errorElement.SetAttribute(LEVEL_ENABLED_ATTRIBUTE, XPConvert.ToString(component.IsErrorEnabled()));
			 componentElement.AppendChild(errorElement);

			 XPElement fatalElement = doc.CreateElement(LEVEL_ELEMENT);
			 fatalElement.SetAttribute(LEVEL_VALUE_ATTRIBUTE, StandardLevelUtils.FATAL_NAME);
			 fatalElement.SetAttribute(LEVEL_ENABLED_ATTRIBUTE, XPConvert.ToString(component.IsFatalEnabled()));
			 componentElement.AppendChild(fatalElement);

	 		 XPElement actionElement = doc.CreateElement(LEVEL_ELEMENT);
			 actionElement.SetAttribute(LEVEL_VALUE_ATTRIBUTE, StandardLevelUtils.ACTION_NAME);
			 actionElement.SetAttribute(LEVEL_ENABLED_ATTRIBUTE, XPConvert.ToString(component.IsActionEnabled()));
			 componentElement.AppendChild(actionElement);

	 		 XPElement performanceElement = doc.CreateElement(LEVEL_ELEMENT);
			 performanceElement.SetAttribute(LEVEL_VALUE_ATTRIBUTE, StandardLevelUtils.PERFORMANCE_NAME);
			 performanceElement.SetAttribute(LEVEL_ENABLED_ATTRIBUTE, XPConvert.ToString(component.IsPerformanceEnabled()));
			 componentElement.AppendChild(performanceElement);

	 		 XPElement functionalElement = doc.CreateElement(LEVEL_ELEMENT);
			 functionalElement.SetAttribute(LEVEL_VALUE_ATTRIBUTE, StandardLevelUtils.FUNCTION_NAME);
			 functionalElement.SetAttribute(LEVEL_ENABLED_ATTRIBUTE, XPConvert.ToString(component.IsFunctionEnabled()));
			 componentElement.AppendChild(functionalElement);
		 }

		 //*************************** LOADING METHODS ****************************

		/**
		 * @param fileName The string name of the file that the settings will be read from
		 * @return true if the file existed and was parseable, false if not
		 */
		public static bool loadFromConfigFile(string fileName)
		{
			XPDocument xmlDocument = null;
			try
			{
				xmlDocument = XPBuilder.LoadDocument(fileName);
			}
			catch (Exception e)
			{
				LogLogger.logMessage(2,
					"Unable to open xml configuration file: " + fileName + ". "
					        + e.Message);
				return false;
			}

			// Load and parse failures return false without changing any application, so a bad edit
			// to the file leaves the current filters in place.
			if (xmlDocument == null)
			{
				LogLogger.logMessage(2,
						"Unable parse xml configuration file: ", fileName);
				return false;
			}

			XPElement rootElement = xmlDocument.GetDocumentElement();

			if (rootElement == null)
			{
				LogLogger
						.logMessage(
								2,
								"No root xml node found in xml configuration file: ",
								fileName);
				return false;
			}

			// Returns true even if every filters element inside failed to load, because
			// loadFromDOMDoc only reports failure for a missing document or root.
			return loadFromDOMDoc(xmlDocument);
		}

		/**
		 * This method will synchronously read settings from an xml configuration
		 * string in the proper format. It will fail silently in order
		 * to not inhibit the progress of the server in any way.
		 * @param xmlString The string that contains the xml settings
		 * @return true if the file was valid xml, false if not
		 */
		public static bool loadFromConfigXMLString(string xmlString)
		{
			XPDocument xmlDocument = null;
			try
			{
				xmlDocument = XPBuilder.LoadDocumentFromString(xmlString);
			}
			catch (Exception)
			{
				LogLogger.logMessage(2,
						"Unable to parse xml configuration string: ", xmlString);
				return false;
			}

			if (xmlDocument == null)
			{
				LogLogger.logMessage(2,
						"Unable parse document from xml configuration string: ",
						xmlString);
				return false;
			}

			XPElement rootElement = xmlDocument.GetDocumentElement();

			if (rootElement == null)
			{
				LogLogger
						.logMessage(
								2,
								"No root xml node found in xml configuration string: ",
								xmlString);
				return false;
			}

			return loadFromDOMDoc(xmlDocument);
		}

		/**
		 * This method accepts an xml document as its only parameter and looks for
		 * the filters element in order to configure receiving. It will look for server
		 * elements contained within the filters element and then load settings for those
		 * specific servers and their components.
		 *
		 *
		 * @param doc An XPDocument that contains the root of the xml of configuration settings
		 * @return true if the document was processed, false if the document or its root is missing
		 */
		private static bool loadFromDOMDoc(XPDocument doc)
		{
			if (doc == null)
			{
				LogLogger.logMessage(2,
						"Invalid argument. doc is null");
				return false;
			}

			XPElement rootElement = doc.GetDocumentElement();

			if (rootElement == null)
			{
				LogLogger.logMessage(2,
						"Invalid argument. rootElement is null");
				return false;
			}

			// Each filters element is loaded in its own try block, so one bad application (for
			// example an empty server name) does not stop the others from loading.
			IXPList filterElements = XMLUtils.FindAllElements(FILTERS_ELEMENT, rootElement);

			for (int i = 0; i < filterElements.GetSize(); i++)
			{
				XPElement filter = (XPElement) filterElements.GetElement(i);
				try
				{
					// Loading from a document always registers the application, creating it if it
					// does not exist yet.
					bool registerApplication = true;
					defineApplicationFromElement(filter, registerApplication);
				}
				catch (Exception e)
				{
					LogLogger.logMessage(2,
							"Unable to load one of the filter elements. " + e.Message);
				}
			}

			return true;
		}

		/**
		 * This method will load server settings from a passed xml server element
		 * that contains elements for components. This method will create the server
		 * if it does not exist.
		 *
		 * @param serverElement The xml element node for a specific server containing information settings
		 * @return The SenderApplication object that was created from the server element or that already exists
		 */
		public static SenderApplication defineApplicationFromElement(
				XPElement serverElement, bool registerApplication)
		{
			string appName = serverElement.GetAttribute(SERVER_NAME_ATTRIBUTE);

			if(string.IsNullOrEmpty(appName))
			{
				throw new OKLogInvalidNameException("The server attribute may not be empty.");
			}

			// A missing enabled attribute means enabled, and a missing restrict-to-local attribute
			// means not restricted.
			bool defaultEnabled = true;
			bool isEnabled = XMLUtils.getBooleanAtrribute(serverElement, SERVER_ENABLED_ATTRIBUTE, defaultEnabled);

			bool defaultRestricted = false;
			bool isRestricted = XMLUtils.getBooleanAtrribute(serverElement, SERVER_RESTRICTED_ATTRIBUTE, defaultRestricted);

			SenderApplication application;

			if(registerApplication)
			{
				application = OLReceiveManager.defineApplication(appName, isEnabled, isRestricted);
			}
			else
			{
				// When not registering, settings go onto the shared disabled instance, and only
				// restrict-to-local is applied to it; the enabled attribute is read but not
				// applied.
				application = OLReceiveManager.getDisabledApplicationInstance();
				application.setRestrictedToLocal(isRestricted);
			}

			if(null != application)
			{
				XPNodeList nodeList = serverElement.GetChildNodes();

				for(int i = 0; i < nodeList.GetLength(); i++)
				{
					XPNode node = nodeList.Item(i);

					if(node is XPElement)
					{
						XPElement element = (XPElement) node;
						if(XPStringUtility.EqualsIgnoreCase(element.GetNodeName(), COMPONENT_ELEMENT))
						{
							string strComp = element.GetAttribute(COMPONENT_NAME_ATTRIBUTE);
							// Components not known to the application are skipped silently rather
							// than created.
							if(null != strComp)
							{
								OpenLogServerComponent component = application.GetServerComponent(strComp);
								if(null != component)
								{
									loadComponentSettingsFromElement(component, element);
								}
							}
						}
					}
				}
			}
			return application;
		}


		/**
		 * Start the thread that allows the configuration of OpenLog via the special configuration
		 * xml file format.  This thread monitors the file for changes and reloads
		 * configuration whenever a change appears.
		 *
		 * @param strFileName	The name of the file that OpenLog will load settings from
		 * 						whenever the file is changed
		 */
		public static void startFileMonitoringThread(string strFileName)
		{
			// Not synchronized; two threads calling this at once for the first time could each
			// create a monitor.
			if(null == m_fileMonitoringThreadWrapper)
			{
				m_fileMonitoringThread = new FileMonitoringThread(strFileName);
				m_fileMonitoringThreadWrapper = new XPThread(m_fileMonitoringThread);
				// The thread runs as a background thread so its endless loop does not keep the
				// process alive.
				m_fileMonitoringThreadWrapper.SetBackground(true);
				m_fileMonitoringThreadWrapper.SetPriority(XPThreadPriority.BELOW_NORMAL);
				m_fileMonitoringThreadWrapper.SetName("OpenLog file monitoring thread " + strFileName);
				m_fileMonitoringThreadWrapper.Start();
			}
			else
			{
				m_fileMonitoringThread.setFile(strFileName);
			}
		}


		/*
		 * Load levels from an xml element that is NOT the document root, but instead
		 * contains level elements.
		 *
		 * @param componentInterface The receiver component instance that is associated with the settings
		 * @param componentElement The xml element node that contains the level settings as child nodes
		 */
		private static void loadComponentSettingsFromElement(
				OpenLogServerComponent componentInterface, XPElement componentElement)
		{
			XPNodeList levelNodeList = componentElement.GetChildNodes();
			for (int i = 0; i < levelNodeList.GetLength(); i++)
			{
				// NOTE: So far this is only used for the OLComponent class.  we could make this interface based when settings change
				OLComponent component = (OLComponent) componentInterface;
				XPNode node = levelNodeList.Item(i);

				if (node.IsElementNode())
				{
					XPElement element = (XPElement) node;
					if (XPStringUtility.EqualsIgnoreCase(element.GetNodeName(), LEVEL_ELEMENT))
					{
						string strEnabled = element.GetAttribute(LEVEL_ENABLED_ATTRIBUTE);
						// A level with no enabled attribute is turned off, not left unchanged.
						bool boolEnabled = false;
						if (null != strEnabled)
						{
							boolEnabled = XPConvert.ToBoolean(strEnabled);
						}

						string strLevel = element.GetAttribute(LEVEL_VALUE_ATTRIBUTE);
						if (null != strLevel)
						{
							if (XPStringUtility.EqualsIgnoreCase(strLevel, StandardLevelUtils.DEBUG_NAME))
							{
								component.enableLoggingLevel(OKLogLevels.DEBUG, boolEnabled);
							}
							else if (XPStringUtility.EqualsIgnoreCase(strLevel, StandardLevelUtils.INFO_NAME))
							{
								component.enableLoggingLevel(OKLogLevels.INFO, boolEnabled);
							}
							else if (XPStringUtility.EqualsIgnoreCase(strLevel, StandardLevelUtils.WARN_NAME))
							{
								component.enableLoggingLevel(OKLogLevels.WARN, boolEnabled);
							}
							else if (XPStringUtility.EqualsIgnoreCase(strLevel, StandardLevelUtils.ERROR_NAME))
							{
								component.enableLoggingLevel(OKLogLevels.ERROR, boolEnabled);
							}
							else if (XPStringUtility.EqualsIgnoreCase(strLevel, StandardLevelUtils.FATAL_NAME))
							{
								component.enableLoggingLevel(OKLogLevels.FATAL, boolEnabled);
							}
							else if (XPStringUtility.EqualsIgnoreCase(strLevel, StandardLevelUtils.ACTION_NAME))
							{
								component.enableLoggingLevel(OKLogLevels.ACTION, boolEnabled);
							}
							else if (XPStringUtility.EqualsIgnoreCase(strLevel, StandardLevelUtils.FUNCTION_NAME))
							{
								component.enableLoggingLevel(OKLogLevels.FUNCTION, boolEnabled);
							}
							else if (XPStringUtility.EqualsIgnoreCase(strLevel, StandardLevelUtils.PERFORMANCE_NAME))
							{
								component.enableLoggingLevel(OKLogLevels.PERFORMANCE, boolEnabled);
							}
							else
							{
								LogLogger.logMessage(2, "OpenLog warning:  Encountered unrecognized level value " + strLevel + " in the XML.");
							}
						}
					}
				}
			}
		}
	}


	/**
	 * Polls the configuration file and reloads the settings whenever it changes.
	 */
	internal class FileMonitoringThread : IXPRunnable
	{
		private const int FILE_POLLING_INTERVAL_MS = 1000;
		private XPFile m_file;
		private long m_lLastModified;

		public FileMonitoringThread(string fileName)
		{
			m_file = new XPFile(fileName);
			// The starting timestamp is taken at construction, so the monitor does not react to
			// the file as it already exists, only to changes made after this point.
			m_lLastModified = m_file.GetLastModifiedTime().GetTimeInMilliSeconds();
		}

		public virtual void setFile(string fileName)
		{
			lock (this)
			{
				m_file = new XPFile(fileName);
				// The timestamp is reset under the same lock that wasFileModified uses, so a
				// switch of files is not mistaken for a modification.
				m_lLastModified = m_file.GetLastModifiedTime().GetTimeInMilliSeconds();
			}
		}

		 public virtual void run()
		 {
			 for(;;)
			 {
				 // The loop sleeps before it first checks, so the earliest reload comes about one
				 // second after start, and changes are seen at that 1000 ms resolution.
				 XPThread.Sleep(FILE_POLLING_INTERVAL_MS);
				 if(true == wasFileModified())
				 {
					 onFileModified();
				 }
			 }
		 }

		 private void onFileModified()
		 {
			 // The reload happens outside the lock, so setFile is not blocked while the file is
			 // being parsed.
			 ReceiverConfigFile.loadFromConfigFile(m_file.GetFullPath());
		 }

		 private bool wasFileModified()
		 {
			 lock (this)
			 {
				 long lCurrentLastModified = m_file.GetLastModifiedTime().GetTimeInMilliSeconds();
				 // Only a newer timestamp triggers a reload; a file restored with an older
				 // timestamp is ignored.
				 if(lCurrentLastModified > m_lLastModified)
				 {
					 m_lLastModified = lCurrentLastModified;
					 return true;
				 }
				 return false;
			 }
		 }
	}
}
