/*
 * Holds a card's refresh schedule: last-refreshed, next-refresh and expiration dates, a refresh
 * rate and a missing-document deletion delay each kept as a units/number pair, and a
 * check-link-only flag with a marker that says whether the flag was ever set. The getters and
 * setters read and write the public fields directly, and the object-typed overloads cast to
 * XPDateTime and delegate to the typed ones. Apart from the constructor and Serialize, each public
 * method wraps its body in a try/catch that builds an error description, logs it as a warning and
 * rethrows it wrapped in an XPException. Serialize moves the fields to and from a property bag
 * under fixed keys, and saving can change in-memory state as well as writing it.
 */
namespace com.dalrilia.server.impl.directory
{
	using System;
	using com.dalrilia.openfoundation.util;
	using XPStringUtility = com.dalrilia.openfoundation.util.XPStringUtility;
	using com.dalrilia.openkernel.log;
    using com.dalrilia.openlog;
	using Global = com.dalrilia.server.impl.core.Global;
	using PTBasePersist = com.dalrilia.server.impl.core.PTBasePersist;
    using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;

	public class PTCardRefreshInfo : PTBasePersist, IPTCardRefreshInfo, IPTUnknown
	{
		
		/// <summary>
		/// One shared logger for the class, tagged with the Directory component; every catch block
		/// in this class writes its warning through it.
		/// </summary>
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTCardRefreshInfo));
		

		/// <summary>
		/// Resets every field to zero, false or null, the same values the field initializers
		/// already give, so a new instance has no dates, zero rate and delay pairs, and an unmarked
		/// check-link-only flag.
		/// </summary>
		public PTCardRefreshInfo() : base()
		{
			m_lRefreshRateUnits = 0;
			m_lRefreshRateNumber = 0;
			m_lMissingDocDeletionDelayUnits = 0;
			m_lMissingDocDeletionDelayNumber = 0;
			m_bCheckLinkOnly = false;
			m_bValidCheckLinkOnly = false;
			m_dateLastRefreshedDate = null;
			m_vdtNextRefreshDate = null;
			m_vdtExpirationDate = null;
		} //ns:PTCardRefreshInfo

		//----------------------------------------------------------------------
		// Interface IPTCardRefreshInfo
		//----------------------------------------------------------------------
		public virtual XPDateTime GetCardLastRefreshedDate()
		{
			try
			{
				return m_dateLastRefreshedDate;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardLastRefreshedDate");
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardLastRefreshedDate


		public virtual void SetCardLastRefreshedDate(XPDateTime dtLastRefreshedDate)
		{
			try
			{
				m_dateLastRefreshedDate = dtLastRefreshedDate;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.SetCardLastRefreshedDate", "dtLastRefreshedDate", (XPDateTime) dtLastRefreshedDate);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:SetCardLastRefreshedDate


		public virtual XPDateTime GetCardNextRefreshDateAsXPDateTime()
		{
			try
			{
				return m_vdtNextRefreshDate;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardNextRefreshDateAsXPDateTime");
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardNextRefreshDateAsXPDateTime


		public virtual object GetCardNextRefreshDateAsObject()
		{
			try
			{
				// Delegates to the typed getter, so a null next-refresh date comes back as a null
				// object.
				return GetCardNextRefreshDateAsXPDateTime();
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardNextRefreshDateAsObject");
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardNextRefreshDateAsObject


		public virtual void SetCardNextRefreshDate(XPDateTime vdtNextRefreshDate)
		{
			try
			{
				// The object cast makes this a reference null check whatever == operator
				// XPDateTime may define; both branches store the same reference, so null simply
				// clears the date.
				if ((object) vdtNextRefreshDate == null)
				{
					m_vdtNextRefreshDate = null;
				}
				else
				{
					m_vdtNextRefreshDate = vdtNextRefreshDate;
				}
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.SetCardNextRefreshDate", "vdtNextRefreshDate", (XPDateTime) vdtNextRefreshDate);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:SetCardNextRefreshDate


		public virtual void SetCardNextRefreshDate(object oNextRefreshDate)
		{
			try
			{
				// A null argument passes through the cast unchanged and clears the date; any
				// object that is not an XPDateTime fails the cast with an InvalidCastException,
				// which the catch below logs and rethrows wrapped.
				SetCardNextRefreshDate((XPDateTime) oNextRefreshDate);
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.SetCardNextRefreshDate", "oNextRefreshDate", oNextRefreshDate);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:SetCardNextRefreshDate


		public virtual void GetCardRefreshRate(object plTimeUnits, object plNumber)
		{
			try
			{
				// This getter always fails: the exception thrown here is caught by the handler
				// below, so callers receive it logged and wrapped in an XPException, and the two
				// out-style parameters are never written.
				throw ThrowException("Deprecated method", unchecked((int)0x80004001));
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardRefreshRate", "plTimeUnits", plTimeUnits, "plNumber", plNumber);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardRefreshRate


		/// <summary>
		/// Both values are stored as given with no range check; the units value is only passed
		/// through by this class and the pair is read back by GetCardRefreshSetting, the individual
		/// getters and Serialize.
		/// </summary>
		public virtual void SetCardRefreshRate(int lTimeUnits, int lNumber)
		{
			try
			{
				m_lRefreshRateUnits = lTimeUnits;
				m_lRefreshRateNumber = lNumber;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.SetCardRefreshRate", "lTimeUnits", lTimeUnits, "lNumber", lNumber);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:SetCardRefreshRate


		public virtual void GetCardMissingDocumentDeletionDelay(object plTimeUnits, object plNumber)
		{
			try
			{
				// Like GetCardRefreshRate, this always fails and reaches the caller as a logged,
				// wrapped XPException.
				throw ThrowException("Deprecated method", unchecked((int)0x80004001));
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardMissingDocumentDeletionDelay", "plTimeUnits", plTimeUnits, "plNumber", plNumber);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardMissingDocumentDeletionDelay


		/// <summary>
		/// Stored without validation, the same way SetCardRefreshRate stores its pair.
		/// </summary>
		public virtual void SetCardMissingDocumentDeletionDelay(int lTimeUnits, int lNumber)
		{
			try
			{
				m_lMissingDocDeletionDelayUnits = lTimeUnits;
				m_lMissingDocDeletionDelayNumber = lNumber;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.SetCardMissingDocumentDeletionDelay", "lTimeUnits", lTimeUnits, "lNumber", lNumber);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:SetCardMissingDocumentDeletionDelay


		/// <summary>
		/// Single-element arrays hold the chosen units and number, starting at zero.
		/// </summary>
		public virtual object GetCardRefreshSetting(int lRefreshSetting)
		{
			try
			{
				int[] lTimeUnits = new int[1];
				int[] lNumber = new int[1];
				// Setting 1 selects the refresh-rate pair and setting 3 the deletion-delay pair;
				// there is no default case, so any other value returns zeros.
				switch (lRefreshSetting)
				{
					case 1:
						lTimeUnits[0] = m_lRefreshRateUnits;
						lNumber[0] = m_lRefreshRateNumber;
						break;
					case 2:
						ThrowException("Stored cards don't have expiration delays- they have already" + " been assigned expiration dates.  Please use " + "get_CardExpirationDate.", unchecked((int)0x80004001));
						break;
					case 3:
						lTimeUnits[0] = m_lMissingDocDeletionDelayUnits;
						lNumber[0] = m_lMissingDocDeletionDelayNumber;
						break;
				}
				// The result is a jagged array with one row of two boxed ints, units first; for
				// example, with refresh units 2 and number 5, setting 1 returns {{2, 5}}.
				object[][] RetVal = new object[][]{new object[]{lTimeUnits[0], lNumber[0]}};
				return (object) RetVal;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardRefreshSetting", "lRefreshSetting", lRefreshSetting);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardRefreshSetting


		public virtual XPDateTime GetCardExpirationDateAsXPDateTime()
		{
			try
			{
				return m_vdtExpirationDate;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardExpirationDateAsXPDateTime");
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardExpirationDateAsXPDateTime


		public virtual object GetCardExpirationDateAsObject()
		{
			try
			{
				// Delegates to the typed getter, so a null expiration date comes back as a null
				// object.
				return GetCardExpirationDateAsXPDateTime();
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardExpirationDateAsObject");
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardExpirationDateAsObject


		public virtual void SetCardExpirationDate(XPDateTime vdtExpirationDate)
		{
			try
			{
				// Unlike the next-refresh setter, this uses == without an object cast, so any
				// equality operator XPDateTime defines decides the branch; both branches end up
				// storing the argument.
				if (vdtExpirationDate == null)
				{
					m_vdtExpirationDate = null;
				}
				else
				{
					m_vdtExpirationDate = vdtExpirationDate;
				}
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.SetCardExpirationDate", "vdtExpirationDate", (XPDateTime) vdtExpirationDate);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:SetCardExpirationDate


		public virtual void SetCardExpirationDate(object oExpirationDate)
		{
			try
			{
				// Null passes through the cast and clears the date; a non-XPDateTime argument
				// throws InvalidCastException, which the catch logs and wraps.
				SetCardExpirationDate((XPDateTime) oExpirationDate);
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.SetCardExpirationDate", "oExpirationDate", oExpirationDate);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:SetCardExpirationDate


		/// <summary> property CheckLinkOnly</summary>
		public virtual bool GetCheckLinkOnly()
		{
			try
			{
				return m_bCheckLinkOnly;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCheckLinkOnly");
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCheckLinkOnly


		/// <summary>
		/// Reports whether SetCheckLinkOnly has been called or the flag has been loaded from a bag
		/// since construction.
		/// </summary>
		public virtual bool GetValidCheckLinkOnly()
		{
			try
			{
				return m_bValidCheckLinkOnly;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetValidCheckLinkOnly");
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetValidCheckLinkOnly


		/// <summary> Property SetCheckLinkOnly</summary>
		public virtual void SetCheckLinkOnly(bool bCheckLinkOnly)
		{
			try
			{
				// Setting the flag also marks it valid, which Serialize checks before saving the
				// flag's value.
				m_bCheckLinkOnly = bCheckLinkOnly;
				m_bValidCheckLinkOnly = true;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.SetCheckLinkOnly", "bCheckLinkOnly", bCheckLinkOnly);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:SetCheckLinkOnly


		/// <summary>
		/// Returns the refresh-rate units exactly as last set or loaded; Serialize may have zeroed
		/// it while saving when no next-refresh date was present.
		/// </summary>
		public virtual int GetCardRefreshRateUnits()
		{
			try
			{
				return m_lRefreshRateUnits;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardRefreshRateUnits");
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardRefreshRateUnits


		public virtual int GetCardRefreshRateValue()
		{
			try
			{
				return m_lRefreshRateNumber;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardRefreshRateValue");
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardRefreshRateValue


		public virtual int GetCardMissingDocumentDeletionDelayUnits()
		{
			try
			{
				return m_lMissingDocDeletionDelayUnits;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardMissingDocumentDeletionDelayUnits");
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardMissingDocumentDeletionDelayUnits


		public virtual int GetCardMissingDocumentDeletionDelayValue()
		{
			try
			{
				return m_lMissingDocDeletionDelayNumber;
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetCardMissingDocumentDeletionDelayValue");
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetCardMissingDocumentDeletionDelayValue


		//----------------------------------------------------------------------
		// Interface IPTUnknown
		//----------------------------------------------------------------------
		
		public override object GetInterfaces(string strInterfaceName)
		{
			try
			{
				// A zero result from XPStringUtility.Compare picks the match; the three recognised
				// names return this instance, and any other name throws, which the catch logs and
				// rethrows wrapped.
				if (0 == XPStringUtility.Compare("IPTPersist", strInterfaceName))
					return this;
				else if (0 == XPStringUtility.Compare("IPTServerContext", strInterfaceName))
					return (IPTServerContext)(object)this;
				else if (0 == XPStringUtility.Compare("IPTCardRefreshInfo", strInterfaceName))
					return this;
				else
				    throw ThrowException("PTCardRefreshInfo.GetInterfaces: Interface not recognized: " + strInterfaceName, unchecked((int)0x80070057));
			}
			catch (Exception e)
			{
				string strErrorDetail = Global.DescribeFuncForError(e, "PTCardRefreshInfo.GetInterfaces", "strInterfaceName", strInterfaceName);
				logger.Warn(e, strErrorDetail);
				throw XPException.GetInstance(strErrorDetail, e);
			}
		} //ns:GetInterfaces
        		

		/// <summary>
		/// Unlike the other public methods, this has no try/catch of its own, so failures from the
		/// bag helpers reach the caller unwrapped by this class.
		/// </summary>
		public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			if (bStoring)
			{
				// The last-refreshed date is passed to the bag even when it is null, while the
				// next-refresh and expiration dates below are written only when set.
				PXDATE_SAVE(spBag, "PT_CRI_LRD", m_dateLastRefreshedDate);
				// With no next-refresh date, the refresh-rate pair is cleared in memory before it
				// is written, so the bag then holds 0 and 0 for it and a later load returns those
				// zeros.
				if ((object) m_vdtNextRefreshDate != null)
					PXDATE_SAVE(spBag, "PT_CRI_NRD", m_vdtNextRefreshDate);
				else
				{
					m_lRefreshRateUnits = 0;
					m_lRefreshRateNumber = 0;
				}
				if ((object) m_vdtExpirationDate != null)
					PXDATE_SAVE(spBag, "PT_CRI_ED", m_vdtExpirationDate);
				// An unset check-link-only flag is written as false, since only SetCheckLinkOnly
				// or a load marks the flag as valid; the in-memory value is overwritten too.
				m_bCheckLinkOnly = (m_bValidCheckLinkOnly)?m_bCheckLinkOnly:false;
				// The four integer fields are always written, so a load after any save finds each
				// of these keys.
				PXINT_SAVE(spBag, "PT_CRI_RRU", m_lRefreshRateUnits);
				PXINT_SAVE(spBag, "PT_CRI_RRN", m_lRefreshRateNumber);
				PXINT_SAVE(spBag, "PT_CRI_DDU", m_lMissingDocDeletionDelayUnits);
				PXINT_SAVE(spBag, "PT_CRI_DDN", m_lMissingDocDeletionDelayNumber);
				// The flag is stored as 1 for true and 0 for false, matching the load branch,
				// which treats only 1 as true.
				PXINT_SAVE(spBag, "PT_CRI_CLO", (m_bCheckLinkOnly)?1:0);
			}
			else
			{
				// Each load passes null or 0 as its fallback, the same values the constructor
				// gives, so absent keys, such as dates skipped on save, load as null or 0.
				m_dateLastRefreshedDate = PXDATE_LOAD(spBag, "PT_CRI_LRD", null);
				m_vdtNextRefreshDate = PXDATE_LOAD(spBag, "PT_CRI_NRD", null);
				m_vdtExpirationDate = PXDATE_LOAD(spBag, "PT_CRI_ED", null);
				m_lRefreshRateUnits = PXINT_LOAD(spBag, "PT_CRI_RRU", 0);
				m_lRefreshRateNumber = PXINT_LOAD(spBag, "PT_CRI_RRN", 0);
				m_lMissingDocDeletionDelayUnits = PXINT_LOAD(spBag, "PT_CRI_DDU", 0);
				m_lMissingDocDeletionDelayNumber = PXINT_LOAD(spBag, "PT_CRI_DDN", 0);
				// Only a stored 1 means true; any other value, including a missing key, loads as
				// false. The valid marker is set, so the loaded value is kept on the next save.
				int nDefaultCLO = PXINT_LOAD(spBag, "PT_CRI_CLO", 0);
				m_bCheckLinkOnly = (1 == nDefaultCLO)?true:false;
				m_bValidCheckLinkOnly = true;
			}
		} //ns:Serialize
		
		/// <summary>
		/// The refresh-rate and deletion-delay values are each split into a units field and a
		/// number field, which are set together and saved under separate keys.
		/// </summary>
		public int m_lRefreshRateUnits = 0;
		public int m_lRefreshRateNumber = 0;
		public int m_lMissingDocDeletionDelayUnits = 0;
		public int m_lMissingDocDeletionDelayNumber = 0;
		public bool m_bCheckLinkOnly = false;
		/// <summary>
		/// Marker that stays false until SetCheckLinkOnly or a load sets it; while false, saving
		/// forces the check-link-only flag to false.
		/// </summary>
		public bool m_bValidCheckLinkOnly = false;
		/// <summary>
		/// The three date fields may be null; a null next-refresh or expiration date is not written
		/// to the bag on save.
		/// </summary>
		public XPDateTime m_dateLastRefreshedDate = null;
		public XPDateTime m_vdtNextRefreshDate = null;
		public XPDateTime m_vdtExpirationDate = null;
	}
}
