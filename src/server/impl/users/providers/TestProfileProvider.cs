/*
 * Serves a fixed in-memory profile for any user, with no remote calls. Initialize records the
 * current time as the global signature, and AttachToUser remembers the unique name; until a user
 * is attached, both user reads return null. GetUserProperties returns a copy of the default
 * properties as a names row and a values row. GetUserSignature returns the current time on each
 * call, so its value changes from call to call.
 */
using System;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.users.providers
{
	
	/// <summary>
	/// This is a simple test profile provider, for demostration sake
	/// </summary>
    public class TestProfileProvider : IProfileProvider
    {
	    
	    public static readonly System.Object[][] g_arProperties = new System.Object[][]{new System.Object[]{(System.Object) "152", (System.Object) "26", (System.Object) "154"}, new System.Object[]{(System.Object) "Phone", (System.Object) "Email", (System.Object) "Department"}};
		/// <summary>
		/// Row 0 holds the property names and row 1 the matching values, the same names-then-values
		/// layout that PRIVOMEXProvider builds with Invert2DArray.
		/// </summary>
		private System.Object[][] m_arDefaultProps = new System.Object[][]{new System.Object[]{(System.Object) "Phone", (System.Object) "Email", (System.Object) "Department"}, new System.Object[]{(System.Object) "555-1212", (System.Object) "test.user@example", (System.Object) "Security & Web Services"}};
		// this is the last time the user was modified

		private XPDateTime lastModified;
		/// <summary>
		/// Set by AttachToUser; Shutdown does not reset it.
		/// </summary>
		private System.String m_sCurrUser = null;

		/// <summary>  Default constructor.  Do nothing special.
		/// </summary>
		public TestProfileProvider()
		{
		}

		public virtual void  Initialize(IPTSession pSession, System.Object[] vsaPropertyList, IXPPropertyBag pbagProfileSourceInfo, IXPPropertyBag pbagAuthSourceInfo, int nWebServiceID)
		{
			lastModified = new XPDateTime();
		}

		public virtual System.String GetGlobalSignature()
		{
			// Stays the same until Initialize runs again.
			return XPConvert.ToString(this.lastModified);
		}

		public virtual System.String AttachToUser(int nUserID, System.String bstrLoginName, System.String bstrUniqueName, System.String bstrLastSignature)
		{
			this.m_sCurrUser = bstrUniqueName;

			return "Attached to user " + bstrLoginName + " with unique name " + m_sCurrUser;
		}

		public virtual System.String GetUserSignature()
		{
			if (this.m_sCurrUser == null)
				return null;
			return XPConvert.ToString(new XPDateTime());
		}

		public virtual System.Object[][] GetUserProperties()
		{
			if (this.m_sCurrUser == null)
				return null;

			// Copying keeps the appended time out of the shared defaults, so the value does not
			// grow with each call.
			System.Object[][] temp = Copy2DArray(m_arDefaultProps);

			// The current time is appended to the third entry of row 1, so each call returns a
			// different value there.
			System.String sValue = XPConvert.ToString(temp[1][2]);
			sValue += XPConvert.ToString(new XPDateTime());
			temp[1][2] = sValue;

            return temp;
		}

		public virtual void  Shutdown()
		{
		}


		/// <summary>
		/// Returns null for a null or empty input. Every row is sized by the length of the first
		/// row.
		/// </summary>
		private System.Object[][] Copy2DArray(System.Object[][] src)
		{
			if (src == null || src.Length < 1 || src[0].Length < 1)
				return null;

			System.Object[][] ret = new System.Object[src.Length][];
			for (int i = 0; i < src.Length; i++)
				ret[i] = new System.Object[src[0].Length];

			for (int i = 0; i < src.Length; i++)
				for (int j = 0; j < src[0].Length; j++)
                {
					ret[i][j] = src[i][j];
                }
			return ret;
		}
    }
}
