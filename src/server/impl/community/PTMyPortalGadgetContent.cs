namespace com.dalrilia.server.impl.community
{
	using System;
	using XPArrayList = com.dalrilia.openfoundation.util.XPArrayList;
	using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
	using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;
	using XPException = com.dalrilia.openfoundation.util.XPException;
	using XPAssert = com.dalrilia.openfoundation.util.XPAssert;
	using XPHashtable = com.dalrilia.openfoundation.util.XPHashtable;
	using XPSystem = com.dalrilia.openfoundation.util.XPSystem;
	using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;
	using Global = com.dalrilia.server.impl.core.Global;
	using InternalSession = com.dalrilia.server.impl.core.InternalSession;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
	using PTBase = com.dalrilia.server.impl.core.PTBase;
	using PTLocalizable = com.dalrilia.server.impl.core.PTLocalizable;
	using GadgetCache = com.dalrilia.server.impl.portlet.GadgetCache;
	using GadgetCacheEntry = com.dalrilia.server.impl.portlet.GadgetCacheEntry;
	using PTUserInterfaceCache = com.dalrilia.server.impl.webservice.PTUserInterfaceCache;
	using PTException = com.dalrilia.server.marshalers.PTException;
	using IPTAdminSettings = com.dalrilia.server.IPTAdminSettings;
	using IPTCommunityInfo = com.dalrilia.server.IPTCommunityInfo;
	using IPTCommunityManager = com.dalrilia.server.IPTCommunityManager;
	using IPTGadget = com.dalrilia.server.IPTGadget;
	using IPTGadgetInfo = com.dalrilia.server.IPTGadgetInfo;
	using IPTMyPortalGadgetContent = com.dalrilia.server.IPTMyPortalGadgetContent;
	using IPTMyPortalGadgetInfo = com.dalrilia.server.IPTGadgetInfo;
	using IPTQueryResult = com.dalrilia.server.IPTQueryResult;
	using IPTSession = com.dalrilia.server.IPTSession;
	using IPTState = com.dalrilia.server.IPTState;
	using IPTStates = com.dalrilia.server.IPTStates;
	using IPTSubPortalInfo = com.dalrilia.server.IPTSubPortalInfo;
	using IPTUnknown = com.dalrilia.server.IPTUnknown;
	using IPTUserInterface = com.dalrilia.server.IPTUserInterface;
	using IPTWebService = com.dalrilia.server.IPTWebService;
	/// <summary>
	/// <para>Implementations of IPTMyPortalGadgetContent provide the programmatic interface
	/// to access the gadget content of a My Page.  Each instance contains all of the gadget
	/// content for a single My Page.  It provides the means to iterate through each gadget
	/// on the page.
	/// </para>
	/// </summary>
	/// <seealso cref= IPTMyPortalGadgetContent </seealso>
	/// <seealso cref= PTMyPortalGadgetInfo </seealso>
	public class PTMyPortalGadgetContent : PTBase, IPTMyPortalGadgetContent, IPTUnknown
	{
		/// <summary>
		/// This key names the entry in the app data state that holds the collapsed gadget ids.
		/// </summary>
		public const System.String PT_APPDATASTATEOBJECT_COLLAPSEDGADGETS = "CollapsedGadgets";
		private XPArrayList m_arrGadgetContent;
		private InternalSession m_InternalSession;
		private IPTSession m_UserSession;
		private IPTStates m_States;
		private IPTUserInterface m_UserInterface;
		private XPHashtable m_tableCollapsedGadgetIDs;
		private XPHashtable m_tableAlreadySeenGadgetIDs;
		private System.Object m_objAppDataStateObject;
		private int m_nMode;
		private int m_nPageContainerClassID;
		private int m_nPageContainerObjectID;
		private bool m_bIsFirstPageInContainer;
		private int m_nPageID;
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTMyPortalGadgetContent));
		/// <summary>
		/// Constructs an instance
		/// 
		/// </summary>
		public PTMyPortalGadgetContent() : base()
		{
			// The mode defaults to 1 until Init replaces it. It is passed to every provider call.
			m_nMode = 1;
			m_tableCollapsedGadgetIDs = new XPHashtable();
			m_tableAlreadySeenGadgetIDs = new XPHashtable();
		}

		/// <summary>
		/// <para>Initializes the instance.  This must be called after the constructor.
		/// <p>
		/// 
		/// </para>
		/// </summary>
		/// <param name="ptIS">A valid InternalSession object
		/// 
		/// </param>
		/// <param name="nPageID">The page id
		/// 
		/// </param>
		/// <param name="nPageContainerClassID">The page container class id
		/// 
		/// </param>
		/// <param name="nPageContainerObjectID">The page container object id
		/// 
		/// </param>
		/// <param name="bIsFirstPageInContainer">Whether the this page is the first page in the container.  If
		/// this value is true, we will get the mandatory portlets.
		/// 
		/// </param>
		/// <param name="qrRegularGadgets">An IPTQueryResult that must conform to the MyPages query processor's
		/// specifications for columns and data formats.  
		/// 
		/// Specifically, the query result must have the following formats:
		/// 
		/// 1.  Each item of the query result must contain all of the following properties
		/// converted to a human readable format:
		/// PTProperty.GadgetId
		/// PTProperty.Alignment
		/// PTProperty.GadgetName
		/// PTProperty.GadgetType
		/// PTProperty.TopicPosition
		/// PTProperty.LastModified
		/// 
		/// </param>
		/// <param name="objAppDataStateObject">The return value of IPTStates.GetAsObject( PT_APPDATASTATEOBJECT ), where
		/// PT_APPDATASTATEOBJECT resides in the PTPageModeler interface.  This value gets passed to the entire gadget
		/// API when a gadget get its content.
		/// 
		/// </param>
		/// <param name="strUserInterfaceID">
		/// The unique id of the user interface used by this portal
		/// 
		/// 
		/// 
		/// </param>
		/// <seealso cref= PTMyPortalGadgetInfo </seealso>
		public virtual void  Init(InternalSession ptIS, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, bool bIsFirstPageInContainer, IPTQueryResult qrRegularGadgets, System.Object objAppDataStateObject, System.String strUserInterfaceID, int nMode)
		{
			Init(ptIS, nPageID, nPageContainerClassID, nPageContainerObjectID, bIsFirstPageInContainer, qrRegularGadgets, objAppDataStateObject, strUserInterfaceID, nMode, true);
		}
		
		/// <summary>Initializes the instance.  The addHeaderAndFooter parameter controls
		/// whether the header and footer will be included in the gadget content.
		/// </summary>
		public virtual void  Init(InternalSession ptIS, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, bool bIsFirstPageInContainer, IPTQueryResult qrRegularGadgets, System.Object objAppDataStateObject, System.String strUserInterfaceID, int nMode, bool bAddHeaderAndFooter)
		{
			// -------------------------------------------------------
			// Check Inputs
			// -------------------------------------------------------
			m_InternalSession = ptIS;
			XPAssert.AssertArgumentNotNull("PTMyPortalGadgetContent.Init: InternalSession was null", m_InternalSession);
			m_UserSession = ptIS.GetSession();
			XPAssert.AssertArgumentNotNull("PTMyPortalGadgetContent.Init: PTSession was null", m_UserSession);
			// If app data state is null, just pass it along.
			m_nPageContainerClassID = nPageContainerClassID;
			m_nPageContainerObjectID = nPageContainerObjectID;
			m_nPageID = nPageID;
			m_bIsFirstPageInContainer = bIsFirstPageInContainer;
			m_nMode = nMode;
			m_objAppDataStateObject = objAppDataStateObject;
			// Init can run again on the same instance. The content array and the seen-id table
			// are rebuilt, but the collapsed table is created only in the constructor and keeps
			// its earlier entries.
			m_arrGadgetContent = null;
			m_tableAlreadySeenGadgetIDs = new XPHashtable();
			
			// -------------------------------------------------------
			// Prepare the GadgetGadgetsforThisSession
			// -------------------------------------------------------
			
			
			// Calculate how many regular gadgets there are.
			int nCommRegularGadgetsCount = 0;
			if (null != qrRegularGadgets)
			{
				nCommRegularGadgetsCount = qrRegularGadgets.RowCount();
			}
			
			// Get the mandatory portlets
			IPTQueryResult qrMandatoryGadgets = null;
			int nCommMandatoryGadgetsCount = 0;
			// Mandatory gadgets are queried only for container class 518, and only for the first
			// page in the container.
			if (m_nPageContainerClassID == 518 && bIsFirstPageInContainer)
			{
				qrMandatoryGadgets = ptIS.GetSession().GetMyPages().QueryMandatoryGadgets();
				nCommMandatoryGadgetsCount = qrMandatoryGadgets.RowCount();
			}
			
			// Compute Header and Footer Counts
			int nSubPortalHeaderFooterGadgetsCount = 0;
			int gadgetHeaderID = 0;
			int gadgetFooterID = 0;
			// For class 512, header and footer ids come from the community info. Any id that is
			// not positive falls back to the current user's cached subportal info. If the
			// community info cannot be opened, no header or footer is added.
			if (m_nPageContainerClassID == 512)
			{
				IPTCommunityManager communities = (IPTCommunityManager) ptIS.GetSession().GetCommunities();
				IPTCommunityInfo CommunityInfo = communities.CachedOpenCommunityInfo(m_nPageContainerObjectID, false);
				if (CommunityInfo == null)
				{
					if (logger.IsInfoEnabled())
					{
						logger.Info("PTMyPortalGadgetContent.Init: unable to open the community info for community {0}.  Will skip getting the header and footer.", (long) m_nPageContainerObjectID);
					}
				}
				else
				{
					// Get the header and footer gadget ids
					
					if (bAddHeaderAndFooter)
					{
						gadgetHeaderID = CommunityInfo.GetHeaderID();
						gadgetFooterID = CommunityInfo.GetFooterID();
						
						// if necessary, try to pick up values from the subportal info
						if (gadgetHeaderID <= 0 || gadgetFooterID <= 0)
						{
							IPTSubPortalInfo cachedSubPortalInfo = ptIS.GetSession().GetSessionInfo().GetCurrentUserCachedSubPortalInfo();
							
							// if it's not found, skip getting the header and footer gadgets and power on.  It's not worth
							// killing this request just to display the portal.
							if (cachedSubPortalInfo == null)
							{
								if (logger.IsInfoEnabled())
								{
									logger.Info("PTMyPortalGadgetContent.Init: unable to open the subportal info object.  Will skip getting the header and footer.");
								}
							}
							else
							{
								if (gadgetHeaderID <= 0)
								{
									gadgetHeaderID = cachedSubPortalInfo.GetHeaderID();
								}
								if (gadgetFooterID <= 0)
								{
									gadgetFooterID = cachedSubPortalInfo.GetFooterID();
								}
							}
						}
					}
				}
			}
			else // not a community...it's a subportal
			{
				IPTSubPortalInfo cachedSubPortalInfo = ptIS.GetSession().GetSessionInfo().GetCurrentUserCachedSubPortalInfo();
				if (cachedSubPortalInfo == null)
				{
					if (logger.IsInfoEnabled())
					{
						logger.Info("PTMyPortalGadgetContent.Init: unable to open the subportal info object.  Will skip getting the header and footer.");
					}
				}
				else
				{
					if (bAddHeaderAndFooter)
					{
						gadgetHeaderID = cachedSubPortalInfo.GetHeaderID();
						gadgetFooterID = cachedSubPortalInfo.GetFooterID();
					}
				}
			}
			
			// Only positive ids count. A zero or negative id adds neither the count nor an entry.
			if (gadgetFooterID > 0)
			{
				nSubPortalHeaderFooterGadgetsCount++;
			}
			if (gadgetHeaderID > 0)
			{
				nSubPortalHeaderFooterGadgetsCount++;
			}
			
			// If there are no regular, mandatory, header or footer gadgets, the array is created
			// empty. GetCount then returns 0, and BeginProcessing loops over nothing.
			if (nCommMandatoryGadgetsCount > 0 || nCommRegularGadgetsCount > 0 || nSubPortalHeaderFooterGadgetsCount > 0)
			{
				// Create the argGadgetsforThisSession
				m_arrGadgetContent = new XPArrayList(nCommRegularGadgetsCount + nCommMandatoryGadgetsCount + nSubPortalHeaderFooterGadgetsCount);
				
				// Create the collapsed gadget hashtable
				CreateCollapsedGadgetsMap();
				
				
				// While creating each GadgetGadgetforThisSession,
				// we need to take into account the threshold time.
				XPDateTime dtThresholdXPDateTime = new XPDateTime(XPSystem.GetCurrentTimeMilliSec() - 15000);
				// Mandatory gadgets come first and get a threshold of 15 seconds before now.
				// Regular gadgets follow and use Global.INVALID_DATE. The array index carried
				// through these calls, and through AddHeaderOrFooter, keeps the header and footer
				// after all query rows.
				int nPutAt = PutGadgetsInContentArray(qrMandatoryGadgets, 0, dtThresholdXPDateTime, true);
				nPutAt = PutGadgetsInContentArray(qrRegularGadgets, nPutAt, Global.INVALID_DATE, false);
				
				// Now add the header and footer, which aren't in the query results
				if (nSubPortalHeaderFooterGadgetsCount > 0)
				{
					int hdrFtrCount = 0;
					if (gadgetHeaderID > 0)
					{
						nPutAt = AddHeaderOrFooter(gadgetHeaderID, 3, nPutAt);
						hdrFtrCount++;
					}
					if (gadgetFooterID > 0)
					{
						nPutAt = AddHeaderOrFooter(gadgetFooterID, 4, nPutAt);
					}
				}
			}
			else
			{
				m_arrGadgetContent = new XPArrayList();
			}
			
			// get the states
			m_States = m_UserSession.GetStates();
			
			// if there is no user interface this session, just set nulls
			if (null == strUserInterfaceID || (strUserInterfaceID.Equals("")))
			{
				m_UserInterface = null;
			}
			else
			{
				m_UserInterface = PTUserInterfaceCache.PT_USERINTERFACE_CACHE.GetObject(m_UserSession, strUserInterfaceID);
			}
			
			// Begin async processing
			BeginProcessing();
		}
		
		/// <summary>Returns the count of gadgets in this session
		/// 
		/// </summary>
		/// <returns> The number of gadgets for this session.
		///  
		/// </returns>
		public virtual int GetCount()
		{
			try
			{
				return m_arrGadgetContent.GetSize();
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetCount"});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		/// <summary> Finds the gadget that has the specified GadgetID.
		/// </summary>
		/// <param name="nGadgetID">The id of the gadget to find.
		/// </param>
		/// <returns>The index in the array of gadgets that contains the gadget with
		/// the specified id.  -1 if this content does not contain the specified
		/// gadget id.
		/// </returns>
		public virtual int Find(int nGadgetID)
		{
			try
			{
				int nCount = m_arrGadgetContent.GetSize();
				GadgetContentObject curGadgetContentObject;
				
				for (int ndx = 0; ndx < nCount; ndx++)
				{
					curGadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(ndx);
					if (nGadgetID == curGadgetContentObject.nGadgetID)
					{
						return ndx;
					}
				}
				
				return - 1;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.Find", "nGadgetID", nGadgetID});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		/// <summary>Returns a GadgetID of the gadget
		/// 
		/// </summary>
		/// <param name="nIndex">The index where the gadget's info can be found.
		/// </param>
		/// <returns> A GadgetID of the gadget
		///  
		/// </returns>
		public virtual int GetGadgetID(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				return gadgetContentObject.nGadgetID;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetGadgetID", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		/// <summary>Returns the name of the gadget
		/// 
		/// </summary>
		/// <param name="nIndex">The index where the gadget's info can be found.
		/// 
		/// </param>
		/// <returns> The gadget name
		/// 
		/// </returns>
		public virtual System.String GetGadgetName(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				return gadgetContentObject.strGadgetName;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetGadgetName", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		/// <summary>Returns a gadget's alignment
		/// 
		/// </summary>
		/// <param name="nIndex">The index where the gadget's info can be found.
		/// 
		/// </param>
		/// <returns> 1, 2, 3, or 4 depending on whether the gadget is
		/// a left, right, header, or footer gadget.
		/// 
		/// </returns>
		public virtual int GetGadgetAlignment(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				return gadgetContentObject.nGadgetAlignment;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetGadgetAlignment", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		/// <summary>Returns the IPTGadget interface of the gadget found at this index.
		/// Could return null if the cache can not get the gadget.  Typically,
		/// the cache can not get the gadget because for whatever reason the gadget
		/// was disabled or removed.  It will
		/// always return a valid value in a normal situation.
		/// 
		/// </summary>
		/// <param name="nIndex">The index where the gadget's info can be found.
		/// 
		/// </param>
		/// <returns> A a stateful web object that provides reference to the gadget's data model.
		/// 
		/// </returns>
		public virtual IPTGadget GetGadget(int nIndex)
		{
			try
			{
				// InitGadgetEntry is called here again. For an entry that was already cached, it
				// returns at once.
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				try
				{
					InitGadgetEntry(nIndex);
				}
				catch (PTException)
				{
					if (logger.IsWarnEnabled())
					{
						logger.Warn("PTMyPortalGadgetContent.GetGadget:  Unable to init the gadget entry for " + nIndex + ".");
					}
					return null;
				}
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				return gadgetContentObject.ptGadget;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetGadget", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		
		/// <summary>Returns true if the gadget is enabled, false if not.
		/// 
		/// </summary>
		/// <param name="nIndex">The index where the gadget's info can be found.
		/// 
		/// </param>
		/// <returns> A gadget's enabled status.
		/// 
		/// </returns>
		public virtual bool GetEnabled(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject curGadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				return curGadgetContentObject.bEnabled;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetEnabled", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		/// <summary>Returns the gadget column.  0 means use gadget alignment default.  1 means left column. 
		/// 2 means right column.
		/// 
		/// </summary>
		/// <param name="nIndex">The index where the gadget's info can be found.
		/// 
		/// </param>
		/// <returns> the gadget column
		/// 
		/// </returns>
		public virtual int GetGadgetColumn(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				return gadgetContentObject.nGadgetColumn;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetGadgetColumn", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		/// <summary>Returns the array that is the content from a gadget.  The content can come from the
		/// cache, or from the gadget itself.
		/// 
		/// </summary>
		/// <param name="nIndex">The index where the gadget's info can be found.
		/// 
		/// </param>
		/// <returns> an array or rows of returned items; the 0'th element of an array is the name of the
		/// property;  the 1'st element of the array is the value of the property
		/// 
		/// </returns>
		public virtual System.Object[][] GetContent(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				
				// A disabled or collapsed gadget throws here instead of returning content. Callers
				// are expected to use GetCollapsedOrErrorContent for such gadgets.
				if (!gadgetContentObject.bEnabled)
				{
					ThrowException("Portlet is disabled " , - 2147203534);
				}
				
				// Only a negative hrError counts as a failure. The message recorded during
				// BeginProcessing is included in the exception.
				if (gadgetContentObject.hrError < 0)
				{
					ThrowException("Error getting Portlet content: " + gadgetContentObject.strError, gadgetContentObject.hrError);
				}
				
				System.Object[][] props = gadgetContentObject.ptAsyncGadgetProvider.GetHTMLText(m_nMode, m_UserSession, gadgetContentObject.ptGadgetInfo, m_States, (IPTAdminSettings) null, m_objAppDataStateObject, m_UserInterface);
				
				// if null, return right away.
				if (props == null)
				{
					// adjust the supports personalization flag so that the gadget won't be shown as supporting personalization
					gadgetContentObject.nSupportsPersonalization = gadgetContentObject.nSupportsPersonalization & 128;
					return null;
				}
				
				// if there is an error object, don't mess with it.
				int nLastIndex = props[0].Length - 1;
				System.Object valProperty0;
				System.Object valProperty1;
				int nProperty0 = XPConvert.ToInteger(valProperty0 = props[0][nLastIndex]);
				if (nProperty0 == 5)
				{
					// set the gadget name to the header of the error object
					System.Object temp_Object;
					temp_Object = props[1][nLastIndex];
					System.String strGadgetName = XPConvert.ToString(valProperty1 = temp_Object);
					gadgetContentObject.strGadgetName = strGadgetName;
				}
				
				return props;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetContent", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		
		/// <summary>Returns the topic position of the gadget
		/// 
		/// </summary>
		/// <param name="nIndex">The index where the gadget's info can be found.
		/// 
		/// </param>
		/// <returns> An Topic Position
		/// 
		/// </returns>
		public virtual int GetTopicPos(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				return gadgetContentObject.nTopicPos;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetTopicPos", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		
		
		/// <summary>Returns the UUID of the gadget.  May return null if the gadget was disabled
		/// or some other error occurred during initialization.
		/// 
		/// </summary>
		/// <param name="nIndex">The index where the gadget's info can be found.
		/// </param>
		/// <returns>The UUID of the gadget.
		///  
		/// </returns>
		public virtual System.String GetGadgetUUID(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				return gadgetContentObject.strUUID;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetGadgetUUID", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <returns> Whether the gadget's title bar should be avoided if at all possible.
		/// 
		/// </returns>
		public virtual bool GetSuppressTitleBar(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				
				// A null gadget is normal for a disabled entry. A warning is logged only when the
				// entry is still enabled.
				if (null == gadgetContentObject.ptGadget)
				{
					if (gadgetContentObject.bEnabled) // Otherwise, we will throw it out the door.
					{
						if (logger.IsWarnEnabled())
						{
							logger.Warn("Error in PTMyPortalGadgetContent.GetSuppressTitleBar.  Gadget object is null, possibly because the user does not have access to the gadget.");
						}
					}
					return false;
				}
				
				return gadgetContentObject.ptGadget.GetSuppressTitleBar();
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetSuppressTitleBar", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <returns> Whether the gadget should include a help button
		/// 
		/// </returns>
		public virtual bool GetHasHelpURL(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				
				int nSupports = gadgetContentObject.nSupportsPersonalization;
				// Bit 8 of the option flags marks a help URL.
				return !(0 == (nSupports & 8));
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetHasHelpURL", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <returns> true if the gadget has an option to support a refresh button, or the
		/// content cache to expire it and allow it to be refreshed.
		/// 
		/// </returns>
		public virtual bool GetHasRefreshButton(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				
				int nSupports = gadgetContentObject.nSupportsPersonalization;
				// Bit 128 of the option flags marks refresh support. This is the only bit kept
				// after a failure.
				return !(0 == (nSupports & 128));
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetHasRefreshButton", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <returns> The disabled message of the gadget.
		/// 
		/// </returns>
		public virtual System.String GetDisabledMessage(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				
				return gadgetContentObject.strDisabledMessage;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetDisabledMessage", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		
		/// <summary>
		/// 
		/// </summary>
		/// <returns> Whether the gadget supports this user interface
		/// 
		/// </returns>
		public virtual bool GetSupportsUserInterface(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				// if there is no user interface, you know the gadget supports it.
				if (null == m_UserInterface)
				{
					return true;
				}
				try
				{
					InitGadgetEntry(nIndex);
				}
				catch (PTException)
				{
					if (logger.IsWarnEnabled())
					{
						logger.Warn("PTMyPortalGadgetContent.GetSupportsUserInterface:  Unable to init the gadget entry for " + nIndex + ".");
					}
					return false;
				}
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				
				// get the decision from the web service
				return gadgetContentObject.ptWebService.GetSupportsUserInterface(m_UserInterface.GetUniqueID());
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetSupportsUserInterface", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		
		/// <summary>
		/// 
		/// </summary>
		/// <returns> A bit field of options the gadget supports.
		/// 
		/// </returns>
		public virtual int GetSupportsPersonalization(int nIndex)
		{
			try
			{
				CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
				
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				
				return gadgetContentObject.nSupportsPersonalization;
			}
			catch (System.Exception exc)
			{
				System.String strErrorMsg = Global.DescribeFuncForError(exc, new System.Object[]{"PTMyPortalGadgetContent.GetSupportsPersonalization", "nIndex", nIndex});
				logger.Warn(exc, strErrorMsg);
				throw XPException.GetInstance(strErrorMsg, exc);
			}
		}
		
		private void  CheckValidIndex(int nIndex, int nCount)
		{
			// Valid indexes run from 0 to nCount - 1. An out-of-range index throws, and the public
			// getters wrap that exception.
			if (nIndex < 0 || nIndex >= nCount)
			{
				ThrowException("PTMyPortalGadgetInfo: Invalid index", - 2147024809);
			}
		}
		
		/// <summary> Returns the collapsed version of the gadget found at this index.
		/// 
		/// </summary>
		/// <param name="nIndex">The index in the array of gadgets.
		/// 
		/// </param>
		/// <returns> the collapsed version of the gadget found at the specified index.
		/// </returns>
		public virtual System.Object[][] GetCollapsedOrErrorContent(int nIndex)
		{
			CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
			
			GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
			
			// if the gadget was not properly cached, just return
			// null, and thus trigger an error message in the front
			// end.
			if (null == gadgetContentObject.ptAsyncGadgetProvider || null == gadgetContentObject.ptGadgetInfo)
			{
				return null;
			}
			else
			{
				// Whether the gadget is collapsed is read from the table after mandatory ids were
				// removed, so a mandatory gadget is never passed as collapsed.
				bool bCollapsed = m_tableCollapsedGadgetIDs.ContainsKey(gadgetContentObject.nGadgetID);
				return gadgetContentObject.ptAsyncGadgetProvider.GetCollapsedOrErrorContent(m_objAppDataStateObject, gadgetContentObject.ptGadgetInfo, bCollapsed);
			}
			
		}
		
		/*
		* Processes the gadgets
		*/
		public virtual void  BeginProcessing()
		{
			int nCount = m_arrGadgetContent.GetSize();
			for (int nIndex = 0; nIndex < nCount; nIndex++)
			{
				GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
				
				System.String strError;
				
				// init the info.
				try
				{
					InitGadgetEntry(nIndex);
				}
				catch (PTException e)
				{
					// An empty exception message is replaced by a generic text, so the stored
					// error is never blank.
					if (e.GetMessage().Equals(""))
					{
						strError = "Data failed to load.  Please contact the system administrator.";
					}
					else
					{
						strError = e.GetMessage();
					}
					gadgetContentObject.strError = strError;
					gadgetContentObject.hrError = e.GetErrorCode();
					// make sure that the supports personalization flag doesn't indicate that it's open
					gadgetContentObject.nSupportsPersonalization = gadgetContentObject.nSupportsPersonalization & 128;
					continue;
				}
				
				// begin the gadget
				try
				{
					int nGadgetAlignment = gadgetContentObject.nGadgetAlignment;
					// We must adjust the gadget alignment.
					if (nGadgetAlignment == 1 && gadgetContentObject.nGadgetColumn == 1)
						nGadgetAlignment = 2;
					PTMyPortalGadgetInfo _ptGadgetInfo = new PTMyPortalGadgetInfo(gadgetContentObject.ptGadgetCacheSite, m_InternalSession, m_nPageID, m_nPageContainerClassID, m_nPageContainerObjectID, nGadgetAlignment);
					IPTGadgetInfo ptGadgetInfo = _ptGadgetInfo;
					gadgetContentObject.ptGadgetInfo = ptGadgetInfo;
					
					// The gadget info is created even for a disabled or collapsed gadget, so
					// GetCollapsedOrErrorContent can still render it. Only enabled gadgets are
					// started.
					if (!gadgetContentObject.bEnabled)
					{
						continue;
					}
					
					// A non-zero result from the provider marks the entry as failed. GetContent
					// throws only for negative hrError values.
					gadgetContentObject.hrError = gadgetContentObject.ptAsyncGadgetProvider.BeginProcessing(m_nMode, m_UserSession, ptGadgetInfo, m_States, (IPTAdminSettings) null, m_objAppDataStateObject, m_UserInterface);
					
					if (gadgetContentObject.hrError != 0)
					{
						gadgetContentObject.strError = "Gadget Provider was unable to begin processing for this gadget. Please contact your system administrator.";
						// make sure that the supports personalization flag doesn't indicate that it's open
						gadgetContentObject.nSupportsPersonalization = gadgetContentObject.nSupportsPersonalization & 128;
					}
				}
				catch (PTException e)
				{
					gadgetContentObject.strError = "Error beginning processing of this portlet: " + e.GetMessage();
					gadgetContentObject.hrError = e.GetErrorCode();
					// make sure that the supports personalization flag doesn't indicate that it's open
					gadgetContentObject.nSupportsPersonalization = gadgetContentObject.nSupportsPersonalization & 128;
				}
				catch (System.Exception e)
				{
					gadgetContentObject.strError = "Error beginning processing of this gadget. Please contact System Administrator.";
					// An unexpected exception is recorded on the entry instead of being rethrown,
					// so one failing gadget does not stop the loop over the others.
					gadgetContentObject.hrError = - 2147203533;
					// make sure that the supports personalization flag doesn't indicate that it's open
					gadgetContentObject.nSupportsPersonalization = gadgetContentObject.nSupportsPersonalization & 128;
					logger.Warn(e, gadgetContentObject.strError);
				}
			}
		}
		
		/// <summary>Initializes the gadget entry, which will fetch
		/// the gadget from the cache.
		/// </summary>
		/// <param name="nIndex">The index of the gadget entry to cache.
		/// </param>
		private void  InitGadgetEntry(int nIndex)
		{
			// The entry is filled under the object's synchronize lock. Calls from BeginProcessing,
			// GetGadget and GetSupportsUserInterface can reach the same entry, and bCached makes
			// every call after the first one return at once.
			System.Object synchLock;
			System.Threading.Monitor.Enter(synchLock = GetSynchronizeLock());
			
			try
			{
				long nStartTimer = logger.PerformanceBegin();
				try
				{
					CheckValidIndex(nIndex, m_arrGadgetContent.GetSize());
					
					GadgetContentObject gadgetContentObject = (GadgetContentObject) m_arrGadgetContent.GetElement(nIndex);
					
					// return if the entry is cached already
					if (gadgetContentObject.bCached)
						return;
					
					// get the piece of information we need to ask the cache for
					// the portlet
					int nGadgetID = gadgetContentObject.nGadgetID;
					XPDateTime dt = gadgetContentObject.dtLastModified;
					
					/*
					* Call the Gadget Cache to get a hold
					* of the portlet
					*/
					try
					{
						// The cache is asked with the row's last-modified date. For headers and
						// footers that date is Global.INVALID_DATE.
						GadgetCacheEntry ptGadgetCacheSite = (GadgetCacheEntry) GadgetCache.CACHE_INSTANCE.FindOrCreateObjectLastMod(nGadgetID, m_InternalSession, dt);
						if (ptGadgetCacheSite == null)
						{
							// A missing cache entry is reported as a PTException with this code.
							// BeginProcessing and GetGadget catch it and record it for that index.
							ThrowException("Could not find portlet cache entry.  User may not have access to this portlet: " + nGadgetID, - 2147205120);
						}
						
						gadgetContentObject.ptAsyncGadgetProvider = ptGadgetCacheSite.GetGadgetProvider(m_InternalSession);
						gadgetContentObject.ptGadgetCacheSite = ptGadgetCacheSite;
						
						gadgetContentObject.ptWebService = (IPTWebService) ptGadgetCacheSite.GetWebService();
						
						// if the gadget has been disabled, just stop the show as soon as you know the gadget
						// has been disabled.
						if (!gadgetContentObject.bEnabled)
						{
							return ;
						}
						
						gadgetContentObject.ptGadget = (IPTGadget) ptGadgetCacheSite.GetGadget();
						gadgetContentObject.ptGadgetInfo = null;
						gadgetContentObject.bCached = true;
						gadgetContentObject.strError = "";
						gadgetContentObject.hrError = 0;
						
						// get the enabled state directly from the cache.
						gadgetContentObject.bEnabled = ptGadgetCacheSite.GetEnabled();
						gadgetContentObject.strDisabledMessage = ptGadgetCacheSite.GetDisabledMessage();
						gadgetContentObject.strUUID = ptGadgetCacheSite.GetGadgetUUID();
						// get the gadget provider's option flags - maybe gadgets should support more than the web service options
						if (gadgetContentObject.bEnabled)
						{
							// Option flags are copied only while the cache entry reports the
							// gadget as enabled. Otherwise they keep the 0 set when the entry was
							// built.
							gadgetContentObject.nSupportsPersonalization = ptGadgetCacheSite.GetSupportsPersonalization();
						}
					}
					catch (XPException xpe)
					{
						// An XPException from the cache is turned into a PTException, which is the
						// type that callers of this method catch.
						ThrowException(xpe, xpe.Message, - 2147467259);
					}
				}
				finally
				{
					logger.PerformanceEnd("InitGadgetEntryPerf", nStartTimer);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(synchLock);
			}
		}
		
		private void  CreateCollapsedGadgetsMap()
		{
			// A null app data state leaves the collapsed table empty, so no gadget is treated as
			// collapsed.
			if (m_objAppDataStateObject != null)
			{
				IPTState curState = (IPTState) m_objAppDataStateObject;
				System.Object[] astrCollapsedGadgetIDs = (System.Object[]) curState.GetAsObject(PT_APPDATASTATEOBJECT_COLLAPSEDGADGETS);
				if (astrCollapsedGadgetIDs != null)
				{
					for (int i = 0; i < astrCollapsedGadgetIDs.Length; i++)
					{
						// param should be an integer
						m_tableCollapsedGadgetIDs.PutElement(astrCollapsedGadgetIDs[i], "");
					}
				}
			}
		}
		
		/// <summary>Gets the PTCommunityGadget array out of the query result processor and
		/// puts them into the supplied array.
		/// 
		/// </summary>
		/// <param name="ptQR">The query r...T.
		/// 
		/// </param>
		/// <param name="nStartAt">The n sta...
		/// 
		/// </param>
		/// <param name="xpdtGoodEnoughForMe">The xpdt goo...
		/// 
		/// </param>
		/// <param name="bIsMandatoryPortlets">determine if the Portlets are Mandatory or  regular</param>
		private int PutGadgetsInContentArray(IPTQueryResult ptQR, int nStartAt, XPDateTime xpdtGoodEnoughForMe, bool bIsMandatoryPortlets)
		{
			if (null == ptQR)
			{
				return nStartAt;
			}
			
			int nQRRowCount = ptQR.RowCount();
			
			int nPutAt = 0;
			int numberSkipped = 0;
			// Build the argGadgetsforThisSession
			for (int idx = 0; idx < nQRRowCount; idx++)
			{
				GadgetContentObject curGadget = new GadgetContentObject();
				
				
				// Fill the Gadget with the PTCommunityGadget properties.  Note
				// that each column index is correct with respect to the query
				// result, vs. the array created in MyPortalCreate.qpc.
				curGadget.nGadgetID = ptQR.ItemAsInt(idx, 1);
				
				// A gadget id that an earlier call already placed is skipped. Mandatory gadgets
				// are put in first, so a mandatory gadget that also appears among the regular rows
				// keeps its mandatory entry and the collapse handling that goes with it.
				if (m_tableAlreadySeenGadgetIDs.ContainsKey(curGadget.nGadgetID))
				{
					numberSkipped++;
					continue;
				}
				
				// The key is recorded before the rest of the row is read. Any later row with the
				// same id, in this query result or a later one, is dropped.
				m_tableAlreadySeenGadgetIDs.PutElement(curGadget.nGadgetID, nPutAt);
				
				curGadget.nGadgetAlignment = ptQR.ItemAsInt(idx, 524288);
				// The column property is optional in the query result. When it is absent, the
				// column is 0.
				if (ptQR.ContainsPropID(16777216))
				{
					curGadget.nGadgetColumn = ptQR.ItemAsInt(idx, 16777216);
				}
				else
				{
					curGadget.nGadgetColumn = 0;
				}
				
				
				// default to true -- later it can be set to false
				curGadget.bEnabled = true;
				curGadget.nSupportsPersonalization = 0;
				curGadget.strUUID = null;
				
				// Localize the gadget name (if localizable), for displaying
				System.String dbStringGadgetName = ptQR.ItemAsString(idx, 16);
				System.String gadgetLocalizedStringName = PTLocalizable.GetLocalizedNameFromCacheStatic(43, curGadget.nGadgetID, true, m_InternalSession, dbStringGadgetName);
				curGadget.strGadgetName = gadgetLocalizedStringName;
				
				curGadget.dtLastModified = ptQR.ItemAsXPDateTime(idx, 128);
				curGadget.dtGoodEnoughForMe = xpdtGoodEnoughForMe;
				curGadget.nGadgetType = ptQR.ItemAsInt(idx, 4194304);
				
				// We need to be careful when we get the topic position,
				// because the value might be null.  If it is null, we
				// will just put it in the first topic position.
				object objTopicPos = ptQR.ItemAsObject(idx, 67108864);
				// A null topic position, or one that comes back as a string, is placed in position
				// 0. Only a non-string value is read with ItemAsInt.
				if (objTopicPos == null || objTopicPos is System.String)
				{
					curGadget.nTopicPos = 0;
				}
				else
				{
					curGadget.nTopicPos = ptQR.ItemAsInt(idx, 67108864);
				}
				
				// if the gadget has been collapsed, take notice
				if (m_tableCollapsedGadgetIDs.ContainsKey(curGadget.nGadgetID))
				{
					// in the case of mandatory portlets, there is special processing
					if (bIsMandatoryPortlets)
					{
						// remove the mandatory gadget from the table of collapsed portlets, so when it's fetched by the user,
						// it will show up
						m_tableCollapsedGadgetIDs.RemoveElement(curGadget.nGadgetID);
						if (logger.IsInfoEnabled())
						{
							logger.Debug("PTMyPortalGadgetContent.PutGadgetsInContentArray: found that gadget {0} has been collapsed by the user, but it was mandatory.  Therefore, this gadget will be processed.", (long) curGadget.nGadgetID);
						}
					}
					else
					{
						if (logger.IsInfoEnabled())
						{
							logger.Debug("PTMyPortalGadgetContent.PutGadgetsInContentArray: found that gadget {0} has been collapsed by the user.  Therefore, this gadget will not be processed.", (long) curGadget.nGadgetID);
						}
						// A collapsed regular gadget stays in the array but is marked disabled.
						// BeginProcessing then skips starting it, and GetContent throws for it.
						curGadget.bEnabled = false;
					}
				}
				
				// Add the ptCommunityGadget to the array
				m_arrGadgetContent.Add(curGadget);
			}
			// The returned index counts only the rows actually appended, so duplicate gadget ids
			// do not leave gaps. For example, starting at 2 with 5 rows of which 1 was skipped
			// gives 6. The next caller continues from there.
			return nStartAt + nQRRowCount - numberSkipped;
		}
		
		/// <summary>Create a Gadget Object and put it into the content array,
		/// thereby appending it to the end.  This operation complements
		/// PutGadgetsInContentArray().
		/// 
		/// </summary>
		/// <param name="nGadgetID">The gadget ID
		/// </param>
		/// <param name="nGadgetAlignment">The header or footer alignment
		/// </param>
		/// <param name="nStartAt">The index in the array to put the gadget.  Should be
		/// 1 more than the last index of a portlet gadget in the array.
		/// </param>
		private int AddHeaderOrFooter(int nGadgetID, int nGadgetAlignment, int nStartAt)
		{
			// Only alignment 3 (header) and 4 (footer) are accepted.
			if (nGadgetAlignment != 3 && nGadgetAlignment != 4)
			ThrowException("Serious error -- the gadget must be of type header or footer.", - 2147467259);
			
			GadgetContentObject curGadget = new GadgetContentObject();
			
			
			curGadget.nGadgetID = nGadgetID;
			curGadget.nGadgetAlignment = nGadgetAlignment;
			curGadget.nGadgetColumn = 0;
			// if the gadget id is invalid, mark as disabled and get out.
			if (nGadgetID < 0)
			{
				curGadget.bEnabled = false;
			}
			
			// name the header and footer
			if (nGadgetAlignment == 3)
			{
				curGadget.strGadgetName = "Header";
			}
			else
			{
				curGadget.strGadgetName = "Footer";
			}
			
			// force the async cache to refresh the object because it's a header/footer gadget, not
			// a real one, per se.
			XPDateTime xlm = Global.INVALID_DATE;
			curGadget.dtLastModified = xlm;
			
			// Create a date time object that is in the past, forcing
			// the cache to always update this gadget.
			XPDateTime dtThresholdXPDateTime = new XPDateTime(XPSystem.GetCurrentTimeMilliSec() - 15000);
			curGadget.dtGoodEnoughForMe = dtThresholdXPDateTime;
			curGadget.nGadgetType = 0;
			curGadget.nTopicPos = 0;
			
			// default to true -- later it can be set to false
			curGadget.bEnabled = true;
			
			// we silently put this into the collection at the end.
			// Add the ptCommunityGadget to the array
			if (m_arrGadgetContent.GetSize() > nStartAt)
			{
				m_arrGadgetContent.SetElement(nStartAt, curGadget);
			}
			else
			{
				m_arrGadgetContent.Add(curGadget);
			}
			
			return nStartAt + 1;
		}
	}
}
