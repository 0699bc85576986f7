using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.portlet.providers
{
	/// <summary>
	/// This bean presents all of the configuration information necessary to instantiate an intrinsic gadget
	/// </summary>
	public class IntrinsicGadgetProviderConfig : PTBase
	{
		/// <summary>
		/// The property bag format code expected for intrinsic gadget configuration
		/// </summary>
		private const int PBAG_FORMAT_INTRINSIC_GADGET_CONFIG = 6002;

		/// <summary>
		/// The error code reported for invalid configuration information
		/// </summary>
		private const int E_INVALID_CONFIG = -2147205116;

		/// <summary>
		/// The intrinsic gadget class to instantiate
		/// </summary>
		public String  m_strGadgetClassID;

		/// <summary>
		/// Reads configuration information from a property bag
		/// </summary>
		/// <param name="spPropBagConfigInfo">the property bag containing configuration information</param>
		public virtual void Load(IXPPropertyBag spPropBagConfigInfo)
		{
			int lFormat = 0;

			lFormat = PTBasePersist.PXINT_LOAD (spPropBagConfigInfo, "PTC_PBAGFORMAT", lFormat);
			// A missing format code reads back as the default 0 and is reported apart from a wrong
			// code.
			if (lFormat == 0)
			{
				throw ThrowException("Error in CIntrinsicGadgetProviderConfig::Load while reading PropertyBag: The configuration information for this gadget is in an invalid format.  The property bag format code was not provided.", E_INVALID_CONFIG);
			}
			else if (lFormat != PBAG_FORMAT_INTRINSIC_GADGET_CONFIG)
			{
				throw ThrowException(
					XPResourceManager.FormatMessage("Error in CIntrinsicGadgetProviderConfig::Load while reading PropertyBag: The property bag was in the wrong format (found format {0}, expected format {1}.)",
					lFormat.ToString(),
					PBAG_FORMAT_INTRINSIC_GADGET_CONFIG.ToString()),
					E_INVALID_CONFIG);
			}

			// Null is the default, so an absent class ID is rejected; an empty string is not.
			m_strGadgetClassID = PTBasePersist.PXSTRING_LOAD (spPropBagConfigInfo, "PTC_I_GADGET_CLASSID", null);
			if (m_strGadgetClassID == null)
			{
				throw ThrowException("The configuration information for this gadget is incorrect.  The gadget class identifier was not provided.", E_INVALID_CONFIG);
			}
		}
	}
}
